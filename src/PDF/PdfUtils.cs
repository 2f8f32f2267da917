using UnityEngine;

namespace CardCreator.PDF
{
	/// <summary>
	/// Paper sizes are in PostScript points, 72 per inch; for example Letter (AnsiA) is 8.5 x 11
	/// inches, giving 612 x 792.
	/// </summary>
	public static class PDFUtils
	{
		/// <summary>
		/// Devuelve el tamaño de papel en puntos y en posición (612, 792) --> 8 inch * 72 points per inch, 11 inch * 72 points per inch
		/// http://www.prepressure.com/library/paper-size/ansi-asme
		/// </summary>
		/// <param name="paperFormat"></param>
		/// <returns></returns>
		public static Vector2 GetPaperSize(PaperFormat paperFormat)
		{
			//http://sciencing.com/convert-a-paper-size-in-inches-into-pixels-11630955.html

			switch (paperFormat)
			{
				// Width comes first and height second, so every size here is portrait.
				case PaperFormat.Legal: return new Vector2(612, 1008);//612 x 1008 pt
				case PaperFormat.AnsiA: return new Vector2(612, 792);//612 x 792 pt
				case PaperFormat.AnsiB: return new Vector2(792, 1224);//792 x 1224 pt
				case PaperFormat.AnsiC: return new Vector2(1224, 1584);//1224 x 1584 pt
				case PaperFormat.AnsiD: return new Vector2(1584, 2448);//1584 x 2448 pt
				case PaperFormat.AnsiE: return new Vector2(2448, 3168);//2448 x 3168 pt
				case PaperFormat.IsoA5: return new Vector2(421, 595);
				case PaperFormat.IsoA4: return new Vector2(595, 842);
				case PaperFormat.IsoA3: return new Vector2(842, 1191);
				case PaperFormat.IsoA2: return new Vector2(1191, 1684);
				case PaperFormat.IsoA1: return new Vector2(1684, 2384);
				case PaperFormat.IsoA0: return new Vector2(2384, 3370);
				// An unknown format falls back to Legal, the same size as the first case.
				default: return new Vector2(612, 1008);
			}
		}

		/// <summary>
		/// Devuelve el tamaño de papel en milimetros y en posición (612, 792) --> 8 inch * 72 points per inch, 11 inch * 72 points per inch
		/// http://www.prepressure.com/library/paper-size/ansi-asme
		/// </summary>
		/// <param name="paperFormat"></param>
		/// <returns></returns>
		public static Vector2 GetPaperSizeMm(PaperFormat paperFormat)
		{
			Vector2 paperSizePt = GetPaperSize(paperFormat);
			// Divides the point size by points per millimetre; for example 595 pt / 2.8346457
			// gives about 209.9 mm for the A4 width.
			return new Vector2(paperSizePt.x / MmToPostScriptPointFactor, paperSizePt.y / MmToPostScriptPointFactor);
		}

		/// <summary>
		/// Millimeters to PostScript fonts' points.
		/// WARNING: this does NOT convert between points in screen space and millimeters, since they have different representations
		/// e.g. 1 point in screen space is 1/96 of an inch, while in the PostScript language 1 point = 1/72 of an inch.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static float MillimetersToPostScriptPoints(float value)
		{
			return value * MmToPostScriptPointFactor;
		}

		/// <summary>
		/// Points per millimetre: 72 / 25.4 = 2.8346457.
		/// </summary>
		private static float MmToPostScriptPointFactor = 2.8346457f;//desde milimetros a puntos
	}
}
