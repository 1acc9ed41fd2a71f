using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace AlphaControls
{
    /// <summary>
    /// Drawing with a constant alpha over what is already there.
    /// </summary>
    public static class GraphicsExtension
    {
        public struct BLENDFUNCTION
        {
            public byte BlendOp;
            public byte BlendFlags;
            public byte SourceConstantAlpha;
            public byte AlphaFormat;
        }

        [DllImport("coredll.dll")]
        public static extern bool AlphaBlend(IntPtr hdcDest, int xDest, int yDest, int wDest, int hDest, IntPtr hdcSrc, int xSrc, int ySrc, int wSrc, int hSrc, BLENDFUNCTION blendFunction);

        /// <summary>
        /// Draws the image at the point with the given alpha in place of its own per-pixel alpha,
        /// as AlphaBlend does with AlphaFormat 0.
        /// </summary>
        public static void AlphaBlend(Graphics gx, Image image, byte alpha, Point location)
        {
            ColorMatrix matrix = new ColorMatrix();
            matrix.Matrix33 = 0;
            matrix.Matrix43 = alpha / 255f;
            using (ImageAttributes attributes = new ImageAttributes())
            {
                attributes.SetColorMatrix(matrix);
                gx.DrawImage(image, new Rectangle(location, image.Size), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
            }
        }
    }
}
