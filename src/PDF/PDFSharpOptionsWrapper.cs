/*
 * Exposes a PdfSharp document's Info Author and Title through IPdfOptions. Reads and writes go
 * straight to that document's metadata.
 */
using PdfSharp.Pdf;

namespace CardCreator.PDF
{
	public class PDFSharpOptionsWrapper : IPdfOptions
	{
		private readonly PdfDocument document;

		public PDFSharpOptionsWrapper(PdfDocument document)
		{
			this.document = document;
		}

		public string Author
		{
			get { return document.Info.Author; }
			set { document.Info.Author = value; }
		}

		public string Title
		{
			get { return document.Info.Title; }
			set { document.Info.Title = value; }
		}
	}
}
