using PdfSharp.Drawing;
using UnityEngine;

namespace CardCreator.PDF
{
	/// <summary>
	/// Unit helpers for the PdfSharp back end; PdfSharp's origin is top-left, so points keep their
	/// Y.
	/// </summary>
	public static class PDFSharpUtils
	{
		/// <summary>
		/// About 0.3528, the reciprocal of 2.8346457, used by MMToPostScript.
		/// </summary>
		private const float MM2PostScript = 1 / PostScript2MM;
		private const float PostScript2MM = 2.8346457f; //PdfSharp uses postscript units (MM = 2.8346457 postScript points)

		public static Vector2 InvertY(Vector2 point, int height)
		{
			// Returns the point unchanged, because PdfSharp already has a top-left origin; height
			// is ignored.
			return point;
		}
		/// <summary>
		/// Converts a Vector2 (screen space) to a Vector2 (PostScript space)
		/// </summary>
		/// <param name="paperFormat"></param>
		/// <param name="point"></param>
		/// <returns></returns>
		public static Vector2 ConvertPoint(Vector2 point, PaperFormat paperFormat)
		{
			int height = (int) PDFUtils.GetPaperSize(paperFormat).y;
			return InvertY(point, height);
		}

		public static Vector3 GetConvertedPoint(Vector3 point, int height)
		{
			// The Vector3 converts implicitly to Vector2 here, so any z value is dropped.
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

		public static XColor FromUnityColor(Color c)
		{
			// Alpha is dropped; for example r = 0.5 gives 127 because the int cast truncates.
			return XColor.FromArgb((int)(c.r * 255f), (int)(c.g * 255f), (int)(c.b * 255f));
		}
	}
}
