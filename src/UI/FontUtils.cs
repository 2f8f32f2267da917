using System.Collections.Generic;
using UnityEngine;

namespace CardCreator.UI
{
	public class FontFamily
	{
		public string Name { get; private set; }
		public string[] Members { get; private set; }

		public FontFamily(string name, params string[] members)
		{
			Name = name;
			Members = members;
		}
	}
	
	/// <summary>
	/// Groups consecutive installed font names that match once style words are removed, e.g. "Arial
	/// Bold Italic" goes under "Arial".
	/// </summary>
	public class FontUtils
	{
		/// <summary>
		/// Each style is removed wherever it occurs, together with its leading space.
		/// </summary>
		private static readonly string[] FontStyles = { " Thin", " Light", " Regular", " Medium", " Bold", " Black", " Italic" };

		public static FontFamily[] GetOsInstalledFontFamilies()
		{
			List<FontFamily> fontList = new List<FontFamily>();

			string[] fontNames = Font.GetOSInstalledFontNames();

			string currentFontFamily = string.Empty;
			List<string> currentMembers = new List<string>();

			for (int i = 0; i < fontNames.Length; i++)
			{
				string strippedFontName = StripStyles(fontNames[i]);

				// Only adjacent names are compared, so one family split by another name yields two
				// entries with the same name.
				if (string.Compare(currentFontFamily, strippedFontName) != 0)
				{
					if (!string.IsNullOrEmpty(currentFontFamily) && currentMembers.Count > 0)
					{
						fontList.Add(new FontFamily(currentFontFamily, currentMembers.ToArray()));
					}

					currentFontFamily = strippedFontName;
					currentMembers.Clear();
					currentMembers.Add(fontNames[i]);
				}
				else
				{
					currentMembers.Add(fontNames[i]);
				}
			}

			if (!string.IsNullOrEmpty(currentFontFamily) && currentMembers.Count > 0)
			{
				fontList.Add(new FontFamily(currentFontFamily, currentMembers.ToArray()));
			}

			return fontList.ToArray();
		}

		private static string StripStyles(string fontName)
		{
			string strippedFontName = fontName;

			for (int i = 0; i < FontStyles.Length; i++)
			{
				strippedFontName = strippedFontName.Replace(FontStyles[i], string.Empty);
			}

			return strippedFontName;
		}
	}
}
