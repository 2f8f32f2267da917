/*
 * Draws a card panel's colored shape with an optional tiled background texture inside it.
 * Backgrounds are loaded by URL through TextureManager. A new URL fades the old texture out and
 * removes its Mask, then fetches the new texture, adds a Mask and fades it in. A request counter
 * discards results from URL changes that have since been replaced. A dirty flag delays tiling
 * until a texture is present. Color changes tween the mask image and the panel background
 * together.
 */
using Atto;
using CardCreator.Logic;
using CardCreator.Models;
using DG.Tweening;
using RSG;
using UnityEngine;
using UnityEngine.UI;

namespace CardCreator.UI
{
    [RequireComponent(typeof(Image), typeof(RectTransform))]
    public class CardPanelImageController : MonoBehaviour
    {
        /// <summary>
        /// Image on this object that takes the panel color. A Mask added at runtime clips the
        /// background to this image.
        /// </summary>
        [SerializeField] private Image maskImage;
        [SerializeField] private RawImage backgroundImage;
        [SerializeField] private Image panelBackground;

        private TextureManager textureManager;
        private RectTransform rectTransform;
        private Mask mask;
        /// <summary>
        /// Current background URL, where empty means no background. It is set as soon as
        /// SetBackgroundUrl runs, before the asynchronous fade and load finish.
        /// </summary>
        private string imageUrl;
        /// <summary>
        /// Color that the last SetColor settled on. The next fade starts from this value.
        /// </summary>
        private Color panelColor;
        private Tweener backgroundTweener;
        private Tweener colorTweener;
        /// <summary>
        /// Panel size when tiling was last computed. A different size triggers a recomputation.
        /// </summary>
        private Vector2 lastPanelSizeDelta;
        /// <summary>
        /// Set when the URL changes, or when tiling was asked for before a texture existed. It
        /// forces a recomputation even if the size has not changed.
        /// </summary>
        private bool textureWrapDirty;
        /// <summary>
        /// Incremented on every URL change. A finished texture load is applied only if the counter
        /// still equals the value captured when that load started.
        /// </summary>
        private int backgroundRequestId;

        /// <summary>
        /// Editor Reset fills the serialized fields from the hierarchy and hides both background
        /// objects at the start.
        /// </summary>
        private void Reset()
        {
            maskImage = GetComponent<Image>();
            backgroundImage = GetComponentInChildren<RawImage>();
            panelBackground = FindPanelBackgroundImage(transform);

            backgroundImage.gameObject.SetActive(false);
            panelBackground.gameObject.SetActive(false);
        }

        private void Awake()
        {
            textureManager = Core.Get<TextureManager>();
            rectTransform = GetComponent<RectTransform>();
            imageUrl = string.Empty;
        }

        /// <summary>
        /// Tiles the texture one texel per panel unit by setting the uvRect size to panel size
        /// divided by texture size. For example, a 512x256 panel with a 128x128 texture gives 4x2
        /// repeats. This relies on the Repeat wrap mode set when the texture is applied.
        /// </summary>
        public void RefreshTextureWrap()
        {
            if (!string.IsNullOrEmpty(imageUrl))
            {
                if (rectTransform.sizeDelta != lastPanelSizeDelta || textureWrapDirty)
                {
                    // While no texture has arrived yet, the flag is marked dirty so
                    // ApplyBackgroundTexture recomputes the tiling when the texture comes in.
                    if (backgroundImage.texture != null)
                    {
                        float scaleMultiplierX = rectTransform.sizeDelta.x / backgroundImage.texture.width;
                        float scaleMultiplierY = rectTransform.sizeDelta.y / backgroundImage.texture.height;

                        Rect uvRect = new Rect(backgroundImage.uvRect);
                        uvRect.width = scaleMultiplierX;
                        uvRect.height = scaleMultiplierY;
                        backgroundImage.uvRect = uvRect;
                        lastPanelSizeDelta = rectTransform.sizeDelta;
                        textureWrapDirty = false;
                    }
                    else
                    {
                        textureWrapDirty = true;
                    }
                }
            }
        }

