// Stand-in for the Unity engine (UnityEngine.UI): Graphic, the base of the visible UI
// components. It keeps its colour and material. There is no renderer, so a dirty mark starts no
// rebuild; UpdateGeometry, when called, fills a real VertexHelper through OnPopulateMesh and the
// object's mesh effects, and the result is not drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField]
        protected Material m_Material;

        [SerializeField]
        private Color m_Color = Color.white;

        [SerializeField]
        private bool m_RaycastTarget = true;

        public virtual Color color
        {
            get { return m_Color; }
            set
            {
                if (m_Color == value)
                {
                    return;
                }

                m_Color = value;
                SetVerticesDirty();
            }
        }

        /// <summary>Whether the graphic can be hit by pointer raycasts.</summary>
        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        public virtual Material material
        {
            get { return m_Material; }
            set { m_Material = value; }
        }

        /// <summary>The nearest Canvas above (or on) this object.</summary>
        public Canvas canvas
        {
            get { return GetComponentInParent<Canvas>(); }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        /// <summary>Marks the vertices for a rebuild; with no renderer here, none follows.</summary>
        public virtual void SetVerticesDirty()
        {
        }

        /// <summary>
        /// Fades the rendered colour towards targetColor. The fade lives on the renderer, not in
        /// `color`, and there is no renderer here, so nothing changes.
        /// </summary>
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
        }

        /// <summary>Snaps a point to the pixel grid; without pixel-perfect canvases it is returned as is.</summary>
        public Vector2 PixelAdjustPoint(Vector2 point)
        {
            return point;
        }

        private Rect GetRect()
        {
            RectTransform rt = rectTransform;
            return rt != null ? rt.rect : new Rect(0, 0, 0, 0);
        }

        /// <summary>Fills the vertex lists and lets the mesh effects on this object modify them.</summary>
        protected virtual void UpdateGeometry()
        {
            var vertexHelper = new VertexHelper();
            Rect rect = GetRect();
            if (rect.width >= 0 && rect.height >= 0)
            {
                OnPopulateMesh(vertexHelper);
            }

            foreach (BaseMeshEffect effect in GetComponents<BaseMeshEffect>())
            {
                effect.ModifyMesh(vertexHelper);
            }
        }

        /// <summary>Fills the vertices of the graphic: by default one quad over its rect, in its colour.</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            Rect rect = GetRect();
            Color32 color32 = color;
            var quad = new UIVertex[4];
            quad[0].position = new Vector3(rect.xMin, rect.yMin, 0);
            quad[1].position = new Vector3(rect.xMin, rect.yMax, 0);
            quad[2].position = new Vector3(rect.xMax, rect.yMax, 0);
            quad[3].position = new Vector3(rect.xMax, rect.yMin, 0);
            for (int i = 0; i < 4; i++)
            {
                quad[i].color = color32;
            }

            vh.Clear();
            vh.AddUIVertexQuad(quad);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetVerticesDirty();
        }

        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();
            SetVerticesDirty();
        }
    }
}
