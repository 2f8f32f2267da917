using sharpPDF;
using UnityEngine;

namespace CardCreator.PDF
{
    /// <summary>
    /// Unit helpers for sharpPDF, whose origin is bottom-left, so Y is flipped against the page
    /// height.
    /// </summary>
    public static class SharpPdfUtils
    {
        private const float MM2PostScript = 1 / PostScript2MM;
        private const float PostScript2MM = 2.8346457f; //PdfSharp uses postscript units (MM = 2.8346457 postScript points)

        public static Vector2 InvertY(Vector2 point, int height)
        {
            // For example, with height 792 a point at y = 100 moves to y = 692.
            return new Vector2(point.x, height - point.y);
        }
        /// <summary>
        /// Converts a Vector2 (screen space) to a Vector2 (PostScript space)
        /// The Y units are inverted in screen space
        /// </summary>
        /// <param name="paperFormat"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        public static Vector2 ConvertPoint(Vector2 point, PaperFormat paperFormat)
        {
            int height = (int)PDFUtils.GetPaperSize(paperFormat).y;
            return InvertY(point, height);
        }

        /// <summary>
        /// Scales the point first and then flips it, so the page height must already be in the
        /// output units.
        /// </summary>
        public static Vector3 GetConvertedPoint(Vector3 point, int height)
        {
            var inverted = InvertY(PostScriptToMM(point), height);
            return inverted;
        }
        /// <summary>
        /// MM to PostScript units
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public static Vector2 MMToPostScript(Vector2 point)
        {
            return point * MM2PostScript;
        }

        public static Vector2 PostScriptToMM(Vector2 point)
        {
            return point * PostScript2MM;
        }

        public static pdfColor FromUnityColor(Color c)
        {
            // Alpha is dropped, and channels are cut to whole numbers by the int cast.
            return new pdfColor((int)(c.r * 255f), (int)(c.g * 255f), (int)(c.b * 255f));
        }
    }
}
