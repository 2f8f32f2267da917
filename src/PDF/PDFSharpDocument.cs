/*
 * Adapts PdfSharp to the IPdfDocument and IPdfPage interfaces. AddPage sizes and orients a new
 * PdfPage, adds it to the document and returns a page wrapper that owns one XGraphics for drawing
 * on that page. Each draw call first scales its coordinates through PDFSharpUtils and then goes
 * through the nested PDFSharpUnityAdapter, which turns Unity textures, vectors and colors into
 * PdfSharp calls. SavePDF writes the document as it stands when it is called.
 */
using PdfSharp;
using PdfSharp.Pdf;
using UnityEngine;

namespace CardCreator.PDF
{
	public class PDFSharpDocumentWrapper : IPdfDocument
	{
		private readonly PdfDocument document;
		private readonly IPdfOptions options;

		public IPdfOptions Options { get { return options; } }

		public PDFSharpDocumentWrapper(PdfDocument document)
		{
			this.document = document;
			// The options wrapper shares this document, so Author and Title set through Options
			// change this document's metadata.
			options = new PDFSharpOptionsWrapper(document);
		}

		/// <summary>
		/// Añadimos una página y le asignamos la última etiqueta añadida para después añadirle el contenido
		/// </summary>
		/// <param name="paperFormat"></param>
		/// <returns></returns>
		public IPdfPage AddPage(PaperFormat paperFormat, bool rotated)
		{
			var page = new PdfPage();

			page.Size = GetPageSize(paperFormat);
			// A rotated page is set to Landscape and any other page to Portrait.
			page.Orientation = rotated ? PageOrientation.Landscape : PageOrientation.Portrait;

			// The page joins the document before the wrapper creates its XGraphics for it.
			document.AddPage(page);

			return new PDFSharpPageWrapper(page);
		}

		/// <summary>
		/// Guarda el documento en la ruta indicada.
		/// </summary>
		/// <param name="path">Ruta de guardado</param>
		public bool SavePDF(string path)
		{
			// Any exception from Save turns into false with nothing logged or rethrown, so the
			// caller sees only the bool.
			try
			{
				//Se guarda en la ruta indicada
				document.Save(path);

				return true;
			}
			catch
			{
				return false;
			}
		}

		private PageSize GetPageSize(PaperFormat paperFormat)
		{
			// Each ANSI size above B maps to an ISO A size, AnsiA maps to Letter, and any unlisted
			// value falls back to A0.
			switch (paperFormat)
			{
				case PaperFormat.Legal: return PageSize.Legal;
				case PaperFormat.AnsiA: return PageSize.Letter;
				case PaperFormat.AnsiB: return PageSize.Tabloid;
				case PaperFormat.AnsiC: return PageSize.A2;
				case PaperFormat.AnsiD: return PageSize.A1;
				case PaperFormat.AnsiE: return PageSize.A0;
				case PaperFormat.IsoA5: return PageSize.A5;
				case PaperFormat.IsoA4: return PageSize.A4;
				case PaperFormat.IsoA3: return PageSize.A3;
				case PaperFormat.IsoA2: return PageSize.A2;
				case PaperFormat.IsoA1: return PageSize.A1;
				case PaperFormat.IsoA0: return PageSize.A0;
				default: return PageSize.A0;
			}
		}
	}

	#region Nested type: PageWrapper

	public class PDFSharpPageWrapper : IPdfPage
	{
		private readonly PdfPage page;
		/// <summary>
		/// Created once in the constructor; every draw call on this page goes through it.
		/// </summary>
		private readonly PdfSharp.Drawing.XGraphics gfx;

		public PDFSharpPageWrapper(PdfPage page)
		{
			this.page = page;
			gfx = PdfSharp.Drawing.XGraphics.FromPdfPage(page);
		}

		/// <summary>
		/// The size is cut to whole millimetres, so a width of 215.9 mm reads as 215.
		/// </summary>
		public int Width { get { return (int)page.Width.Millimeter; } }
		public int Height { get { return (int)page.Height.Millimeter; } }

		public void DrawImage(Texture2D image, Vector2 position, Vector2 newSize)
		{
			// PDFSharpUtils.GetConvertedPoint multiplies by 2.8346457 and its InvertY returns the
			// point as is, so Height has no effect: (10, 20) becomes about (28.35, 56.69). newSize
			// is scaled by the same factor.
			position = PDFSharpUtils.GetConvertedPoint(position, Height);
			newSize = PDFSharpUtils.PostScriptToMM(newSize);

			PDFSharpUnityAdapter.DrawImage(gfx, image, position, newSize);
		}