        public void SetBackgroundUrl(string url)
        {
            // Passing the same URL again does nothing, so repeated calls do not restart the fades
            // or the loads.
            if (url != imageUrl)
            {
                // The counter is bumped first, so a load still in progress for the old URL will
                // discard its result.
                backgroundRequestId++;

                if (string.IsNullOrEmpty(url))
                {
                    RemoveCurrentBackground();
                }
                else
                {
                    SetBackground(url);
                }

                // imageUrl is assigned after the calls because RemoveCurrentBackground reads the
                // old value to decide whether there is anything to fade out.
                imageUrl = url;
                textureWrapDirty = true;
            }
        }

        public void SetColor(Color color, bool fadeColors = true)
        {
            KillTweenerIfNotNull(colorTweener);

            // A local copy is tweened, so panelColor keeps its settled value until the tween
            // completes or is killed. Either way it then becomes the target, so the next fade
            // starts from the color that was requested.
            Color tweenColor = panelColor;

            if (fadeColors)
            {
                colorTweener = DOTween.To(() => tweenColor, x =>
                {
                    maskImage.color = x;
                    panelBackground.color = x;
                    tweenColor = x;
                }, color, 0.5f).OnComplete(() =>
                {
                    colorTweener = null;
                    panelColor = color;
                }).OnKill(() => panelColor = color);
            }
            else
            {
                maskImage.color = color;
                panelBackground.color = color;
                panelColor = color;
            }
        } 

        private void SetBackground(string url)
        {
            // Captures the counter so a later URL change can cancel this load.
            int requestId = backgroundRequestId;

            // The old background fades out before the new texture is requested. If a newer request
            // arrived in the meantime, the loaded texture is ignored. Failures are only logged.
            RemoveCurrentBackground()
            .Then(() => textureManager.GetTexture(url))
            .Done((entry) =>
            {
                if (requestId == backgroundRequestId)
                {
                    ApplyBackgroundTexture(entry.Texture);
                }
            },
            (exception) =>
            {
                Debug.LogException(exception);
            });
        }

        /// <summary>
        /// Resolves at once when there is no current URL. Otherwise it resolves after a 0.5-second
        /// fade-out that destroys the Mask, clears the texture and hides the RawImage.
        /// </summary>
        private IPromise RemoveCurrentBackground()
        {
            Promise promise = new Promise();

            if (string.IsNullOrEmpty(imageUrl))
            {
                promise.Resolve();
            }
            else
            {
                KillTweenerIfNotNull(backgroundTweener);

                backgroundTweener = backgroundImage.DOFade(0.0f, 0.5f).OnComplete(() =>
                {
                    backgroundTweener = null;

                    Destroy(mask);
                    mask = null;
                    backgroundImage.texture = null;
                    backgroundImage.gameObject.SetActive(false);

                    promise.Resolve();
                });
            }

            return promise;
        }

        /// <summary>
        /// Adds a Mask so the RawImage is clipped to the panel shape. It shows the texture fully
        /// transparent, applies any pending tiling, then fades it to opaque over 0.5 seconds. A
        /// null texture simply resolves.
        /// </summary>
        private IPromise ApplyBackgroundTexture(Texture2D background)
        {
            Promise promise = new Promise();

            if (background != null)
            {
                KillTweenerIfNotNull(backgroundTweener);

                mask = gameObject.AddComponent<Mask>();
                backgroundImage.gameObject.SetActive(true);
                backgroundImage.texture = background;
                // Repeat wrapping lets uvRect sizes above 1 tile the texture instead of stretching
                // its edge.
                backgroundImage.texture.wrapMode = TextureWrapMode.Repeat;

                Color bgColor = backgroundImage.color;
                bgColor.a = 0.0f;
                backgroundImage.color = bgColor;

                if (textureWrapDirty)
                {
                    RefreshTextureWrap();
                }

                backgroundTweener = backgroundImage.DOFade(1.0f, 0.5f).OnComplete(() =>
                {
                    backgroundTweener = null;
                    promise.Resolve();
                });
            }
            else
            {
                promise.Resolve();
            }

            return promise;
        }

        private void KillTweenerIfNotNull(Tweener tweener)
        {
            if (tweener != null)
            {
                tweener.Kill();
            }
        }

        /// <summary>
        /// Searches each child's subtree in order and returns the first Image found, or null if no
        /// child has one.
        /// </summary>
        private Image FindPanelBackgroundImage(Transform parent)
        {
            Image image = null;

            for (int i = 0; image == null && i < parent.childCount; i++)
            {
                image = parent.GetChild(i).GetComponentInChildren<Image>();
            }

            return image;
        }
    }
}
