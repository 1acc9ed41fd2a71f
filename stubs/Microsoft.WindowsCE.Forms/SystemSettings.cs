// Stand-in for the Compact Framework's Microsoft.WindowsCE.Forms: there is no phone screen to
// rotate, so the orientation set is only kept.
namespace Microsoft.WindowsCE.Forms
{
    public enum ScreenOrientation
    {
        Angle0
    }

    public static class SystemSettings
    {
        public static ScreenOrientation ScreenOrientation { get; set; }
    }
}
