// Stand-in for the Unity build of ZXing: a BarcodeWriter whose Write gives Color32 pixels for a
// Texture2D. It hands the encoding on to ZXing.Net and only renders the modules.
using UnityEngine;
using ZXing.Common;
using ZXing.Rendering;

namespace ZXing
{
    /// <summary>
    /// Writes barcodes as black and white Color32 pixels.
    /// </summary>
    public class BarcodeWriter : BarcodeWriter<Color32[]>
    {
        public BarcodeWriter()
        {
            Renderer = new Color32Renderer();
        }
    }

    /// <summary>
    /// Renders a bit matrix as opaque black (set) and white (unset) pixels, row 0 at the bottom
    /// as Texture2D keeps them.
    /// </summary>
    public class Color32Renderer : IBarcodeRenderer<Color32[]>
    {
        private static readonly Color32 Black = new Color32(0, 0, 0, 255);
        private static readonly Color32 White = new Color32(255, 255, 255, 255);

        public Color32[] Render(BitMatrix matrix, BarcodeFormat format, string content)
        {
            return Render(matrix, format, content, null);
        }

        public Color32[] Render(BitMatrix matrix, BarcodeFormat format, string content, EncodingOptions options)
        {
            int width = matrix.Width;
            int height = matrix.Height;
            Color32[] pixels = new Color32[width * height];
            for (int y = 0; y < height; y++)
            {
                int row = (height - 1 - y) * width;
                for (int x = 0; x < width; x++)
                {
                    pixels[row + x] = matrix[x, y] ? Black : White;
                }
            }
            return pixels;
        }
    }
}
