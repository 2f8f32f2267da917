/*
 * Maps drawing calls onto a sharpPDF page. Each public draw method first flips points against the
 * page height with SharpPdfUtils.GetConvertedPoint, and rescales image sizes with PostScriptToMM.
 * It then hands the values to the nested static adapter, which casts them to the integers pdfPage
 * takes and converts Unity colours. The wrapper keeps only the page it was built with, so every
 * call on one instance draws onto that page.
 */
using sharpPDF;
using UnityEngine;

namespace CardCreator.PDF
{
    /// <summary>
    /// sharpPDF back end; Width and Height are in whole millimetres, the units drawing takes, as
    /// on the PdfSharp back end. Y is flipped against the sharpPDF page's height in points.
    /// </summary>
    public class SharpPdfPageWrapper : IPdfPage
    {
        private readonly pdfPage page;
        
        public SharpPdfPageWrapper(pdfPage page)
        {
            this.page = page;
        }

        /// <summary>
        /// Both properties rebuild the size vector and convert it through MMToPostScript on every
        /// read, then truncate toward zero, so a converted 209.9 gives 209.
        /// </summary>
        public int Width { get { return (int)SharpPdfUtils.MMToPostScript(new Vector2(page.width, page.height)).x; } }
        public int Height { get { return (int)SharpPdfUtils.MMToPostScript(new Vector2(page.width, page.height)).y; } }

        public void DrawImage(Texture2D image, Vector2 position, Vector2 newSize)
        {
            // Only the position is flipped; the size is rescaled but not flipped.
            position = SharpPdfUtils.GetConvertedPoint(position, page.height);
            newSize = SharpPdfUtils.PostScriptToMM(newSize);

            SharpPdfPageUnityAdapter.DrawImage(page, image, position, newSize);
        }

        public void DrawLine(Vector2 initPoint, Vector2 endPoint, Color lineColor, int lineWidth)
        {
            initPoint = SharpPdfUtils.GetConvertedPoint(initPoint, page.height);
            endPoint = SharpPdfUtils.GetConvertedPoint(endPoint, page.height);

            SharpPdfPageUnityAdapter.DrawLine(page, initPoint, endPoint, lineColor, lineWidth);
        }

        public void DrawRectangle(Vector2 initPoint, Vector2 endPoint)
        {
            // Defaults to a black stroke, white fill and a border of 1.
            DrawRectangle(initPoint, endPoint, Color.black, Color.white, 1);
        }

        public void DrawRectangle(Vector2 initPoint, Vector2 endPoint, Color strokeColor, Color fillColor, int borderWidth)
        {
            initPoint = SharpPdfUtils.GetConvertedPoint(initPoint, page.height);
            endPoint = SharpPdfUtils.GetConvertedPoint(endPoint, page.height);

            SharpPdfPageUnityAdapter.DrawRectange(page, initPoint, endPoint, strokeColor, fillColor, borderWidth);
        }
		
        private static class SharpPdfPageUnityAdapter
        {
            public static void DrawImage(pdfPage page, byte[] bytes, Vector2 position, Vector2 size, Vector2 newSize)
            {
                // Positions are truncated but sizes rounded, and x gets 1 added, so an x of 10.7
                // lands at 11 and a width of 99.6 becomes 100.
                page.addImage(bytes, (int)position.x + 1, (int)position.y, Mathf.RoundToInt(size.x), Mathf.RoundToInt(size.y), Mathf.RoundToInt(newSize.x), Mathf.RoundToInt(newSize.y));
            }

            public static void DrawImage(pdfPage page, Texture2D image, Vector2 position, Vector2 newSize)
            {
                // The clone is encoded at full JPEG quality, and its pixel size becomes the source
                // size; it is destroyed afterwards, at the end of the frame as Object.Destroy
                // works.
                Texture2D texture2D = Utils.TextureUtils.GetClone(image);
                DrawImage(page, texture2D.EncodeToJPG(100), position, new Vector2(texture2D.width, texture2D.height), newSize);
                Object.Destroy(texture2D);
            }

            public static void DrawLine(pdfPage page, Vector2 initPoint, Vector2 endPoint, Color lineColor, int lineWidth)
            {
                // Casting truncates each coordinate toward zero, dropping any fraction.
                page.drawLine((int)initPoint.x, (int)initPoint.y, (int)endPoint.x, (int)endPoint.y, SharpPdfUtils.FromUnityColor(lineColor), lineWidth);
            }

            public static void DrawRectange(pdfPage page, Vector2 initPoint, Vector2 endPoint, Color strokeColor, Color fillColor, int borderWidth = 1)
            {
                page.drawRectangle((int)initPoint.x, (int)initPoint.y, (int)endPoint.x, (int)endPoint.y, SharpPdfUtils.FromUnityColor(strokeColor), SharpPdfUtils.FromUnityColor(fillColor), borderWidth);
            }			
        }
    }
}
