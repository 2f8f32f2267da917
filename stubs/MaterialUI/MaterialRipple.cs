// Stand-in for the MaterialUI asset: MaterialRipple, the press highlight of a control. It keeps
// its highlight colour and colours the Graphic of its object.
using UnityEngine;
using UnityEngine.UI;

namespace MaterialUI
{
    public class MaterialRipple : MonoBehaviour
    {
        [SerializeField]
        private Color m_HighlightColor = Color.white;

        public Color highlightColor
        {
            get { return m_HighlightColor; }
            set { m_HighlightColor = value; }
        }

        /// <summary>Sets the colour of the object's Graphic; the animation has nothing to draw here.</summary>
        public void SetGraphicColor(Color color, bool animate)
        {
            Graphic graphic = GetComponent<Graphic>();
            if (graphic != null)
            {
                graphic.color = color;
            }
        }
    }
}
