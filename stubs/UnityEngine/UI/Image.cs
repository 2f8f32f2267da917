// Stand-in for the Unity engine (UnityEngine.UI): Image and RawImage, which keep the sprite or
// texture they show and their display settings.
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        public enum Type
        {
            Simple,
            Sliced,
            Tiled,
            Filled
        }

        [SerializeField]
        private Sprite m_Sprite;

        [SerializeField]
        private Type m_Type = Type.Simple;

        [SerializeField]
        private bool m_PreserveAspect;

        [SerializeField]
        private float m_FillAmount = 1f;

        [System.NonSerialized]
        private Sprite m_OverrideSprite;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set
            {
                if (m_Sprite == value)
                {
                    return;
                }

                m_Sprite = value;
                // Only vertices are marked dirty here; Unity's setter also marks layout and
                // material dirty.
                SetVerticesDirty();
            }
        }

        /// <summary>A sprite shown instead of `sprite` while set; reading it gives `sprite` when none is set.</summary>
        public Sprite overrideSprite
        {
            get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; }
            set
            {
                if (m_OverrideSprite == value)
                {
                    return;
                }

                m_OverrideSprite = value;
                SetVerticesDirty();
            }
        }

        public Type type
        {
            get { return m_Type; }
            set
            {
                if (m_Type == value)
                {
                    return;
                }

                m_Type = value;
                SetVerticesDirty();
            }
        }

        public bool preserveAspect
        {
            get { return m_PreserveAspect; }
            set
            {
                if (m_PreserveAspect == value)
                {
                    return;
                }

                m_PreserveAspect = value;
                SetVerticesDirty();
            }
        }

        /// <summary>How much of a Filled image shows, kept within 0..1.</summary>
        public float fillAmount
        {
            get { return m_FillAmount; }
            set
            {
                float clamped = Mathf.Clamp01(value);
                if (m_FillAmount == clamped)
                {
                    return;
                }

                m_FillAmount = clamped;
                SetVerticesDirty();
            }
        }
    }

    public class RawImage : Graphic
    {
        [SerializeField]
        private Texture m_Texture;

        [SerializeField]
        private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture
        {
            get { return m_Texture; }
            set
            {
                if (m_Texture == value)
                {
                    return;
                }

                m_Texture = value;
                // Unity also marks the material dirty here.
                SetVerticesDirty();
            }
        }

        /// <summary>The part of the texture shown, in normalised texture coordinates.</summary>
        public Rect uvRect
        {
            get { return m_UVRect; }
            set
            {
                if (m_UVRect == value)
                {
                    return;
                }

                m_UVRect = value;
                SetVerticesDirty();
            }
        }
    }
}
