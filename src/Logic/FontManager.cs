using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using CardCreator.Definitions;
using Atto;

namespace CardCreator.Logic
{
    /// <summary>
    /// Tracks which non-builtin fonts the format uses and caches loaded fonts by name.
    /// </summary>
    public class FontManager
    {
		public static readonly string FallbackFont = "Lato";

		private static readonly string FontSettingsPath = "Settings/IncludedFonts";

		private Definitions.FontNamesData builtinFonts;
		private List<string> usedSystemFonts;
		private Dictionary<string, Font> cache;
		private bool initialized;
		private List<string> systemFonts;

		public FontManager()
		{
			builtinFonts = Resources.Load<Definitions.FontNamesData>(FontSettingsPath);
			systemFonts = new List<string>();
			usedSystemFonts = new List<string>();
			cache = new Dictionary<string, Font>();
		}

		/// <summary>
		/// Returns the list of builtin fonts names.
		/// </summary>
		/// <returns></returns>
		public List<string> GetBuiltinFontNames()
		{
			return builtinFonts.Names;
		}

		/// <summary>
		/// Returns the list of installed system fonts.
		/// </summary>
		/// <returns></returns>
		public List<string> GetSystemFontNames()
		{
			// The OS font list is read once and reused on later calls.
			if (!initialized)
			{
				foreach (var installed in Font.GetOSInstalledFontNames())
				{
					systemFonts.Add(installed);
				}
				initialized = true;
			}
			return systemFonts;
		}

		/// <summary>
		/// Returns the list of the used system fonts of the format.
		/// </summary>
		/// <returns></returns>
		public List<string> GetUsedSystemFontNames()
		{
			return usedSystemFonts;
		}

		/// <summary>
		/// Adds a font to the used font names.
		/// </summary>
		/// <param name="font"></param>
		public void AddFont(string font)
		{
			// Only names that are neither builtin, already listed nor empty are recorded, so the
			// list holds no duplicates.
			if (!builtinFonts.Names.Contains(font) && !usedSystemFonts.Contains(font) && !string.IsNullOrEmpty(font))
			{
				usedSystemFonts.Add(font);
			}
		}

		/// <summary>
		/// Clears the list of used system fonts.
		/// </summary>
		public void Clear()
		{
			usedSystemFonts.Clear();
		}

		/// <summary>
		/// Loads a font from builtin or system fonts.
		/// </summary>
		/// <param name="fontName"></param>
		/// <returns></returns>
		public Font LoadFont(string fontName)
		{
			Font font = null;
			// A null name skips the cache, since a Dictionary key cannot be null.
			if (fontName != null && cache.ContainsKey(fontName))
			{
				font = cache[fontName];
			}
			else
			{
				var oldFontName = fontName;
				// Null or empty names fall back to the builtin fallback font.
				if (string.IsNullOrEmpty(fontName))
				{
					fontName = FallbackFont;
				}
				// Builtin fonts win over an installed font with the same name.
				if (builtinFonts.Names.Find(x => x == fontName) != null)
				{
					font = Resources.Load<Font>(string.Format("{0}{1}", builtinFonts.FontsDirectory, fontName));
				}
				else if (GetSystemFontNames().Contains(fontName))
				{
					// Dynamic OS fonts are created at size 16.
					font = Font.CreateDynamicFontFromOSFont(fontName, 16);
				}
				
				// A missing font is reported with a toast and replaced by the fallback; the
				// fallback is not cached, so the toast shows again on each request.
				if (font == null)
				{
					Debug.Log("Error: Font family not found: " + fontName);
					Core.Get<InterfaceManager>().ShowToast(I2.Loc.ScriptLocalization.Process(I2.Loc.ScriptLocalization.Project.FontNotFound, fontName));
					font = Resources.Load<Font>(string.Format("{0}{1}", builtinFonts.FontsDirectory, FallbackFont));
				}
				else if (oldFontName == fontName)
				{
					cache[oldFontName] = font;
				}
			}
			return font;
		}
	}
}