		public void DrawLine(Vector2 initPoint, Vector2 endPoint, Color lineColor, int lineWidth)
		{
			initPoint = PDFSharpUtils.GetConvertedPoint(initPoint, Height);
			endPoint = PDFSharpUtils.GetConvertedPoint(endPoint, Height);

			PDFSharpUnityAdapter.DrawLine(gfx, initPoint, endPoint, lineColor, lineWidth);
		}

		public void DrawRectangle(Vector2 initPoint, Vector2 endPoint)
		{
			// The short overload draws a black outline with a white fill and a border width of 1.
			DrawRectangle(initPoint, endPoint,  Color.black, Color.white, 1);
		}

		public void DrawRectangle(Vector2 initPoint, Vector2 endPoint, Color strokeColor, Color fillColor, int borderWidth)
		{
			initPoint = PDFSharpUtils.GetConvertedPoint(initPoint, Height);
			endPoint = PDFSharpUtils.GetConvertedPoint(endPoint, Height);

			PDFSharpUnityAdapter.DrawRectange(gfx, initPoint, endPoint, strokeColor, fillColor, borderWidth);
		}
		
		public static class PDFSharpUnityAdapter
		{
			public static void DrawImage(PdfSharp.Drawing.XGraphics gfx, byte[] bytes, UnityEngine.Vector2 position, UnityEngine.Vector2 size, UnityEngine.Vector2 newSize)
			{
				using (global::System.IO.MemoryStream stream = new global::System.IO.MemoryStream(bytes))
				{
					var image = PdfSharp.Drawing.XImage.FromStream(stream);
					// Subtracting the height makes position the image's lower-left corner: with
					// position.y 100 and newSize.y 40 the image covers y 60 to 100.
					gfx.DrawImage(image, position.x, position.y - newSize.y, newSize.x, newSize.y);
				}
			}

			public static void DrawImage(PdfSharp.Drawing.XGraphics gfx, UnityEngine.Texture2D image, UnityEngine.Vector2 position, UnityEngine.Vector2 newSize)
			{
				// The texture from GetClone is encoded as JPG at quality 100 and destroyed after
				// drawing, so it does not outlive this call.
				UnityEngine.Texture2D texture2D = Utils.TextureUtils.GetClone(image);
				DrawImage(gfx, texture2D.EncodeToJPG(100), position, new UnityEngine.Vector2(texture2D.width, texture2D.height), newSize);
				UnityEngine.Object.Destroy(texture2D);
			}

			public static void DrawLine(PdfSharp.Drawing.XGraphics gfx, UnityEngine.Vector2 initPoint, UnityEngine.Vector2 endPoint, UnityEngine.Color lineColor, int lineWidth)
			{
				// The pen is half the given width, so a lineWidth of 1 draws a 0.5 wide line.
				PdfSharp.Drawing.XPen pen = new PdfSharp.Drawing.XPen(PDFSharpUtils.FromUnityColor(lineColor), lineWidth / 2f);
				gfx.DrawLine(pen, initPoint.x, initPoint.y, endPoint.x, endPoint.y);
			}

			public static void DrawRectange(PdfSharp.Drawing.XGraphics gfx, UnityEngine.Vector2 initPoint, UnityEngine.Vector2 endPoint, UnityEngine.Color strokeColor, UnityEngine.Color fillColor, int borderWidth = 1)
			{
				PdfSharp.Drawing.XPen pen = new PdfSharp.Drawing.XPen(PDFSharpUtils.FromUnityColor(strokeColor), borderWidth / 2f);
				PdfSharp.Drawing.XBrush brush = new PdfSharp.Drawing.XSolidBrush(PDFSharpUtils.FromUnityColor(fillColor));

				// Width and height are the end point minus the start point, and the values are
				// truncated: a start at (10, 10) and an end at (30.7, 25.2) give a 20 by 15
				// rectangle at (10, 10).
				UnityEngine.Vector2 size = endPoint - initPoint;
				gfx.DrawRectangle(pen, brush, (int)initPoint.x, (int)initPoint.y, (int)size.x, (int)size.y);
			}
		}
	}

	#endregion
}
