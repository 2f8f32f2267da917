// Stand-in for the Unity engine (UnityEngine.UI): Text, which keeps its string and font
// settings. Its mesh comes from a TextGenerator, which lays out nothing here (see
// TextGenerator.cs); the protected members are those the project's RichText subclass uses.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        [SerializeField]
        protected string m_Text = string.Empty;

        /// <summary>Set while the text builds its mesh, so font texture changes don't dirty it again.</summary>
        [System.NonSerialized]
        protected bool m_DisableFontTextureRebuiltCallback = false;

        [SerializeField]
        private Font m_Font;

        [SerializeField]
        private int m_FontSize = 14;

        [SerializeField]
        private TextAnchor m_Alignment = TextAnchor.UpperLeft;

        [SerializeField]
        private float m_LineSpacing = 1f;

        [SerializeField]
        private bool m_RichText = true;

        [SerializeField]
        private bool m_AlignByGeometry;

        [SerializeField]
        private int m_MaxSize = 40;

        [System.NonSerialized]
        private TextGenerator m_TextCache;

        [System.NonSerialized]
        private TextGenerator m_TextCacheForLayout;

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                string newText = value ?? string.Empty;
                if (m_Text == newText)
                {
                    return;
                }

                m_Text = newText;
                // Unity's Text also marks its layout dirty here, and likewise for the font, size,
                // line spacing, rich text and maximum size setters; these setters only mark the
                // vertices.
                SetVerticesDirty();
            }
        }

        public Font font
        {
            get { return m_Font; }
            set
            {
                if (m_Font == value)
                {
                    return;
                }

                m_Font = value;
                SetVerticesDirty();
            }
        }

        public int fontSize
        {
            get { return m_FontSize; }
            set
            {
                if (m_FontSize == value)
                {
                    return;
                }

                m_FontSize = value;
                SetVerticesDirty();
            }
        }

        public TextAnchor alignment
        {
            get { return m_Alignment; }
            set
            {
                if (m_Alignment == value)
                {
                    return;
                }

                m_Alignment = value;
                SetVerticesDirty();
            }
        }

        public float lineSpacing
        {
            get { return m_LineSpacing; }
            set
            {
                if (m_LineSpacing == value)
                {
                    return;
                }

                m_LineSpacing = value;
                SetVerticesDirty();
            }
        }

        public bool supportRichText
        {
            get { return m_RichText; }
            set
            {
                if (m_RichText == value)
                {
                    return;
                }

                m_RichText = value;
                SetVerticesDirty();
            }
        }

        public bool alignByGeometry
        {
            get { return m_AlignByGeometry; }
            set
            {
                if (m_AlignByGeometry == value)
                {
                    return;
                }

                m_AlignByGeometry = value;
                SetVerticesDirty();
            }
        }

        public int resizeTextMaxSize
        {
            get { return m_MaxSize; }
            set
            {
                if (m_MaxSize == value)
                {
                    return;
                }

                m_MaxSize = value;
                SetVerticesDirty();
            }
        }

        /// <summary>The generator that builds the text's mesh.</summary>
        public TextGenerator cachedTextGenerator
        {
            get
            {
                if (m_TextCache == null)
                {
                    m_TextCache = new TextGenerator();
                }

                return m_TextCache;
            }
        }

        /// <summary>The generator used to measure the text for layout.</summary>
        public TextGenerator cachedTextGeneratorForLayout
        {
            get
            {
                if (m_TextCacheForLayout == null)
                {
                    m_TextCacheForLayout = new TextGenerator();
                }

                return m_TextCacheForLayout;
            }
        }

        /// <summary>Pixels per UI unit: the scale factor of the CanvasScaler above, else 1.</summary>
        public float pixelsPerUnit
        {
            get
            {
                // Unity reads the parent Canvas's scaleFactor rather than a CanvasScaler's. For a
                // non-dynamic font it returns the font's own size divided by fontSize; the font is
                // not considered here.
                CanvasScaler scaler = GetComponentInParent<CanvasScaler>();
                return scaler != null && scaler.scaleFactor > 0 ? scaler.scaleFactor : 1f;
            }
        }

        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            RectTransform rt = rectTransform;
            // Unity also fills in font style, overflow modes, best fit and minimum size here, and
            // changes the sizes for non-dynamic fonts; only the fields below are set.
            return new TextGenerationSettings
            {
                generationExtents = extents,
                font = m_Font,
                fontSize = m_FontSize,
                color = color,
                lineSpacing = m_LineSpacing,
                richText = m_RichText,
                scaleFactor = pixelsPerUnit,
                textAnchor = m_Alignment,
                alignByGeometry = m_AlignByGeometry,
                resizeTextMaxSize = m_MaxSize,
                pivot = rt != null ? rt.pivot : new Vector2(0.5f, 0.5f)
            };
        }

        protected override void UpdateGeometry()
        {
            if (m_Font != null)
            {
                base.UpdateGeometry();
            }
        }

        /// <summary>Copies the generator's glyph quads into the helper, scaled to UI units.</summary>
        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            if (m_Font == null)
            {
                return;
            }

            m_DisableFontTextureRebuiltCallback = true;

            RectTransform rt = rectTransform;
            TextGenerationSettings settings = GetGenerationSettings(rt != null ? rt.rect.size : Vector2.zero);
            cachedTextGenerator.PopulateWithErrors(text, settings, gameObject);

            IList<UIVertex> verts = cachedTextGenerator.verts;
            float unitsPerPixel = 1 / pixelsPerUnit;
            var quad = new UIVertex[4];

            // Unity first offsets every vertex so that the first one lands on a whole pixel, using
            // PixelAdjustPoint; here positions are only scaled.
            toFill.Clear();
            for (int i = 0; i < verts.Count; i++)
            {
                int corner = i & 3;
                quad[corner] = verts[i];
                quad[corner].position *= unitsPerPixel;
                if (corner == 3)
                {
                    toFill.AddUIVertexQuad(quad);
                }
            }

            m_DisableFontTextureRebuiltCallback = false;
        }
    }
}
