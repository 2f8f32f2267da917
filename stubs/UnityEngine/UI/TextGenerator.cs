// Stand-in for the Unity engine (UnityEngine): TextGenerator and its settings and line info.
// No font is rasterised and no text is laid out here: a populated generator makes no glyph
// vertices, reports every character as visible, one line per '\n', and a preferred size of 0.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct TextGenerationSettings
    {
        public Font font;
        public Color color;
        public int fontSize;
        public float lineSpacing;
        public bool richText;
        public float scaleFactor;
        public TextAnchor textAnchor;
        public bool alignByGeometry;
        public int resizeTextMaxSize;
        public Vector2 generationExtents;
        public Vector2 pivot;
    }

    public struct UILineInfo
    {
        /// <summary>Index of the first character of the line.</summary>
        public int startCharIdx;
    }

    public sealed class TextGenerator
    {
        private readonly List<UIVertex> vertices = new List<UIVertex>();
        private readonly List<UILineInfo> lineInfos = new List<UILineInfo>();

        /// <summary>The glyph vertices, four per visible glyph (none here).</summary>
        public IList<UIVertex> verts
        {
            get { return vertices; }
        }

        public IList<UILineInfo> lines
        {
            get { return lineInfos; }
        }

        public int characterCountVisible { get; private set; }

        /// <summary>The area the text was generated in, relative to its pivot.</summary>
        public Rect rectExtents { get; private set; }

        public bool Populate(string str, TextGenerationSettings settings)
        {
            return PopulateWithErrors(str, settings, null);
        }

        public bool PopulateWithErrors(string str, TextGenerationSettings settings, GameObject context)
        {
            string text = str ?? string.Empty;
            vertices.Clear();
            lineInfos.Clear();

            int start = 0;
            while (true)
            {
                lineInfos.Add(new UILineInfo { startCharIdx = start });
                int newLine = text.IndexOf('\n', start);
                if (newLine < 0)
                {
                    break;
                }

                start = newLine + 1;
            }

            characterCountVisible = text.Length;
            Vector2 extents = settings.generationExtents;
            rectExtents = new Rect(-settings.pivot.x * extents.x, -settings.pivot.y * extents.y, extents.x, extents.y);
            return true;
        }

        public float GetPreferredHeight(string str, TextGenerationSettings settings)
        {
            return 0;
        }
    }
}
