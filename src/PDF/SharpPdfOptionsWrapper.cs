/*
 * Exposes a sharpPDF document's Author and Title through IPdfOptions. Every get and set passes
 * straight to the wrapped document, so nothing is stored here.
 */
using sharpPDF;

namespace CardCreator.PDF
{
    public class SharpPdfOptionsWrapper : IPdfOptions
    {
        private readonly pdfDocument document;

        public SharpPdfOptionsWrapper(pdfDocument document)
        {
            this.document = document;
        }

        public string Author 
        { 
            get { return document.Author; }
            set { document.Author = value; }
        }

        public string Title
        {
            get { return document.Title; }
            set { document.Title = value; }
        }
    }
}
