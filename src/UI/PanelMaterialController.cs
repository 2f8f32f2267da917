/*
 * Draws one panel material onto an Image. Refresh looks the material up by name in a
 * PanelMaterialManager taken from Core, picks the image for the definition's selection, insets
 * this rect by that image's padding, applies a sliced sprite and tint, and moves itself behind or
 * in front of its siblings.
 */
using CardCreator.Logic;
using CardCreator.Models;
using UnityEngine;
using UnityEngine.UI;
using Atto;

namespace CardCreator.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class PanelMaterialController : MonoBehaviour
    {
        [SerializeField]
        private Image image;

        private PanelMaterialManager panelMaterialManager;
        private RectTransform rectTransform;

        private bool initializedAsAwake;


        private void Awake()
        {
            InitializeAsAwake();
        }

        private void InitializeAsAwake()
        {
            if (!initializedAsAwake)
            {
                panelMaterialManager = Core.Get<PanelMaterialManager>();
                rectTransform = GetComponent<RectTransform>();

                initializedAsAwake = true;
            }
        }

        #region PUBLIC_METHODS

        public void Refresh(PanelMaterialDefinition definition)
        {
            // Called here too, so Refresh works even when it runs before this object's Awake, for
            // example while the object is still inactive.
            InitializeAsAwake();
            PanelMaterial panelMaterial = panelMaterialManager.Get(definition.MaterialName);
            // An unknown material name changes nothing, so the previous sprite, tint and insets
            // stay.
            if (panelMaterial != null)
            {
                MaterialImage currentImage = panelMaterial.GetImage(definition.Selection);
                if (currentImage != null)
                {
                    rectTransform.offsetMin = new Vector2(currentImage.Padding.Left, currentImage.Padding.Bottom);
                    // Offsets are measured from the anchor corners, so the max side is negated. A
                    // padding of 10 on every side gives offsetMin (10, 10) and offsetMax (-10,
                    // -10), which shrinks the rect 10 units inward on each edge.
                    rectTransform.offsetMax = new Vector2(-currentImage.Padding.Right, -currentImage.Padding.Top);

                    image.sprite = currentImage.Image;
                    image.color = panelMaterial.IsTintEditable ? definition.Tint : panelMaterial.Tint;
                    image.type = Image.Type.Sliced;

                    // Back materials draw behind their siblings; all others draw in front.
                    if (panelMaterial.Order == MaterialOrder.Back)
                    {
                        transform.SetAsFirstSibling();
                    }
                    else
                    {
                        transform.SetAsLastSibling();
                    }
                }
                else
                {
                    image.sprite = null;
                    image.color = Color.clear;
                }
            }
        }

        #endregion
    }
}
