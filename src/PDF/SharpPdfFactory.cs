/*
 * Builds a sharpPDF document from the title and author and returns it wrapped as an IPdfDocument.
 */
using sharpPDF;

namespace CardCreator.PDF
{
    public class SharpPdfFactory : IPdfFactory
    {
        public IPdfDocument Create(string title, string author)
        {
            return new SharpPdfDocumentWrapper(new pdfDocument(title, author));
        }
    }
}
