using System.Drawing;

namespace EIOBoardLibrary.Properties
{
    /// <summary>
    /// Images of the library. Placeholder art: blank bitmaps made in code.
    /// </summary>
    public static class ResourcesEx
    {
        public static Bitmap DownArrow32
        {
            get { return new Bitmap(32, 32); }
        }
    }
}
