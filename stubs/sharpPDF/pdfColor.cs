// Stand-in for the sharpPDF library (sharpPDF.pdfColor): an RGB colour with 0-255 channels,
// handed on to PDFsharp as an XColor when a page is drawn.
using PdfSharp.Drawing;

namespace sharpPDF
{
    /// <summary>An opaque RGB colour; each channel is clamped to 0..255.</summary>
    public class pdfColor
    {
        private readonly int red;
        private readonly int green;
        private readonly int blue;

        public pdfColor(int r, int g, int b)
        {
            red = Clamp(r);
            green = Clamp(g);
            blue = Clamp(b);
        }

        internal XColor ToXColor()
        {
            return XColor.FromArgb(red, green, blue);
        }

        private static int Clamp(int value)
        {
            if (value < 0)
            {
                return 0;
            }
            return value > 255 ? 255 : value;
        }
    }
}
