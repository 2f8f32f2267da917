// Stand-in for the Unity engine (UnityEngine.UI): BaseMeshEffect, the base of components that
// modify a Graphic's vertices, and the Shadow effect.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class BaseMeshEffect : UIBehaviour
    {
        /// <summary>The Graphic on the same object, whose mesh this effect modifies.</summary>
        protected Graphic graphic
        {
            get { return GetComponent<Graphic>(); }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            MarkGraphicDirty();
        }

        protected override void OnDisable()
        {
            MarkGraphicDirty();
            base.OnDisable();
        }

        private void MarkGraphicDirty()
        {
            Graphic target = graphic;
            if (target != null)
            {
                target.SetVerticesDirty();
            }
        }

        /// <summary>
        /// Only the VertexHelper form is declared here. Unity's BaseMeshEffect also implements
        /// IMeshModifier, with a virtual ModifyMesh(Mesh) that fills a VertexHelper from the mesh,
        /// calls this method and writes the result back.
        /// </summary>
        public abstract void ModifyMesh(VertexHelper vh);
    }

    /// <summary>Draws a copy of the graphic's vertices, offset and tinted, under the graphic.</summary>
    public class Shadow : BaseMeshEffect
    {
        private const float MaxEffectDistance = 600f;

        [SerializeField]
        private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);

        [SerializeField]
        private Vector2 m_EffectDistance = new Vector2(1f, -1f);

        [SerializeField]
        private bool m_UseGraphicAlpha = true;

        /// <summary>The offset of the shadow, each axis kept within ±600.</summary>
        public Vector2 effectDistance
        {
            get { return m_EffectDistance; }
            set
            {
                var clamped = new Vector2(Mathf.Clamp(value.x, -MaxEffectDistance, MaxEffectDistance),
                    Mathf.Clamp(value.y, -MaxEffectDistance, MaxEffectDistance));
                if (m_EffectDistance == clamped)
                {
                    return;
                }

                m_EffectDistance = clamped;
                MarkDirty();
            }
        }

        private void MarkDirty()
        {
            if (graphic != null)
            {
                graphic.SetVerticesDirty();
            }
        }

        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive())
            {
                return;
            }

            var original = new List<UIVertex>();
            vh.GetUIVertexStream(original);

            var result = new List<UIVertex>(original.Count * 2);
            Color32 shadowColor = m_EffectColor;
            foreach (UIVertex vertex in original)
            {
                UIVertex shadowVertex = vertex;
                shadowVertex.position = new Vector3(vertex.position.x + m_EffectDistance.x,
                    vertex.position.y + m_EffectDistance.y, vertex.position.z);
                Color32 tint = shadowColor;
                if (m_UseGraphicAlpha)
                {
                    tint.a = (byte)(tint.a * vertex.color.a / 255);
                }

                shadowVertex.color = tint;
                result.Add(shadowVertex);
            }

            result.AddRange(original);
            vh.Clear();
            vh.AddUIVertexTriangleStream(result);
        }
    }
}
