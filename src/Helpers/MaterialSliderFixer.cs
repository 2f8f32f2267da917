/*
 * Keeps a MaterialSlider's fill width matched to the slider's normalized value and re-anchors its
 * handle to the horizontal centre, stretched to full height. Each LateUpdate compares the fill
 * width, as a fraction of the fill area, with the normalized value. On a mismatch it resizes the
 * fill and re-runs the slider's value-changed handler. A 200-wide area at value 0.25 gets a
 * 50-wide fill.
 */
using UnityEngine;
using MaterialUI;

namespace CardCreator.Helpers
{
    [RequireComponent( typeof(MaterialSlider) )]
    public class MaterialSliderFixer : MonoBehaviour
    {
        protected MaterialSlider materialSlider;
        Rect currentSize { get => materialSlider.fillAreaTransform.rect; }
        Rect lastCheckSize = new Rect();

        protected void Awake()
        {
            materialSlider = GetComponent<MaterialSlider>();

            //Fix handle position
            RectTransform handleRectTransform = materialSlider.handleGraphicTransform;
            if (handleRectTransform != null)
            {
                handleRectTransform.anchoredPosition = new Vector2(0, 0);
                handleRectTransform.anchorMin = new Vector2(0.5f, 0);
                handleRectTransform.anchorMax = new Vector2(0.5f, 1);
            }
        }

        void LateUpdate()
        {
            float fillWidthDiff = materialSlider.fillTransform.sizeDelta.x/currentSize.width;
            // Approximately avoids rewriting the fill every frame over float rounding.
            if (!Mathf.Approximately(fillWidthDiff, materialSlider.slider.normalizedValue))
            {
                materialSlider.fillTransform.sizeDelta = new Vector2(materialSlider.slider.normalizedValue*currentSize.width, materialSlider.fillTransform.sizeDelta.y);
                materialSlider.OnSliderValueChanged(materialSlider.slider.value);
            }
        }
    }
}
