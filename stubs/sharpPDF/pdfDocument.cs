// Stand-in for the sharpPDF library (sharpPDF.pdfDocument): a document of pages that is
// written as a real PDF file through PDFsharp when createPDF is called.
using System;
using System.Collections.Generic;
using PdfSharp.Pdf;

namespace sharpPDF
{
    /// <summary>
    /// Holds the title, author and pages; nothing is written until <see cref="createPDF"/>,
    /// which builds a fresh PDFsharp document each time, so it may be called more than once.
    /// </summary>
    public class pdfDocument
    {
        private readonly List<pdfPage> pages = new List<pdfPage>();

        public pdfDocument(string title, string author)
        {
            Title = title;
            Author = author;
        }

        public string Title { get; set; }

        public string Author { get; set; }

        /// <summary>Adds a page; note the order: height first, then width, both in PDF points.</summary>
        public pdfPage addPage(int height, int width)
        {
            pdfPage page = new pdfPage(height, width);
            pages.Add(page);
            return page;
        }

        /// <summary>Writes the document with all its pages to the given file.</summary>
        public void createPDF(string path)
        {
            List<IDisposable> keepAlive = new List<IDisposable>();
            try
            {
                using (PdfDocument document = new PdfDocument())
                {
                    document.Info.Title = Title ?? string.Empty;
                    document.Info.Author = Author ?? string.Empty;
                    foreach (pdfPage page in pages)
                    {
                        page.Render(document, keepAlive);
                    }
                    document.Save(path);
                }
            }
            finally
            {
                foreach (IDisposable item in keepAlive)
                {
                    item.Dispose();
                }
            }
        }
    }
}
