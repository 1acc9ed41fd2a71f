/*
 * Shows a flashlight picture in a single form and, through unsafe pointer writes, sets or clears
 * bits 0x40 and 0x80 of one fixed memory word. All lasting drawing goes into the 480x800 bitmap
 * background through gra_bg, and OnPaint copies it to the screen on Refresh. Animation frames and
 * blink frames go straight to the form through gra_frm. The state lives in three fields: s_pos
 * (-1, 0 or 1) selects the head position, s_bot holds the button state and s_fl holds the last
 * value written to bit 0x40. Load reads the registry, Activated applies the settings once, and
 * Closing saves them.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using AlphaControls;

namespace Flashlight2
{
    /// <summary>
    /// Meets IControlBackground by returning the composed back buffer through BackgroundImage.
    /// </summary>
    public class Form1 : System.Windows.Forms.Form, AlphaControls.IControlBackground
    {
        /// <summary>
        /// Reused for every registry open or create, and closed right after each use.
        /// </summary>
        private Microsoft.Win32.RegistryKey subKey;
        /// <summary>
        /// Root used only when reading settings in Load; the writes go through
        /// Registry.LocalMachine directly.
        /// </summary>
        private RegistryKey rkey = Microsoft.Win32.Registry.LocalMachine;
        /// <summary>
        /// Draws into background; the result is shown only after Refresh triggers OnPaint.
        /// </summary>
        private Graphics gra_bg;
        /// <summary>
        /// Draws directly on the form, so anything drawn here is covered by the next OnPaint of
        /// background.
        /// </summary>
        private Graphics gra_frm;
        /// <summary>
        /// Given a magenta color key in Load, so magenta pixels of overlay images are skipped when
        /// drawn.
        /// </summary>
        private ImageAttributes attr = new ImageAttributes();
        /// <summary>
        /// Takes the values 0, 1 or -1: Load restores it, and rot_c_d sets 1, rot_c_s sets -1,
        /// rot_s_c and rot_d_c set 0.
        /// </summary>
        private int s_pos;
        /// <summary>
        /// s_bot follows the on/off button; s_fl follows bit 0x40 and lamp_Tick alternates it.
        /// </summary>
        private bool s_bot = true, s_fl = true;
        /// <summary>
        /// Folder of the executing assembly; every PNG is loaded from here by file name.
        /// </summary>
        string dir = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
        /// <summary>
        /// The 200x60 area where position frames are drawn; every frame uses the source rectangle
        /// 0,0,200,60.
        /// </summary>
        private Rectangle rect_pos = new Rectangle(140, 308, 200, 60);
        private Rectangle rect_luce = new Rectangle(0, 0, 480, 390);
        /// <summary>
        /// p1, p0 and p_1 are the final frames for s_pos 1, 0 and -1, loaded from FL_p29, FL_p20
        /// and FL_p11; background is the back buffer.
        /// </summary>
        private Image b0, b1, l0, l1, l2, p1, p0, p_1, background;
        /// <summary>
        /// Created anew each time the info screen opens, and disposed in picBox_MouseUp.
        /// </summary>
        private System.Windows.Forms.PictureBox picBox_about;

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Each tick alternates bit 0x40. The interval starts at 300 and the +/- buttons move it in
        /// steps of 100, with 50 as the lowest value.
        /// </summary>
        private System.Windows.Forms.Timer lamp;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.MenuItem menuItem3;
        private System.Windows.Forms.MenuItem menuItem6;
        private System.Windows.Forms.MenuItem menuItem7;
        private System.Windows.Forms.MenuItem menuItem8;
        private System.Windows.Forms.MenuItem menuItem4;
        private System.Windows.Forms.MenuItem menuItem5;
        private System.Windows.Forms.MenuItem menuItem9;
        /// <summary>
        /// Fires every 500 ms until the orientation change succeeds.
        /// </summary>
        private System.Windows.Forms.Timer screen_orient;
        private AlphaControls.AlphaButton alphaButton_p;
        private AlphaControls.AlphaButton alphaButton_m;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// Auto-repeat timers that start at interval 1, so the first tick comes almost at once
        /// after a press; the first tick then raises the interval to 350.
        /// </summary>
        private System.Windows.Forms.Timer premuto_m;
        private System.Windows.Forms.Timer premuto_p;
        private System.Windows.Forms.MenuItem menuItem10;

        /// <summary>
        /// Only builds the controls. The images, background and both Graphics objects are created
        /// in Form1_Load, and OnPaint needs them.
        /// </summary>
        public Form1()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The whole surface comes from the back buffer, so any change must be drawn into
        /// background first.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.DrawImage(background, 0, 0);
        }

        /// <summary>
        /// Left empty so the form is not cleared before OnPaint covers it.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e) { }

        /// <summary>
        /// Order matters: load images, build the back buffer on FL.png, create the form graphics,
        /// set the color key, call SetKMode, read the settings, and finally draw the lamp and
        /// button as off. Activated draws the on state later.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            b0 = new Bitmap(dir + "/FL_b0.png");
            b1 = new Bitmap(dir + "/FL_b1.png");
            l0 = new Bitmap(dir + "/FL_l0.png");
            l1 = new Bitmap(dir + "/FL_l1.png");
            l2 = new Bitmap(dir + "/FL_l2.png");
            p1 = new Bitmap(dir + "/FL_p29.png");
            p0 = new Bitmap(dir + "/FL_p20.png"); 
            p_1 = new Bitmap(dir + "/FL_p11.png");

            background = new Bitmap(480, 800);
            gra_bg = Graphics.FromImage(background);
            using (Bitmap bottom = new Bitmap(dir + "/FL.png"))
            {
                gra_bg.DrawImage(bottom, 0, 0);
            }

            gra_frm = CreateGraphics();
            attr.SetColorKey(Color.Magenta, Color.Magenta);
            SetKMode(true);

#region CONFIGURAZIONE
            // When the key is missing, the defaults stay: both menu items checked, s_pos 0,
            // interval 300, s_bot and s_fl true.
            subKey = rkey.OpenSubKey(@"Software\Ralvalor\Flashlight");
            if (subKey != null)
            {
                // Any stored value other than 1 unchecks the item; a missing value counts as 1.
                if ((int)subKey.GetValue("OffOnExit", 1) != 1)
                    menuItem4.Checked = false; // non spegnere torcia uscendo
                if ((int)subKey.GetValue("RememberConfig", 1) != 1)
                    menuItem5.Checked = false; // non ricordare configurazione uscendo
                // Saved position, interval and flash state are restored only while RememberConfig
                // is checked.
                if (menuItem5.Checked == true)
                {
                    s_pos = (int)subKey.GetValue("Pos", 0); // carica pos
                    lamp.Interval = (int)subKey.GetValue("Interval", 300); // carica intervallo di tempo
                    // 50 is the floor that premuto_p_Tick reaches, and there the + button is
                    // disabled; restoring 50 keeps that rule.
                    if (lamp.Interval == 50)
                        alphaButton_p.Enabled = false;
                    if ((int)subKey.GetValue("FlashOnOff", 1) == 0)
                    {
                        s_bot = false; // carica se il flash era spento
                        s_fl = false;
                    }
                }
                subKey.Close();
            }
#endregion
            // Always starts out drawn as off, whatever was restored.
            gra_bg.DrawImage(l0, rect_luce, 0, 0, 480, 390, GraphicsUnit.Pixel, attr); // luce spenta
            gra_bg.DrawImage(b0, 170, 472); // bottone spento
        }
        /// <summary>
        /// Runs once, because it unsubscribes itself at the end. DoEvents and a 200 ms pause come
        /// before anything is switched on. With RememberConfig, s_pos 0 turns on in place, while 1
        /// and -1 replay the rotation from the center frames. Without it, the bit is always set and
        /// l1 is drawn.
        /// </summary>
        private void Form1_Activated(System.Object sender, EventArgs e)
        {
            Application.DoEvents();
            System.Threading.Thread.Sleep(200);
            if (s_bot == true)
            {
                gra_bg.DrawImage(b1, 170, 472);
                // Clears bit 0x80 before any rotation, which sets it again when needed.
                flashF(false);
                gra_bg.DrawImage(l1, rect_luce, 0, 0, 480, 390, GraphicsUnit.Pixel, attr);
            }
            if (menuItem5.Checked == true)
            { 
                if (s_pos == 0)
                {
                    if (s_bot == true)
                        flashOn();
                    this.Refresh();
                }
                else if (s_pos == 1)
                    rot_c_d();
                else
                    rot_c_s();
            }
            else
            {
                flashF(false);
                gra_bg.DrawImage(l1, rect_luce, 0, 0, 480, 390, GraphicsUnit.Pixel, attr); // luce su
                flashOn();

                this.Refresh();
                System.Threading.Thread.Sleep(200);
            }
            Activated -= new EventHandler(Form1_Activated);
        }//------------------------------------------------------------------------------------------

        /// <summary>
        /// Hit test in form coordinates. A tap with y &gt;= 400 and 165 &lt; x &lt; 315 toggles the
        /// button. A tap with 250 &lt; y &lt; 400 moves one step: the left half (x &lt; 240) goes
        /// toward -1, the right half toward 1. Example: at s_pos 1, a left tap calls rot_d_c (to
        /// 0), a second left tap calls rot_c_s (to -1), and a third does nothing.
        /// </summary>
        private void Form1_MouseUp(System.Object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Y >= 400)
            {
                if (e.X > 165 && e.X < 315)
                {
                    if (s_bot == true) // SPEGNI
                    {
                        gra_bg.DrawImage(b0, 170, 472); // Spegni bottone
                        s_bot = false;
                        // Stops blinking so that bit 0x40 stays cleared.
                        if (lamp.Enabled == true) // Spegni timer
                            lamp.Enabled = false;
                        flashOff(); // Spengo illuminazione
                    }
                    else  // ACCENDI
                    {
                        gra_bg.DrawImage(b1, 170, 472); // Accendi bottone
                        s_bot = true;
                        // In the -1 position only the timer restarts. flashOff left s_fl false
                        // earlier, so the first tick sets the bit and draws l2.
                        if (s_pos == -1) // lampeggiante
                            lamp.Enabled = true;  // Accendi timer
                        else     // se in fixed position faccio la luce
                            flashOn();
                    }
                    this.Refresh();
                }
            }
            else
            {
                if (e.Y > 250)
                {
                    if (e.X < 240) // clicco sx
                    {
                        switch (s_pos)
                        {
                            case 1:
                                rot_d_c(); break;
                            case 0:
                                rot_c_s(); break;
                        }
                    }
                    else // click dx
                    {
                        switch (s_pos)
                        {
                            case -1:
                                rot_s_c(); break;
                            case 0:
                                rot_c_d(); break;
                        }
                    }
                }
            }
        }//------------------------------------------------------------------------------------------
        /// <summary>
        /// Draws FL_p21 to FL_p28 straight to the screen at 20 ms each (about 160 ms). It then
        /// writes the final frame into the back buffer so it survives Refresh. s_pos is set before
        /// flashOn so that flashOn picks l2.
        /// </summary>
        private void rot_c_d()
        {
            for (int ct = 21; ct < 29; ct++)
            {
                using (Bitmap frame = new Bitmap(dir + "/FL_p" + ct.ToString() + ".png"))
                    gra_frm.DrawImage(frame, rect_pos, 0, 0, 200, 60, GraphicsUnit.Pixel, attr);
                System.Threading.Thread.Sleep(20);
            }
            gra_bg.DrawImage(p1, rect_pos, 0, 0, 200, 60, GraphicsUnit.Pixel, attr);
            s_pos = 1;

            flashF(true);
            if (s_bot == true)
                flashOn();
            this.Refresh();
        }//------------------------------------------------------------------------------------------
        /// <summary>
        /// Draws FL_p12 to FL_p19, then stops the timer before flashOn so that bit 0x40 stays set
        /// instead of blinking. It also hides the +/- buttons, which are shown only at -1.
        /// </summary>
        private void rot_s_c()
        {
            for (int ct = 12; ct < 20; ct++)
            {
                using (Bitmap frame = new Bitmap(dir + "/FL_p" + ct.ToString() + ".png"))
                    gra_frm.DrawImage(frame, rect_pos, 0, 0, 200, 60, GraphicsUnit.Pixel, attr);
                System.Threading.Thread.Sleep(20);
            }
            gra_bg.DrawImage(p0, rect_pos, 0, 0, 200, 60, GraphicsUnit.Pixel, attr);
            lamp.Enabled = false;
            s_pos = 0;

            flashF(false);
            if (s_bot == true)
                flashOn();
            alphaButton_m.Visible = false;
            alphaButton_p.Visible = false;
            this.Refresh();
        }//------------------------------------------------------------------------------------------
        /// <summary>
        /// Draws ten frames, FL_p21 down to FL_p12, then sets s_pos to -1 and sets bit 0x80.
        /// Blinking starts only if the button is on, and the +/- buttons appear.
        /// </summary>
        private void rot_c_s()
        {
            for (int ct = 21; ct > 11; ct--)
            {
                using (Bitmap frame = new Bitmap(dir + "/FL_p" + ct.ToString() + ".png"))
                    gra_frm.DrawImage(frame, rect_pos, 0, 0, 200, 60, GraphicsUnit.Pixel, attr);
                System.Threading.Thread.Sleep(20);
            }
            gra_bg.DrawImage(p_1, rect_pos, 0, 0, 200, 60, GraphicsUnit.Pixel, attr);
            s_pos = -1;

            flashF(true);
            if (s_bot == true)
            {
                lamp.Enabled = true;
                flashOn();
            }
            alphaButton_m.Visible = true;
            alphaButton_p.Visible = true;
            this.Refresh();
        }//------------------------------------------------------------------------------------------
        /// <summary>
        /// Reverse of rot_c_d: draws FL_p28 down to FL_p21, ends on p0 and clears bit 0x80.
        /// </summary>
        private void rot_d_c()
        {
            for (int ct = 28; ct > 20; ct--)
            {
                using (Bitmap frame = new Bitmap(dir + "/FL_p" + ct.ToString() + ".png"))
                    gra_frm.DrawImage(frame, rect_pos, 0, 0, 200, 60, GraphicsUnit.Pixel, attr);
                System.Threading.Thread.Sleep(20);
            }
            gra_bg.DrawImage(p0, rect_pos, 0, 0, 200, 60, GraphicsUnit.Pixel, attr);
            s_pos = 0;

            flashF(false);
            if (s_bot == true)
                flashOn();
            this.Refresh();
        }//------------------------------------------------------------------------------------------
        /// <summary>
        /// Draws on gra_frm, so the back buffer keeps the image flashOn left there. A Refresh shows
        /// that image until the next tick.
        /// </summary>
        private void lamp_Tick(object sender, EventArgs e)
        {
            if (s_fl)
            {
                // Read-modify-write of the 32-bit word at the fixed address; only bit 0x40 changes
                // and the other bits are kept.
                unsafe {*(int*)0x93600C00 = *(int*)0x93600C00 & ~(0x40);}
                s_fl = false;
                gra_frm.DrawImage(l0, rect_luce, 0, 0, 480, 390, GraphicsUnit.Pixel, attr);
            }
            else
            {
                unsafe {*(int*)0x93600C00 = *(int*)0x93600C00 | 0x40;}
                s_fl = true;
                gra_frm.DrawImage(l2, rect_luce, 0, 0, 480, 390, GraphicsUnit.Pixel, attr);
            }
        }//------------------------------------------------------------------------------------------
        /// <summary>
        /// Clears bit 0x40 and draws l0 into the back buffer; the change becomes visible on the
        /// next Refresh.
        /// </summary>
        private void flashOff()
        {
            unsafe {*(int*)0x93600C00 = *(int*)0x93600C00 & ~(0x40);}
            s_fl = false;
            gra_bg.DrawImage(l0, rect_luce, 0, 0, 480, 390, GraphicsUnit.Pixel, attr);
        }//------------------------------------------------------------------------------------------
        /// <summary>
        /// Sets bit 0x40 and picks l1 when s_pos is 0, and l2 for 1 or -1.
        /// </summary>
        private void flashOn()
        {
            unsafe {*(int*)0x93600C00 = *(int*)0x93600C00 | 0x40;}
            s_fl = true;
            if (s_pos == 0)
                gra_bg.DrawImage(l1, rect_luce, 0, 0, 480, 390, GraphicsUnit.Pixel, attr);
            else
                gra_bg.DrawImage(l2, rect_luce, 0, 0, 480, 390, GraphicsUnit.Pixel, attr);
        }//------------------------------------------------------------------------------------------
        /// <summary>
        /// Sets or clears bit 0x80 of the same word. The callers pass true when moving to 1 or -1,
        /// and false when centering.
        /// </summary>
        private void flashF(bool On)
        {

            if (On)
            {
                unsafe {*(int*)0x93600C00 = *(int*)0x93600C00 | 0x80;}
            }
            else
            {
                unsafe {*(int*)0x93600C00 = *(int*)0x93600C00 & ~(0x80);}
            }
        }//------------------------------------------------------------------------------------------
        /// <summary>
        /// Flips the check and writes it at once to the key, creating the key if missing.
        /// </summary>
        private void menuItem4_Click(object sender, EventArgs e)
        {
            menuItem4.Checked = !menuItem4.Checked;

            subKey = Registry.LocalMachine.CreateSubKey(@"Software\Ralvalor\Flashlight");
            subKey.SetValue("OffOnExit", menuItem4.Checked, RegistryValueKind.DWord);
            subKey.Close();
        }
        private void menuItem5_Click(object sender, EventArgs e)
        {
            menuItem5.Checked = !menuItem5.Checked;

            subKey = Registry.LocalMachine.CreateSubKey(@"Software\Ralvalor\Flashlight");
            subKey.SetValue("RememberConfig", menuItem5.Checked, RegistryValueKind.DWord);
            subKey.Close();
        }

        /// <summary>
        /// Saves before shutting down, because the rotation below resets s_pos to 0 and saving
        /// afterwards would record 0. Any non-zero position other than 1 (that is, -1) uses
        /// rot_s_c, which also stops the timer. The pauses of 400 and 600 ms keep the final frames
        /// on screen.
        /// </summary>
        private void Form1_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (menuItem5.Checked == true) // REMEMBER CONFIG CHECK
            {
                subKey = Registry.LocalMachine.CreateSubKey(@"Software\Ralvalor\Flashlight");

                subKey.SetValue("Pos", s_pos, RegistryValueKind.DWord); // Salvo Pos
                subKey.SetValue("Interval", lamp.Interval, RegistryValueKind.DWord); // Salvo Interval
                subKey.SetValue("FlashOnOff", s_bot, RegistryValueKind.DWord); // Salvo se acceso spento
                subKey.SetValue("RememberConfig", menuItem5.Checked, RegistryValueKind.DWord);
                subKey.Close();
            }
            if (menuItem4.Checked == true) // CLOSE AND SHUT DOWN FLASH
            {
                if (s_pos != 0)
                {
                    switch (s_pos)
                    {
                        case 1:
                            rot_d_c(); break;
                        default:
                            rot_s_c(); break;
                    }
                    System.Threading.Thread.Sleep(400);
                }
                // Runs after the rotation, whose flashOn may have set the bit again.
                flashOff();
                gra_bg.DrawImage(b0, 170, 472); // BOTTONE SPENTO

                this.Refresh();
                System.Threading.Thread.Sleep(600);
            }
        }
        /// <summary>
        /// Starts the retry timer; scr_or_Tick stops it once the orientation change succeeds.
        /// </summary>
        private void Form1_Resize(object sender, EventArgs e)
        {
            screen_orient.Enabled = true;
        }
        private void scr_or_Tick(object sender, EventArgs e)
        {
            try
            {
                // If this throws, the timer stays enabled, so the next tick tries again.
                Microsoft.WindowsCE.Forms.SystemSettings.ScreenOrientation = Microsoft.WindowsCE.Forms.ScreenOrientation.Angle0;
                screen_orient.Enabled = false;
            }
            catch(Exception) { }
        }
        /// <summary>
        /// Adds 100 on each repeat, for example 50 → 100 → 200 → 300. Leaving 50 re-enables the +
        /// button.
        /// </summary>
        private void premuto_m_Tick(object sender, EventArgs e)
        {
            premuto_m.Interval = 350;
            if (lamp.Interval != 50)
                lamp.Interval += 100;
            else
            {
                alphaButton_p.Enabled = true;
                lamp.Interval = 100;
            }
        }
        /// <summary>
        /// Subtracts 100 down to 100, then drops to 50, for example 300 → 200 → 100 → 50. At 50 it
        /// stops the repeat, resets the interval to 1 and disables + so the floor holds.
        /// </summary>
        private void premuto_p_Tick(object sender, EventArgs e)
        {
            premuto_p.Interval = 350;
            if (lamp.Interval != 100)
                lamp.Interval -= 100;
            else
            {
                lamp.Interval = 50;
                premuto_p.Enabled = false; premuto_p.Interval = 1;
                alphaButton_p.Enabled = false;
            }
        }
        /// <summary>
        /// Press starts the repeat; release or a drag outside the button stops it and resets the
        /// interval so the next press acts at once.
        /// </summary>
        private void alphaButton_p_MouseDown(object sender, MouseEventArgs e)
        {
            premuto_p.Enabled = true;
        }
        private void alphaButton_p_MouseUp(object sender, MouseEventArgs e)
        {
            premuto_p.Enabled = false; premuto_p.Interval = 1;
        }
        private void alphaButton_p_MouseMove(object sender, MouseEventArgs e)
        {
            // Coordinates are relative to the button, so leaving its 130x130 bounds counts as a
            // release.
            if (e.Y < 0 || e.X < 0 || e.X > alphaButton_p.Width || e.Y > alphaButton_p.Height)
                { premuto_p.Enabled = false; premuto_p.Interval = 1; }
        }
        private void alphaButton_m_MouseDown(object sender, MouseEventArgs e)
        {
            premuto_m.Enabled = true;
        }
        private void alphaButton_m_MouseUp(object sender, MouseEventArgs e)
        {
            premuto_m.Enabled = false; premuto_m.Interval = 1;
        }
        private void alphaButton_m_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Y > alphaButton_m.Height || e.X > alphaButton_m.Width || e.Y < 0 || e.X < 0)
                { premuto_m.Enabled = false; premuto_m.Interval = 1; }
        }
        /// <summary>
        /// Info screen: maximizes the form and hides the title, menu and +/- buttons. It captures
        /// the screen into a 480x800 bitmap, blends a blank 480x800 bitmap over it with the value
        /// 150, and shows it in a full-size picture box. Text is then drawn into the same bitmap.
        /// </summary>
        private void menuItem9_Click(object sender, EventArgs e)
        { // INFORMAZIONI ABOUT
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Text = string.Empty;
            this.Menu = null;
            alphaButton_m.Visible = false;
            alphaButton_p.Visible = false;
            //------------------------------ FILTER
            Image bg = new Bitmap(480, 800);
            using (Graphics gr = System.Drawing.Graphics.FromImage(bg))
            {
                ScreenShot(gr);
                using (Bitmap tran = new Bitmap(480, 800))
                {
                    GraphicsExtension.AlphaBlend(gr, tran, 150, new Point(0, 0));   // Alpha colore
                }
                //------------------------------ /FILTER
                picBox_about = new System.Windows.Forms.PictureBox();
                this.picBox_about.Size = this.Size; this.picBox_about.Location = new Point(0, 0);
                picBox_about.Image = bg;

                // Unhooked in picBox_MouseUp before the box is disposed.
                picBox_about.MouseUp += new MouseEventHandler(picBox_MouseUp);
                this.Controls.Add(picBox_about);
                //------------------------------ TESTO
                using (SolidBrush sb = new SolidBrush(Color.White))
                {
                    string text = "Flashlight";
                    SizeF textSize;
                    using (Font font = new Font("Tahoma", 14, FontStyle.Regular))
                    {
                        textSize = gr.MeasureString(text, font);
                        // Centers horizontally on 480 pixels; for example, text 200 wide starts at
                        // (480 - 200) / 2 = 140.
                        gr.DrawString(text, font, sb, (480 - textSize.Width) / 2, 290);
                    }

                    using (Font font = new Font("Tahoma", 8, FontStyle.Regular))
                    {
                        text = "per Acer S200";
                        textSize = gr.MeasureString(text, font);
                        gr.DrawString(text, font, sb, (480 - textSize.Width) / 2, 350);
                        text = "Versione 2.0 RC";
                        textSize = gr.MeasureString(text, font);
                        gr.DrawString(text, font, sb, (480 - textSize.Width) / 2, 380);
                    }

                    using (Font font = new Font("Tahoma", 10, FontStyle.Regular))
                    {
                        text = "by Jalvato";
                        textSize = gr.MeasureString(text, font);
                        gr.DrawString(text, font, sb, (480 - textSize.Width) / 2, 650);
                    }

                    using (Font font = new Font("Tahoma", 9, FontStyle.Underline))
                    {
                        text = "http://flashlight-author.example/";
                        textSize = gr.MeasureString(text, font);
                        sb.Color = Color.MediumBlue;
                        gr.DrawString(text, font, sb, (480 - textSize.Width) / 2, 690);
                    }
                }
            }
            //------------------------------
        }
        /// <summary>
        /// Called once in Form1_Load, before any handler writes the fixed address.
        /// </summary>
        [DllImport("CoreDll.dll")]
        static extern bool SetKMode(bool val);

        /// <summary>
        /// BitBlt, GetDC and ReleaseDC are used only by ScreenShot.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "BitBlt")]
        public static extern int BitBlt(IntPtr hdcDest, int nXDest, int nYDest, int nWidth, int nHeight, IntPtr hdcSrc, int nXSrc, int nYSrc, uint dwRop); 
        
        [DllImport("coredll", EntryPoint = "GetDC")]
        private static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("coredll", EntryPoint = "ReleaseDC")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        /// <summary>
        /// Returns the back buffer object itself, so callers see later drawing.
        /// </summary>
        public Image BackgroundImage
        {
            get
            {
                return background;
            }
        }

        /// <summary>
        /// GetDC with a zero window handle gives the screen DC. BitBlt copies 480x800 from the
        /// screen origin into the HDC of gfx. The result is true only when BitBlt returns non-zero,
        /// and false when no DC is obtained or the copy fails. Both DCs are released in finally,
        /// even on the early return.
        /// </summary>
        public bool ScreenShot(Graphics gfx)
        {
            IntPtr desktopDC = GetDC(IntPtr.Zero);
            if (desktopDC != IntPtr.Zero)
            {
                IntPtr gfxDC = gfx.GetHdc();
                try
                {
                    if (BitBlt(gfxDC, 0, 0, 480, 800, desktopDC, 0, 0, 0x00CC0020) != 0)
                        return true;
                }
                finally
                {
                    gfx.ReleaseHdc(gfxDC);
                    ReleaseDC(IntPtr.Zero, desktopDC);
                }
            }
            return false;
        }
        private void picBox_MouseUp(System.Object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Taps above y = 620 close the info screen. Lower taps, where the text ends, open the
            // address and show any exception message.
            if (e.Y < 620)
            {
                this.picBox_about.MouseUp -= new MouseEventHandler(picBox_MouseUp);
                // Disposes the bitmap created in menuItem9_Click, then the box itself.
                this.picBox_about.Image.Dispose();
                this.picBox_about.Dispose();

                this.WindowState = System.Windows.Forms.FormWindowState.Normal;
                this.Text = "Flashlight";
                this.Menu = mainMenu1;
                // Restores the +/- buttons only in the -1 position, matching rot_c_s.
                if (s_pos == -1)
                {
                    alphaButton_m.Visible = true;
                    alphaButton_p.Visible = true;
                }
                this.Refresh();
            }
            else
            {
                try
                {
                    System.Diagnostics.Process.Start("http://flashlight-author.example/", null);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Errore");
                }
            }
        }
        /// <summary>
        /// Blends FL_light_level3.png into the back buffer with constant alpha 100. It offsets by
        /// the negative form location so the image lines up with the screen origin: at Location (0,
        /// 52) it draws at y = -52. Both HDCs are released before Refresh.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            Image bg = new Bitmap(dir + "/FL_light_level3.png");
            using (Graphics gr = System.Drawing.Graphics.FromImage(bg))
            {
                IntPtr bgHdc = gra_bg.GetHdc();
                IntPtr grHdc = gr.GetHdc();
                try
                {

                    GraphicsExtension.BLENDFUNCTION blendFunction = new GraphicsExtension.BLENDFUNCTION();
                    blendFunction.BlendOp = 0;
                    blendFunction.BlendFlags = 0;
                    blendFunction.SourceConstantAlpha = 100;
                    blendFunction.AlphaFormat = 0;

                    GraphicsExtension.AlphaBlend(bgHdc, this.Location.X == 0 ? 0 : -this.Location.X, this.Location.Y == 0 ? 0 : -this.Location.Y, bg.Width, bg.Height, grHdc, 0, 0, bg.Width, bg.Height, blendFunction);
                }
                finally
                {
                    gra_bg.ReleaseHdc(bgHdc);
                    gr.ReleaseHdc(grHdc);
                    this.Refresh();
                }
            }
        }//------------------------------------------------------------------------------------------
        /// <summary>
        /// menuItem1 and menuItem2 swap their labels on each other's clicks.
        /// </summary>
        private void menuItem2_Click(object sender, EventArgs e)
        {
            this.menuItem1.Text = "Indietro";
            this.menuItem2.Text = "";
        }
        private void menuItem1_Click(object sender, EventArgs e)
        {
            this.menuItem1.Text = "";
            this.menuItem2.Text = "Menu";
        }
        /// <summary>
        /// The four button styles combine opacity 255 or 210 with text on or off. Each option
        /// checks itself and unchecks the other three, so exactly one stays checked.
        /// </summary>
        private void menuItem6_Click(object sender, EventArgs e)
        { // NON VISUALIZZARE
            alphaButton_m.Opacity = 255; alphaButton_m.DrawText = false;
            alphaButton_p.Opacity = 255; alphaButton_p.DrawText = false;
            menuItem6.Checked = true; menuItem7.Checked = false; menuItem8.Checked = false; menuItem10.Checked = false;
        }
        private void menuItem7_Click(object sender, EventArgs e)
        {
            alphaButton_m.Opacity = 210; alphaButton_m.DrawText = false;
            alphaButton_p.Opacity = 210; alphaButton_p.DrawText = false;
            menuItem6.Checked = false; menuItem7.Checked = true; menuItem8.Checked = false; menuItem10.Checked = false;
        }
        private void menuItem10_Click(object sender, EventArgs e)
        {
            alphaButton_m.Opacity = 255; alphaButton_m.DrawText = true;
            alphaButton_p.Opacity = 255; alphaButton_p.DrawText = true;
            menuItem6.Checked = false; menuItem7.Checked = false; menuItem8.Checked = false; menuItem10.Checked = true;
        }
        private void menuItem8_Click(object sender, EventArgs e)
        {
            alphaButton_m.Opacity = 210; alphaButton_m.DrawText = true;
            alphaButton_p.Opacity = 210; alphaButton_p.DrawText = true;
            menuItem6.Checked = false; menuItem7.Checked = false; menuItem8.Checked = true; menuItem10.Checked = false;
        }//------------------------------------------------------------------------------------------

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the defaults that Load may override: lamp interval 300; menuItem4, menuItem5 and
        /// menuItem8 checked; +/- buttons hidden; client area 480x536 placed at (0, 52).
        /// </summary>
        private void InitializeComponent()
        {
            this.lamp = new System.Windows.Forms.Timer();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.menuItem7 = new System.Windows.Forms.MenuItem();
            this.menuItem8 = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.menuItem9 = new System.Windows.Forms.MenuItem();
            this.screen_orient = new System.Windows.Forms.Timer();
            this.label1 = new System.Windows.Forms.Label();
            this.premuto_m = new System.Windows.Forms.Timer();
            this.premuto_p = new System.Windows.Forms.Timer();
            this.menuItem10 = new System.Windows.Forms.MenuItem();
            this.alphaButton_m = new AlphaControls.AlphaButton();
            this.alphaButton_p = new AlphaControls.AlphaButton();
            this.SuspendLayout();
            // 
            // lamp
            // 
            this.lamp.Interval = 300;
            this.lamp.Tick += new System.EventHandler(this.lamp_Tick);
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            this.mainMenu1.MenuItems.Add(this.menuItem2);
            // 
            // menuItem1
            // 
            this.menuItem1.Text = "";
            this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.MenuItems.Add(this.menuItem3);
            this.menuItem2.MenuItems.Add(this.menuItem4);
            this.menuItem2.MenuItems.Add(this.menuItem5);
            this.menuItem2.MenuItems.Add(this.menuItem9);
            this.menuItem2.Text = "Menu";
            this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.MenuItems.Add(this.menuItem8);
            this.menuItem3.MenuItems.Add(this.menuItem7);
            this.menuItem3.MenuItems.Add(this.menuItem10);
            this.menuItem3.MenuItems.Add(this.menuItem6);
            this.menuItem3.Text = "Pulsanti";
            // 
            // menuItem6
            // 
            this.menuItem6.Text = "Non visualizzare";
            this.menuItem6.Click += new System.EventHandler(this.menuItem6_Click);
            // 
            // menuItem7
            // 
            this.menuItem7.Text = "Solo immagini";
            this.menuItem7.Click += new System.EventHandler(this.menuItem7_Click);
            // 
            // menuItem8
            // 
            this.menuItem8.Checked = true;
            this.menuItem8.Text = "Immagini e testo";
            this.menuItem8.Click += new System.EventHandler(this.menuItem8_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.Checked = true;
            this.menuItem4.Text = "Spegni alla chiusura";
            this.menuItem4.Click += new System.EventHandler(this.menuItem4_Click);
            // 
            // menuItem5
            // 
            this.menuItem5.Checked = true;
            this.menuItem5.Text = "Ricorda configurazione";
            this.menuItem5.Click += new System.EventHandler(this.menuItem5_Click);
            // 
            // menuItem9
            // 
            this.menuItem9.Text = "Informazioni";
            this.menuItem9.Click += new System.EventHandler(this.menuItem9_Click);
            // 
            // screen_orient
            // 
            this.screen_orient.Interval = 500;
            this.screen_orient.Tick += new System.EventHandler(this.scr_or_Tick);
            // 
            // label1
            // 
            this.label1.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.label1.Location = new System.Drawing.Point(163, 461);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(152, 58);
            this.label1.Text = "-";
            this.label1.Visible = false;
            // 
            // premuto_m
            // 
            this.premuto_m.Interval = 1;
            this.premuto_m.Tick += new System.EventHandler(this.premuto_m_Tick);
            // 
            // premuto_p
            // 
            this.premuto_p.Interval = 1;
            this.premuto_p.Tick += new System.EventHandler(this.premuto_p_Tick);
            // 
            // menuItem10
            // 
            this.menuItem10.Text = "Solo testo";
            this.menuItem10.Click += new System.EventHandler(this.menuItem10_Click);
            // 
            // alphaButton_m
            // 
            this.alphaButton_m.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.alphaButton_m.DrawBorder = false;
            this.alphaButton_m.Font = new System.Drawing.Font("Tahoma", 22F, System.Drawing.FontStyle.Regular);
            this.alphaButton_m.Location = new System.Drawing.Point(20, 386);
            this.alphaButton_m.Name = "alphaButton_m";
            this.alphaButton_m.Opacity = 210;
            this.alphaButton_m.Size = new System.Drawing.Size(130, 130);
            this.alphaButton_m.TabIndex = 1;
            this.alphaButton_m.Text = "-";
            this.alphaButton_m.Visible = false;
            this.alphaButton_m.MouseMove += new System.Windows.Forms.MouseEventHandler(this.alphaButton_m_MouseMove);
            this.alphaButton_m.MouseDown += new System.Windows.Forms.MouseEventHandler(this.alphaButton_m_MouseDown);
            this.alphaButton_m.MouseUp += new System.Windows.Forms.MouseEventHandler(this.alphaButton_m_MouseUp);
            // 
            // alphaButton_p
            // 
            this.alphaButton_p.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.alphaButton_p.DrawBorder = false;
            this.alphaButton_p.Font = new System.Drawing.Font("Tahoma", 22F, System.Drawing.FontStyle.Regular);
            this.alphaButton_p.Location = new System.Drawing.Point(330, 386);
            this.alphaButton_p.Name = "alphaButton_p";
            this.alphaButton_p.Opacity = 200;
            this.alphaButton_p.Size = new System.Drawing.Size(130, 130);
            this.alphaButton_p.TabIndex = 0;
            this.alphaButton_p.Text = "+";
            this.alphaButton_p.Visible = false;
            this.alphaButton_p.MouseMove += new System.Windows.Forms.MouseEventHandler(this.alphaButton_p_MouseMove);
            this.alphaButton_p.MouseDown += new System.Windows.Forms.MouseEventHandler(this.alphaButton_p_MouseDown);
            this.alphaButton_p.MouseUp += new System.Windows.Forms.MouseEventHandler(this.alphaButton_p_MouseUp);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(192F, 192F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 536);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.alphaButton_m);
            this.Controls.Add(this.alphaButton_p);
            this.KeyPreview = true;
            this.Location = new System.Drawing.Point(0, 52);
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "Form1";
            this.Text = "Flashlight";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Form1_MouseUp);
            this.Activated += new System.EventHandler(this.Form1_Activated);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.Form1_Closing);
            this.Resize += new System.EventHandler(this.Form1_Resize);
            this.ResumeLayout(false);
        }
    }
}
