using System.Drawing;

namespace EIOBoardLibrary
{
    public static class ebColors
    {
        /// <summary>
        /// A new bitmap with the colours of the image inverted; keepAlpha keeps each pixel's
        /// transparency, otherwise every pixel becomes opaque.
        /// </summary>
        public static Image InvertImage(Image image, bool keepAlpha)
        {
            Bitmap result = new Bitmap(image);
            for (int y = 0; y < result.Height; y++)
            {
                for (int x = 0; x < result.Width; x++)
                {
                    Color c = result.GetPixel(x, y);
                    result.SetPixel(x, y, Color.FromArgb(keepAlpha ? c.A : 255, 255 - c.R, 255 - c.G, 255 - c.B));
                }
            }
            return result;
        }
    }
}
