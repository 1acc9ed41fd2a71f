using System.Drawing;
using System.Windows.Forms;

namespace AlphaControls
{
    /// <summary>
    /// Button painted over the parent's composed background: Opacity is how much of that picture
    /// covers the plain face, so at 255 only the picture shows.
    /// </summary>
    public class AlphaButton : Control
    {
        private bool drawBorder = true, drawText = true;
        private byte opacity = 255;

        public bool DrawBorder
        {
            get { return drawBorder; }
            set { drawBorder = value; Invalidate(); }
        }

        public bool DrawText
        {
            get { return drawText; }
            set { drawText = value; Invalidate(); }
        }

        public byte Opacity
        {
            get { return opacity; }
            set { opacity = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics gx = e.Graphics;
            gx.Clear(SystemColors.Control);
            IControlBackground parent = Parent as IControlBackground;
            if (parent != null && parent.BackgroundImage != null)
                GraphicsExtension.AlphaBlend(gx, parent.BackgroundImage, opacity, new Point(-Left, -Top));
            if (drawBorder)
                gx.DrawRectangle(SystemPens.ControlDark, 0, 0, Width - 1, Height - 1);
            if (drawText)
            {
                using (StringFormat format = new StringFormat())
                using (SolidBrush brush = new SolidBrush(Enabled ? ForeColor : SystemColors.GrayText))
                {
                    format.Alignment = StringAlignment.Center;
                    format.LineAlignment = StringAlignment.Center;
                    gx.DrawString(Text, Font, brush, ClientRectangle, format);
                }
            }
        }

        /// <summary>
        /// Left empty so the button is not erased before OnPaint redraws it.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e) { }
    }
}
