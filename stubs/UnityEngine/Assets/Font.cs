// Stand-in for the Unity engine (UnityEngine): Font. A font is a named font file; the machine's
// fonts are the files under the usual font folders, named by file name without extension.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public sealed class Font : Object
    {
        private static readonly string[] Extensions = { ".ttf", ".otf", ".ttc" };

        public Font()
        {
        }

        public Font(string name)
        {
            this.name = name;
        }

        internal Font(string name, string path)
        {
            this.name = name;
            this.path = path;
        }

        /// <summary>The font file this font was read from, if any.</summary>
        internal string path { get; private set; }

        internal int size { get; private set; }

        private static IEnumerable<string> FontFolders()
        {
            string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            yield return "/usr/share/fonts";
            yield return "/usr/local/share/fonts";
            yield return Path.Combine(home, ".fonts");
            yield return Path.Combine(home, ".local", "share", "fonts");
            string windows = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
            if (!string.IsNullOrEmpty(windows))
            {
                yield return windows;
            }
        }

        private static Dictionary<string, string> InstalledFonts()
        {
            Dictionary<string, string> fonts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string folder in FontFolders())
            {
                if (!Directory.Exists(folder))
                {
                    continue;
                }
                string[] files;
                try
                {
                    files = Directory.GetFiles(folder, "*.*", SearchOption.AllDirectories);
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    continue;
                }
                foreach (string file in files)
                {
                    if (Array.IndexOf(Extensions, Path.GetExtension(file).ToLowerInvariant()) >= 0)
                    {
                        string fontName = Path.GetFileNameWithoutExtension(file);
                        if (!fonts.ContainsKey(fontName))
                        {
                            fonts[fontName] = file;
                        }
                    }
                }
            }
            return fonts;
        }

        public static string[] GetOSInstalledFontNames()
        {
            // Unity lists installed fonts by their font names. Here the names are file names
            // without extension, which need not match, so a name saved from Unity may not be
            // found.
            List<string> names = new List<string>(InstalledFonts().Keys);
            names.Sort(StringComparer.OrdinalIgnoreCase);
            return names.ToArray();
        }

        /// <summary>A font for an installed font name, else null.</summary>
        public static Font CreateDynamicFontFromOSFont(string fontname, int size)
        {
            string file;
            if (fontname == null || !InstalledFonts().TryGetValue(fontname, out file))
            {
                return null;
            }
            Font font = new Font(fontname, file);
            font.size = size;
            return font;
        }
    }
}
