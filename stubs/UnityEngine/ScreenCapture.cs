// Stand-in for UnityEngine.ScreenCapture: writes a blank PNG of the screen's size, encoded with StbImageWriteSharp.
using System.IO;
using StbImageWriteSharp;

namespace UnityEngine
{
    public static class ScreenCapture
    {
        // Nothing is drawn, so the picture is all black: only its size (Screen.width x Screen.height)
        // is real. A relative name is taken from the working folder.
        public static void CaptureScreenshot(string filename)
        {
            int width = Screen.width;
            int height = Screen.height;
            byte[] pixels = new byte[width * height * 3];
            using (FileStream stream = File.Create(filename))
            {
                new ImageWriter().WritePng(pixels, width, height, ColorComponents.RedGreenBlue, stream);
            }
        }
    }
}
