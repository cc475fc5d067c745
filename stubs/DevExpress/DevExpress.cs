// Stand-in for the DevExpress UI library: the image cache (blank images of the asked size),
// the application look-and-feel settings and the XtraEditors namespace the code imports.
using System.Drawing;
using DevExpress.Utils.Design;

namespace DevExpress.Utils.Design
{
    public enum ImageSize { Size16x16, Size32x32 }
    public enum ImageType { Colored, GrayScaled, Office2013, DevAV, Png }
}

namespace DevExpress.Images
{
    public class ImageResourceCache
    {
        public static ImageResourceCache Default { get; } = new ImageResourceCache();

        // No image library here: a blank (transparent) image of the asked size.
        public Image GetImageById(string id, ImageSize size, ImageType type)
        {
            int n = size == ImageSize.Size32x32 ? 32 : 16;
            return new Bitmap(n, n);
        }
    }
}

namespace DevExpress.LookAndFeel
{
    public class UserLookAndFeel
    {
        public static UserLookAndFeel Default { get; } = new UserLookAndFeel();
        public bool UseDefaultLookAndFeel { get; set; } = true;
        public string SkinName { get; set; }
        public Color SkinMaskColor { get; set; }
        public void SetSkinStyle(string skinName) { SkinName = skinName; }
    }
}

namespace DevExpress.XtraEditors
{
    internal static class NamespaceHolder { }
}
