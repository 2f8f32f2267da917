// Stand-in for the sharpPDF library (sharpPDF.pdfPage): a page that records images, lines and
// rectangles and draws them with PDFsharp's XGraphics when the document is written.
using System;
using System.Collections.Generic;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace sharpPDF
{
    /// <summary>
    /// A page of <see cref="width"/> x <see cref="height"/> PDF points. As in sharpPDF, every
    /// coordinate is in points with the origin at the bottom-left corner and y growing upward;
    /// they are turned into XGraphics' top-left origin when the page is drawn.
    /// </summary>
    public class pdfPage
    {
        private readonly List<Action<XGraphics, List<IDisposable>>> operations =
            new List<Action<XGraphics, List<IDisposable>>>();

        internal pdfPage(int height, int width)
        {
            this.height = height;
            this.width = width;
        }

        public int width { get; }

        public int height { get; }

        /// <summary>
        /// Places a JPEG image with its lower-left corner at (x, y). w and h are the image's own
        /// pixel size (kept by sharpPDF for the image object; PDFsharp reads it from the JPEG
        /// itself), newW and newH the size it is drawn at, in points.
        /// </summary>
        public void addImage(byte[] jpeg, int x, int y, int w, int h, int newW, int newH)
        {
            if (jpeg == null)
            {
                throw new ArgumentNullException(nameof(jpeg));
            }
            byte[] bytes = (byte[])jpeg.Clone();
            operations.Add((gfx, keepAlive) =>
            {
                MemoryStream stream = new MemoryStream(bytes, false);
                keepAlive.Add(stream);
                XImage image = XImage.FromStream(stream);
                keepAlive.Add(image);
                gfx.DrawImage(image, x, ToTop(y + newH), newW, newH);
            });
        }

        /// <summary>Draws a line from (x1, y1) to (x2, y2) with a pen <paramref name="lineWidth"/> points wide.</summary>
        public void drawLine(int x1, int y1, int x2, int y2, pdfColor color, int lineWidth)
        {
            XColor penColor = ColorOf(color);
            operations.Add((gfx, keepAlive) =>
            {
                XPen pen = new XPen(penColor, lineWidth);
                gfx.DrawLine(pen, x1, ToTop(y1), x2, ToTop(y2));
            });
        }

        /// <summary>
        /// Draws the rectangle whose opposite corners are (x1, y1) and (x2, y2), filled with
        /// <paramref name="fill"/> and outlined with <paramref name="stroke"/> at
        /// <paramref name="lineWidth"/> points (no outline when the width is 0 or less).
        /// </summary>
        public void drawRectangle(int x1, int y1, int x2, int y2, pdfColor stroke, pdfColor fill, int lineWidth)
        {
            XColor strokeColor = ColorOf(stroke);
            XColor fillColor = ColorOf(fill);
            int left = Math.Min(x1, x2);
            int top = ToTop(Math.Max(y1, y2));
            int rectWidth = Math.Abs(x2 - x1);
            int rectHeight = Math.Abs(y2 - y1);
            operations.Add((gfx, keepAlive) =>
            {
                XPen pen = lineWidth > 0 ? new XPen(strokeColor, lineWidth) : null;
                XBrush brush = new XSolidBrush(fillColor);
                gfx.DrawRectangle(pen, brush, left, top, rectWidth, rectHeight);
            });
        }

        /// <summary>
        /// Adds this page to a PDFsharp document and draws what was recorded on it. Streams and
        /// images that must live until the document is saved go into <paramref name="keepAlive"/>.
        /// </summary>
        internal void Render(PdfDocument document, List<IDisposable> keepAlive)
        {
            PdfPage page = document.AddPage();
            page.Width = XUnit.FromPoint(width);
            page.Height = XUnit.FromPoint(height);

            using (XGraphics gfx = XGraphics.FromPdfPage(page))
            {
                foreach (Action<XGraphics, List<IDisposable>> operation in operations)
                {
                    operation(gfx, keepAlive);
                }
            }
        }

        /// <summary>Turns a bottom-origin y into XGraphics' top-origin y.</summary>
        private int ToTop(int y)
        {
            return height - y;
        }

        private static XColor ColorOf(pdfColor color)
        {
            return color == null ? XColors.Black : color.ToXColor();
        }
    }
}
