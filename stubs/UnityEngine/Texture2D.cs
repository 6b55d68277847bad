// Stand-in for UnityEngine.Texture2D: only the size, read from the image bytes with StbImageSharp.
using System.IO;
using StbImageSharp;

namespace UnityEngine
{
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        // Reads the size from PNG, JPEG, BMP, ... bytes without decoding the pixels. As Unity does,
        // bytes that are no image give an 8x8 texture (Unity's red question mark).
        internal static Texture2D FromImage(byte[] bytes)
        {
            ImageInfo? info = null;
            if (bytes != null && bytes.Length > 0)
            {
                using (MemoryStream stream = new MemoryStream(bytes))
                {
                    info = ImageInfo.FromStream(stream);
                }
            }
            return info.HasValue ? new Texture2D(info.Value.Width, info.Value.Height) : new Texture2D(8, 8);
        }
    }
}
