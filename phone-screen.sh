#!/usr/bin/env bash
# Runs a command on a stand-in for the phone's screen: a 480x800 Xvfb display at 192 dpi (the form
# scales by dpi/192) with matchbox-window-manager, without which Form.Activated never comes.
# The display is FLASHLIGHT_DISPLAY, default :42.
set -u
export DISPLAY=${FLASHLIGHT_DISPLAY:-:42}
Xvfb "$DISPLAY" -screen 0 480x800x24 -nolisten tcp -noreset >/dev/null 2>&1 &
xvfb=$!
trap 'kill $xvfb ${wm:-} 2>/dev/null' EXIT
for _ in $(seq 100); do xrdb -query >/dev/null 2>&1 && break; sleep 0.1; done
echo "Xft.dpi: 192" | xrdb -merge
matchbox-window-manager -use_titlebar no >/dev/null 2>&1 &
wm=$!
echo "phone screen on DISPLAY=$DISPLAY"
"$@"
