/*
 * Drives Form1 through the Phone helper and checks what each screen job leaves behind: the LED
 * register bits, the values under the settings key, private fields read by name, and the colours
 * of the form's composed picture at fixed points. Every test begins with Phone.Start, which wipes
 * the saved settings and the register and then writes the name/value pairs it is given, so no test
 * depends on another's leftovers. Timer-driven behaviour is checked with Phone.WaitFor, which
 * pumps messages until the condition holds or ten seconds pass. Taps go through the form's own
 * mouse-up handling at screen coordinates, so points such as (240, 500) and (100, 300) stand for
 * regions of the layout.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using AlphaControls;
using Xunit;

namespace Flashlight3.Tests
{
    /// <summary>
    /// One test a job of the flashlight screen, then the rules those jobs rest on.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Bit masks within the LED register word: Light is the lamp being lit, and FlashMode is
        /// set in these tests whenever s_pos is not 0, as at 1 (FlashMode | Light) and at -1.
        /// </summary>
        const int Light = 0x40, FlashMode = 0x80;

        [Fact]
        public void StartWithNothingSavedTurnsTheSteadyLightOn()
        {
            using (Phone phone = Phone.Start())
            {
                // With nothing saved, the register holds Light alone: the lamp is lit and
                // FlashMode is clear.
                Assert.Equal(Light, Phone.Register);
                // Probes one pixel of the lamp art and one of the on/off button art; suffix 1 is
                // the lit variant, and the 0 variants appear once the light is switched off.
                Assert.True(phone.Shows("FL_l1", 240, 100) && phone.Shows("FL_b1", 240, 500));
                // Items 1 and 2 under the second top menu are the OffOnExit and RememberConfig
                // toggles, as the theory below shows, and both load checked by default.
                Assert.True(phone.MenuAt(1, 1).Checked && phone.MenuAt(1, 2).Checked);
                Assert.False(phone.Get<Timer>("lamp").Enabled);
            }
        }

        [Fact]
        public void StartRestoresTheSavedConfiguration()
        {
            // Pos -1 is the blinking position and Interval the blink period in milliseconds;
            // OffOnExit 0 must make the first option item load unchecked.
            using (Phone phone = Phone.Start("OffOnExit", 0, "Pos", -1, "Interval", 200))
            {
                // Only FlashMode is checked because the lamp bit flips on each tick.
                Assert.Equal(FlashMode, Phone.Register & FlashMode);
                Assert.True(phone.Get<Timer>("lamp").Enabled);
                Assert.Equal(200, phone.Get<Timer>("lamp").Interval);
                // The plus speed button is visible only in blink mode.
                Assert.True(phone.Get<AlphaButton>("alphaButton_p").Visible);
                Assert.False(phone.MenuAt(1, 1).Checked);
            }
        }

        [Fact]
        public void StartWithoutRememberConfigLeavesTheSavedPositionAlone()
        {
            // With RememberConfig 0, the saved Pos of 1 and FlashOnOff 0 are ignored, so the form
            // comes up at position 0 with the light on.
            using (Phone phone = Phone.Start("RememberConfig", 0, "Pos", 1, "FlashOnOff", 0))
            {
                Assert.Equal(0, phone.Get<int>("s_pos"));
                Assert.Equal(Light, Phone.Register);
                Assert.False(phone.MenuAt(1, 2).Checked);
            }
        }

        [Fact]
        public void OnOffButtonTurnsTheLightOffAndOnAndTheRestOfTheStripDoesNothing()
        {
            using (Phone phone = Phone.Start())
            {
                // A tap at the button's height but left of it changes nothing.
                phone.Tap(100, 500);
                Assert.Equal(Light, Phone.Register);
                // A tap on the button clears the whole register and swaps both the button and lamp
                // art to their off variants.
                phone.Tap(240, 500);
                Assert.Equal(0, Phone.Register);
                Assert.True(phone.Shows("FL_b0", 240, 500) && phone.Shows("FL_l0", 240, 100));
                phone.Tap(240, 500);
                Assert.Equal(Light, Phone.Register);
                Assert.True(phone.Shows("FL_b1", 240, 500));
            }
        }

        [Fact]
        public void SelectorStepsFromRightThroughCentreToBlinking()
        {
            using (Phone phone = Phone.Start())
            {
                // Positions run -1, 0, 1 from left to right; a tap right of centre steps one to
                // the right, here from 0 to 1, which sets FlashMode and shows the FL_l2 lamp art.
                phone.Tap(400, 300);
                Assert.Equal(1, phone.Get<int>("s_pos"));
                Assert.Equal(FlashMode | Light, Phone.Register);
                Assert.True(phone.Shows("FL_l2", 240, 100));
                // A left tap steps back to 0: FlashMode clears and the minus button hides.
                phone.Tap(100, 300);
                Assert.Equal(Light, Phone.Register);
                Assert.False(phone.Get<AlphaButton>("alphaButton_m").Visible);
                // A second left tap reaches -1, which starts the lamp timer and shows both speed
                // buttons.
                phone.Tap(100, 300);
                Assert.Equal(-1, phone.Get<int>("s_pos"));
                Assert.True(phone.Get<Timer>("lamp").Enabled);
                Assert.True(phone.Get<AlphaButton>("alphaButton_m").Visible && phone.Get<AlphaButton>("alphaButton_p").Visible);
            }
        }

        [Fact]
        public void SelectorTapsAtAnEndStopDoNothing()
        {
            // Started at 1, a further right tap must not move past it, and three left taps from 1
            // stop at -1.
            using (Phone phone = Phone.Start("Pos", 1))
            {
                phone.Tap(400, 300);
                Assert.Equal(1, phone.Get<int>("s_pos"));
                Assert.Equal(FlashMode | Light, Phone.Register);
                phone.Tap(100, 300);
                phone.Tap(100, 300);
                phone.Tap(100, 300);
                Assert.Equal(-1, phone.Get<int>("s_pos"));
            }
        }

        [Fact]
        public void BlinkingFlipsTheLightOnEachTick()
        {
            // A 50 ms interval keeps both waits short; seeing the lamp bit go off and then on
            // shows the timer toggling it while FlashMode stays set.
            using (Phone phone = Phone.Start("Pos", -1, "Interval", 50))
            {
                Phone.WaitFor(() => (Phone.Register & Light) == 0);
                Phone.WaitFor(() => (Phone.Register & Light) != 0);
                Assert.Equal(FlashMode, Phone.Register & FlashMode);
            }
        }

        [Fact]
        public void OnOffButtonInBlinkModeStopsAndStartsTheTimer()
        {
            using (Phone phone = Phone.Start("Pos", -1))
            {
                // After the lamp has blinked off once, the off tap must stop the timer, leave the
                // lamp bit clear and show the off lamp art.
                Phone.WaitFor(() => (Phone.Register & Light) == 0);
                phone.Tap(240, 500);
                Assert.False(phone.Get<Timer>("lamp").Enabled);
                Assert.Equal(0, Phone.Register & Light);
                Assert.True(phone.Shows("FL_l0", 240, 100));
                phone.Tap(240, 500);
                Assert.True(phone.Get<Timer>("lamp").Enabled);
            }
        }

        [Fact]
        public void HoldingPlusOrMinusChangesTheBlinkSpeedBy100PerRepeat()
        {
            using (Phone phone = Phone.Start("Pos", -1))
            {
                // Plus lowers the interval and minus raises it, by 100 per repeat of the premuto_
                // timers; from the default, which the closing test finds saved as 300, holding
                // plus passes 200 and reaches 100.
                Timer lamp = phone.Get<Timer>("lamp");
                AlphaButton plus = phone.Get<AlphaButton>("alphaButton_p"), minus = phone.Get<AlphaButton>("alphaButton_m");
                Phone.Mouse(plus, "OnMouseDown", 60, 60);
                Phone.WaitFor(() => lamp.Interval == 100);
                Phone.Mouse(plus, "OnMouseUp", 60, 60);
                Phone.Mouse(minus, "OnMouseDown", 60, 60);
                Phone.WaitFor(() => lamp.Interval == 200);
                // A move to x 200 stops the minus repeat timer at once, leaving the interval at
                // 200.
                Phone.Mouse(minus, "OnMouseMove", 200, 60);
                Assert.False(phone.Get<Timer>("premuto_m").Enabled);
                Assert.Equal(200, lamp.Interval);
            }
        }

        [Fact]
        public void PlusStopsAtFiftyAndMinusFromFiftyEnablesItAgain()
        {
            // At 50 plus starts disabled, so 50 is the lower bound; one minus step gives 100 and
            // enables plus again.
            using (Phone phone = Phone.Start("Pos", -1, "Interval", 50))
            {
                Timer lamp = phone.Get<Timer>("lamp");
                AlphaButton plus = phone.Get<AlphaButton>("alphaButton_p"), minus = phone.Get<AlphaButton>("alphaButton_m");
                Assert.False(plus.Enabled);
                Phone.Mouse(minus, "OnMouseDown", 60, 60);
                Phone.WaitFor(() => lamp.Interval == 100);
                Phone.Mouse(minus, "OnMouseUp", 60, 60);
                Assert.True(plus.Enabled);
                // Plus from 100 lands on 50 rather than 0, after which plus is disabled and its
                // repeat timer stopped.
                Phone.Mouse(plus, "OnMouseDown", 60, 60);
                Phone.WaitFor(() => lamp.Interval == 50);
                Assert.False(plus.Enabled);
                Assert.False(phone.Get<Timer>("premuto_p").Enabled);
            }
        }

        [Fact]
        public void ButtonStyleItemsSetBothButtonsAndCheckOnlyThemselves()
        {
            using (Phone phone = Phone.Start("Pos", -1))
            {
                // Pulsanti: Immagini e testo, Solo immagini, Solo testo, Non visualizzare.
                int[] opacity = { 210, 210, 255, 255 };
                bool[] text = { true, false, true, false };
                // For item i both speed buttons take opacity[i] and text[i]; 210 lets some of the
                // plain face show under the form's picture, while 255 shows only the picture.
                for (int i = 0; i < 4; i++)
                {
                    phone.MenuAt(1, 0, i).PerformClick();
                    foreach (string name in new[] { "alphaButton_m", "alphaButton_p" })
                    {
                        Assert.Equal(opacity[i], phone.Get<AlphaButton>(name).Opacity);
                        Assert.Equal(text[i], phone.Get<AlphaButton>(name).DrawText);
                    }
                    // The four style items act as a radio group: after each click, only the
                    // clicked item stays checked.
                    for (int j = 0; j < 4; j++)
                        Assert.Equal(i == j, phone.MenuAt(1, 0, j).Checked);
                }
            }
        }

        [Fact]
        public void HiddenButtonShowsExactlyTheFormsPictureAndImagesOnlyDoesNot()
        {
            using (Phone phone = Phone.Start("Pos", -1))
            {
                AlphaButton minus = phone.Get<AlphaButton>("alphaButton_m");
                // With item 3 (opacity 255, no text) the minus button's face must equal the form's
                // picture pixel for pixel; the images-only item at 210 must differ somewhere.
                phone.MenuAt(1, 0, 3).PerformClick();
                Assert.True(FaceMatchesPicture(phone, minus));
                phone.MenuAt(1, 0, 1).PerformClick();
                Assert.False(FaceMatchesPicture(phone, minus));
            }
        }

        /// <summary>
        /// Renders the button through its own painting and compares every pixel with the form's
        /// BackgroundImage at the button's Left and Top, the shift that AlphaButton.OnPaint undoes
        /// with -Left, -Top.
        /// </summary>
        static bool FaceMatchesPicture(Phone phone, Control button)
        {
            using (Bitmap face = new Bitmap(button.Width, button.Height))
            {
                button.DrawToBitmap(face, new Rectangle(Point.Empty, face.Size));
                Bitmap picture = (Bitmap)phone.BackgroundImage;
                for (int x = 0; x < face.Width; x++)
                    for (int y = 0; y < face.Height; y++)
                        if (face.GetPixel(x, y) != picture.GetPixel(button.Left + x, button.Top + y))
                            return false;
                return true;
            }
        }

        /// <summary>
        /// Each click must flip the item's check and write the new 0 or 1 to the registry at once,
        /// not only on closing.
        /// </summary>
        [Theory]
        [InlineData(1, "OffOnExit")]
        [InlineData(2, "RememberConfig")]
        public void OptionItemTogglesAndIsSavedAtOnce(int item, string value)
        {
            using (Phone phone = Phone.Start())
            {
                phone.MenuAt(1, item).PerformClick();
                Assert.False(phone.MenuAt(1, item).Checked);
                Assert.Equal(0, Phone.Saved(value));
                phone.MenuAt(1, item).PerformClick();
                Assert.Equal(1, Phone.Saved(value));
            }
        }

        [Fact]
        public void AboutCoversTheScreenAndATapAboveTheLinkClosesIt()
        {
            // Item 3 opens the about picture, which removes the menu and hides the speed buttons
            // while it covers the form.
            using (Phone phone = Phone.Start("Pos", -1))
            {
                phone.MenuAt(1, 3).PerformClick();
                PictureBox about = phone.Get<PictureBox>("picBox_about");
                Assert.Null(phone.Menu);
                Assert.Contains(about, phone.Controls.Cast<Control>());
                Assert.False(phone.Get<AlphaButton>("alphaButton_p").Visible);
                // A mouse-up at y 619 lies just above the link, so it closes the picture,
                // disposing it and restoring the menu and buttons; the next test shows y 620 is on
                // the link.
                Phone.Mouse(about, "OnMouseUp", 240, 619);
                Assert.True(about.IsDisposed);
                Assert.NotNull(phone.Menu);
                Assert.True(phone.Get<AlphaButton>("alphaButton_p").Visible);
            }
        }

        [Fact]
        public void AboutTapOnTheLinkHandsTheAddressOnAndStaysOpen()
        {
            using (Phone phone = Phone.Start())
            using (Timer closer = new Timer())
            {
                // The tap on the link is expected to open a window titled Errore; the closer timer
                // polls the open forms every 50 ms, closes that window and records its title so
                // WaitFor can end.
                string error = null;
                closer.Interval = 50;
                closer.Tick += delegate
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                        if (form.Text == "Errore") { error = form.Text; form.Close(); }
                };
                phone.MenuAt(1, 3).PerformClick();
                PictureBox about = phone.Get<PictureBox>("picBox_about");
                closer.Start();
                Phone.Mouse(about, "OnMouseUp", 240, 620);
                Phone.WaitFor(() => error != null);
                // Tapping the link leaves the about picture open and the menu still removed.
                Assert.False(about.IsDisposed);
                Assert.Null(phone.Menu);
            }
        }

        [Fact]
        public void SoftKeyLabelsSwap()
        {
            using (Phone phone = Phone.Start())
            {
                // Clicking the right soft key's item swaps the labels, left becoming Indietro and
                // right blank; clicking Indietro swaps them back.
                phone.MenuAt(1).PerformClick();
                Assert.Equal("Indietro", phone.MenuAt(0).Text);
                Assert.Equal("", phone.MenuAt(1).Text);
                phone.MenuAt(0).PerformClick();
                Assert.Equal("", phone.MenuAt(0).Text);
                Assert.Equal("Menu", phone.MenuAt(1).Text);
            }
        }

        [Fact]
        public void ClosingSavesTheConfigurationAndTurnsEverythingOff()
        {
            // Not wrapped in using because Close disposes a shown form; with both options on by
            // default, closing saves position 1, the default interval 300 and both flags, clears
            // the register, resets s_pos to 0 and shows the off button art.
            Phone phone = Phone.Start();
            phone.Tap(400, 300);
            phone.Close();
            Assert.Equal(1, Phone.Saved("Pos"));
            Assert.Equal(300, Phone.Saved("Interval"));
            Assert.Equal(1, Phone.Saved("FlashOnOff"));
            Assert.Equal(1, Phone.Saved("RememberConfig"));
            Assert.Equal(0, Phone.Register);
            Assert.Equal(0, phone.Get<int>("s_pos"));
            Assert.True(phone.Shows("FL_b0", 240, 500));
        }

        [Fact]
        public void ClosingWithBothOptionsOffSavesNothingAndLeavesTheLightOn()
        {
            // With both options off, closing writes no Pos and the register keeps FlashMode and
            // Light from position 1.
            Phone phone = Phone.Start("OffOnExit", 0, "RememberConfig", 0);
            phone.Tap(400, 300);
            phone.Close();
            Assert.Null(Phone.Saved("Pos"));
            Assert.Equal(FlashMode | Light, Phone.Register);
        }

        [Fact]
        public void ResizingSetsTheScreenOrientationToAngle0()
        {
            using (Phone phone = Phone.Start())
            {
                // Any start-up run of screen_orient is awaited first, so it is the width change
                // that enables it; once it stops, the orientation must be Angle0.
                Timer orient = phone.Get<Timer>("screen_orient");
                Phone.WaitFor(() => !orient.Enabled);
                phone.Width -= 10;
                Assert.True(orient.Enabled);
                Phone.WaitFor(() => !orient.Enabled);
                Assert.Equal(Microsoft.WindowsCE.Forms.ScreenOrientation.Angle0, Microsoft.WindowsCE.Forms.SystemSettings.ScreenOrientation);
            }
        }
    }
}
