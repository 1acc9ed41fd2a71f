#!/usr/bin/env bash
# Builds everything and runs the tests under Mono on the stand-in phone screen, with a fresh
# registry folder and LED register file.
set -eu
cd "$(dirname "$0")"
dotnet build tests/Flashlight3.Tests
export MONO_REGISTRY_PATH=$(mktemp -d) FLASHLIGHT_LED=$(mktemp) FLASHLIGHT_DISPLAY=${FLASHLIGHT_DISPLAY:-:43}
./phone-screen.sh mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
    tests/Flashlight3.Tests/bin/Debug/net48/Flashlight3.Tests.dll -noshadow -parallel none "$@"
