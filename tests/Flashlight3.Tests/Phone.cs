using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;
using Microsoft.Win32;
using Xunit;

namespace Flashlight3.Tests
{
    /// <summary>
    /// Form1 shown on the stand-in screen, tapped through its own mouse-up handling, with the LED
    /// register and the registry read where the program leaves them.
    /// </summary>
    class Phone : Flashlight2.Form1
    {
        const string Key = @"Software\Ralvalor\Flashlight";
        static readonly string LedFile = Environment.GetEnvironmentVariable("FLASHLIGHT_LED") ?? "/tmp/flashlight-led";
        bool activated;

        Phone()
        {
            Activated += delegate { activated = true; };
        }

        /// <summary>
        /// Clears the register and the saved settings, saves the given name/value pairs and shows
        /// a new form, returning once its first activation has run.
        /// </summary>
        public static Phone Start(params object[] settings)
        {
            Registry.LocalMachine.DeleteSubKeyTree(Key, false);
            if (settings.Length > 0)
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Key))
                    for (int i = 0; i < settings.Length; i += 2)
                        key.SetValue((string)settings[i], settings[i + 1], RegistryValueKind.DWord);
            using (FileStream led = new FileStream(LedFile, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite))
            {
                led.Seek(0xC00, SeekOrigin.Begin);
                led.Write(new byte[4], 0, 4);
            }
            Phone phone = new Phone();
            phone.Show();
            WaitFor(() => phone.activated);
            return phone;
        }

        /// <summary>
        /// Stops the form's timers, which no container holds, and frees its screen graphics with
        /// the window, so that nothing of a closed form ticks or draws during the next test.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (string timer in new[] { "lamp", "premuto_m", "premuto_p", "screen_orient" })
                    Get<Timer>(timer).Dispose();
                Get<Graphics>("gra_frm").Dispose();
            }
            base.Dispose(disposing);
        }

        public static int Register
        {
            get
            {
                using (BinaryReader led = new BinaryReader(new FileStream(LedFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                {
                    led.BaseStream.Seek(0xC00, SeekOrigin.Begin);
                    return led.ReadInt32();
                }
            }
        }

        public static object Saved(string name)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Key))
                return key == null ? null : key.GetValue(name);
        }

        public static void WaitFor(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10), "condition not reached in 10 s");
                Application.DoEvents();
                Thread.Sleep(5);
            }
        }

        public T Get<T>(string field)
        {
            return (T)typeof(Flashlight2.Form1).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this);
        }

        public MenuItem MenuAt(params int[] path)
        {
            MenuItem item = Menu.MenuItems[path[0]];
            for (int i = 1; i < path.Length; i++)
                item = item.MenuItems[path[i]];
            return item;
        }

        public void Tap(int x, int y)
        {
            OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
        }

        /// <summary>
        /// Raises a control's own mouse event ("OnMouseDown" or "OnMouseUp") at the given point.
        /// </summary>
        public static void Mouse(Control control, string handler, int x, int y)
        {
            typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
        }

        /// <summary>
        /// Whether the form's picture shows the colour of the named art at the point.
        /// </summary>
        public bool Shows(string art, int x, int y)
        {
            using (Bitmap image = new Bitmap(Path.Combine(Path.GetDirectoryName(typeof(Flashlight2.Form1).Assembly.Location), art + ".png")))
                return ((Bitmap)BackgroundImage).GetPixel(x, y) == image.GetPixel(0, 0);
        }
    }
}
