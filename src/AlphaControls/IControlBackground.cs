/*
 * Contract for controls that expose a background image to draw over.
 */
using System.Drawing;

namespace AlphaControls
{
    interface IControlBackground
    {
        Image BackgroundImage
        {
            get;
        }
    }
}
