/*
 * Creates a new PdfSharp document, sets its Author and Title metadata and returns it wrapped as an
 * IPdfDocument.
 */
using PdfSharp;
using PdfSharp.Pdf;

namespace CardCreator.PDF
{
    public class PDFSharpFactory : IPdfFactory
    {
        public IPdfDocument Create(string title, string author)
        {
            var document = new PdfDocument();

            document.Info.Author = author;
            document.Info.Title = title;

            return new PDFSharpDocumentWrapper(document);
        }
    }
}
