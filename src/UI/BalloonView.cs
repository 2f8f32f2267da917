/*
 * Tints a set of background images to a requested color over half a second and switches chosen
 * texts and input fields between a near-white and a near-black color so they stay readable on it.
 * SetBackgroundColor is the only entry: it kills any running tween before starting a new one,
 * updates the color input fields at once, and starts a contrast tween only when the brightness
 * side changes. backgroundColor and contrastColor hold the last targets, not the colors on screen
 * mid-tween, and Awake starts them at a white background with dark text.
 */
using DG.Tweening;
using MaterialUI;
using UnityEngine;
using UnityEngine.UI;

namespace CardCreator.UI
{
    public class BalloonView: MonoBehaviour
    {                                                
        /// <summary>
        /// Both colors use alpha 222 of 255.
        /// </summary>
        protected static readonly Color32 highValueColor = new Color32(255, 255, 255, 222);
        protected static readonly Color32 lowValueColor = new Color32(0, 0, 0, 222);

        [Header("References")]
        [SerializeField] protected Image[] backgroundImages;
        [SerializeField] protected ColorInputField[] colorInputFields;

        [Header("Elements To Contrast")]
        [SerializeField] protected Text[] contrastTexts;
        [SerializeField] protected MaterialInputField[] contrastInputFields;

        private Tweener colorTweener;
        private Tweener contrastTweener;

        private Color backgroundColor;
        private Color contrastColor;

        private void Awake()
        {    
            // These starting values must match the colors the scene really begins with, or the
            // first tween jumps from them.
            backgroundColor = highValueColor;
            contrastColor = lowValueColor;
        }

        public void SetBackgroundColor(Color color)
        {            
            // Repeating the current target does nothing, including no refresh of the color input
            // fields.
            if (color != backgroundColor)
            {

                if (colorTweener != null)
                {
                    colorTweener.Kill();
                }

                // The tween starts from the previous target, so if an earlier tween was killed
                // mid-way the images snap to its target before animating.
                var tweenColor = backgroundColor;
                colorTweener = DOTween.To(() => tweenColor, (x) =>
                {                    
                    for (var i = 0; i < backgroundImages.Length; i++)
                    {
                        backgroundImages[i].color = x;
                    }

                    tweenColor = x;
                }, color, 0.5f)
                .OnComplete(() =>
                {                    
                    // On completion the exact target is written and the field is cleared, so the
                    // next call does not Kill a finished tweener.
                    for (var i = 0; i < backgroundImages.Length; i++)
                    {
                        backgroundImages[i].color = color;
                    }

                    colorTweener = null;
                });

                RefreshColorInputFields(color);

                float H, S, V;                
                Color.RGBToHSV(color, out H, out S, out V);
                // Brightness picks the text color: (0.2, 0.2, 0.8) has V 0.8 and gets dark text,
                // while (0.1, 0.1, 0.4) has V 0.4 and gets white text.
                var newContrastColor = V > 0.5f ? (Color)lowValueColor : (Color)highValueColor;


                // Text colors are tweened only when the light/dark side flips, not on every
                // background change.
                if (newContrastColor != contrastColor)
                {                    

                    if (contrastTweener != null)
                    {
                        contrastTweener.Kill();
                    }

                    var contrastTweenColor = contrastColor;
                    contrastTweener = DOTween.To(() => contrastTweenColor, (x) =>
                    {
                        RefreshContrastText(x);
                        RefreshContrastInputFields(x);

                        contrastTweenColor = x;
                    }, newContrastColor, 0.5f)
                    .OnComplete(() =>
                    {
                        RefreshContrastText(newContrastColor);
                        RefreshContrastInputFields(newContrastColor);

                        contrastTweener = null;
                    });

                    // Recorded at once, so a call during the tween compares against the new
                    // target.
                    contrastColor = newContrastColor;
                }

                // Also recorded before the tween ends, so asking again for the same color while it
                // animates is ignored.
                backgroundColor = color;
            }
        }

        private void RefreshContrastText(Color color)
        {
            for (var i = 0; i < contrastTexts.Length; i++)
            {
                contrastTexts[i].color = color;
            }
        }

        /// <summary>
        /// Sets both the stored inactive colors and the hint text and line graphics currently
        /// drawn, so the change shows now and remains when the field changes state.
        /// </summary>
        private void RefreshContrastInputFields(Color color)
        {
            for (var i = 0; i < contrastInputFields.Length; i++)
            {
                contrastInputFields[i].hintTextInactiveColor = color;
                contrastInputFields[i].lineInactiveColor = color;

                contrastInputFields[i].hintTextObject.color = color;
                contrastInputFields[i].lineTransform.GetComponent<Graphic>().color = color;
            }
        }

        private void RefreshColorInputFields(Color color)
        {
            for (var i = 0; i < colorInputFields.Length; i++)
            {
                colorInputFields[i].UpdateColor(color, true);
            }
        }
    }
}
