/*
 * Shows a texture, fetched by URL through a texture manager, inside a container RectTransform. It
 * sizes the texture by a fit mode, then applies a zoom factor and a relative offset, and can let
 * the user drag it and scroll-zoom it. RefreshImage chains promises: it fades out or clears the
 * old image when the URL changes, loads the new texture, fits it, then fades it in. Each call is
 * stamped with a counter, so steps from a superseded call do nothing. The last applied URL, fit
 * mode, offset and zoom are kept so the image refits when the component's rect changes. A scroll
 * only reports a new zoom through OnZoomChanged, while a finished drag stores the new relative
 * offset and reports it through OnOffsetChanged.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using RSG;
using DG.Tweening;
using Atto;
using CardCreator.UnityEvents;
using CardCreator.Models;
using CardCreator.Logic;
using UnityEngine.EventSystems;

namespace CardCreator.Helpers
{
    public class ImageController : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        [Header("References")]
        [SerializeField] RectTransform imageContainer = null;
        [SerializeField] RawImage image = null;

        [Header("Settings")]
        [SerializeField] bool freeMove = false;
        /// <summary>
        /// When set, each drag step re-projects the pointer onto whatever RectTransform it is over,
        /// instead of the container.
        /// </summary>
        [SerializeField] bool dragOnSurfaces = false;

        [Space]
        [SerializeField] bool freeZoom = false;
        /// <summary>
        /// Upper bound for scroll zoom; the lower bound is fixed at 1.
        /// </summary>
        [SerializeField] float maxZoom = 0f;
        /// <summary>
        /// Multiplies scrollDelta.y: zoom 1.5, delta 1 and sensitivity 0.1 propose 1.6, which is
        /// then clamped to [1, maxZoom].
        /// </summary>
        [SerializeField] float mouseWheelSensitivity = 0f;

        [Space]
        [SerializeField] bool animateImageChanges = false;

        TextureManager textureManager = null;
        CanvasGroup imageCanvasGroup = null;
        Sequence lastSequence = null;

        /// <summary>
        /// World-space vector from the pointer to the image position, captured at drag start so the
        /// image keeps its grab point instead of jumping to the cursor.
        /// </summary>
        Vector3 dragOffset;
        RectTransform draggingPlane;

        /// <summary>
        /// URL currently shown. It is seeded with a random GUID at initialization, so the first
        /// refresh never matches it and always loads and fades in, even for a null URL.
        /// </summary>
        string imageUrl = null;
        /// <summary>
        /// Incremented by each RefreshImage. Continuations compare their captured value against it
        /// and skip their work when a newer refresh has started.
        /// </summary>
        int refreshRequest = 0;
        /// <summary>
        /// This field and the two below hold the last applied fit state, which
        /// OnRectTransformDimensionsChange reapplies.
        /// </summary>
        ImageFitMode imageFitMode = ImageFitMode.Fit;
        float imageZoom = 1;
        Vector2 imageOffset = Vector2.zero;

        /// <summary>
        /// Raised with the clamped zoom a scroll proposes. The zoom is not applied here, so a
        /// listener has to pass it back through RefreshImage.
        /// </summary>
        [HideInInspector] public FloatEvent OnZoomChanged = new FloatEvent();
        /// <summary>
        /// Raised at drag end with the new offset as a fraction of the parent's size.
        /// </summary>
        [HideInInspector] public Vector2Event OnOffsetChanged = new Vector2Event();
        
        /// <summary>
        /// Guards InitializeAsAwake so Awake, Initialize and RefreshImage can all call it and it
        /// runs once.
        /// </summary>
        bool isInitializedAsAwake = false;

        public Color ImageColor { get => image.color; set => image.color = value; }
        public bool AnimateImageChanges { get => animateImageChanges; set => animateImageChanges = value; }

        /// <summary>
        /// Editor reset defaults: takes the first RawImage among the children, inactive ones
        /// included, and uses that image's parent as the container.
        /// </summary>
        void Reset()
        {
            image = GetComponentInChildren<RawImage>(true);
            if (image != null)
            {
                imageContainer = image.transform.parent.GetComponent<RectTransform>();
            }

            freeMove = false;
            freeZoom = false;
            maxZoom = 100f;
            dragOnSurfaces = false;
            animateImageChanges = true;
        }

        void Awake()
        {
            InitializeAsAwake();
        }

        void Start()
        {
            DOTween.Init();
        }

        /// <summary>
        /// Refits with the stored parameters whenever this rect is resized. Fitting recomputes the
        /// size from the container before zooming, so the zoom does not compound.
        /// </summary>
        void OnRectTransformDimensionsChange()
        {
            FitImage(imageUrl, imageFitMode, imageOffset, imageZoom);
        }

        //Hack to Initialize components before Awake
        public void Initialize()
        {
            InitializeAsAwake();
        }

        /// <summary>
        /// Resolves after the image is fitted and shown. It rejects if loading fails, in which case
        /// the optional missing texture is tiled in, but only for the latest request. It also
        /// resolves, doing nothing visible, when a newer call supersedes it.
        /// </summary>
        public IPromise RefreshImage(string url, ImageFitMode fitMode, Vector2 offset, float zoom, Color color, Texture missing = null)
        {
            Initialize();
            Promise result = new Promise();
            // Captured per call; each later step checks it against refreshRequest.
            int request = ++refreshRequest;

            //Refresh Image
            RemoveCurrentImage(url).Then(() => 
            {
                // Skips loading when another refresh began during the fade-out.
                return request == refreshRequest ? UpdateImage(url) : Promise.Resolved();
            }).Then(() => 
            {
                if (request != refreshRequest) return Promise.Resolved();
                // Fitting happens before the fade-in, so the image appears already at its final
                // size and position.
                FitImage(url, fitMode, offset, zoom);
                return ShowImage(url, color);
            }).Then(() => 
            {
                // Only the latest request records its parameters, so a stale chain cannot
                // overwrite the state a newer one set.
                if (request == refreshRequest)
                {
                    imageUrl = url;
                    imageFitMode = fitMode;
                    imageOffset = offset;
                    imageZoom = zoom;
                }
                result.Resolve();
            }).Catch(e => 
            {
                // Reached by a failure in any earlier step, including the texture download.
                if (request == refreshRequest) SetMissingTexture(missing);
                Debug.Log("Error: " + e.Message + " -> " + url);
                result.Reject(e);
            });

            return result;
        }

        /// <summary>
        /// A matching URL keeps the current image. A different URL fades out a visible image when
        /// animation is on. Otherwise the texture is cleared and the image hidden at once.
        /// </summary>
        IPromise RemoveCurrentImage(string url)
        {
            IPromise result;
            if (url != imageUrl)
            {
                if (image.gameObject.activeInHierarchy && animateImageChanges)
                {
                    result = FadeOutImage();
                }
                else
                {
                    image.texture = null;
                    image.gameObject.SetActive(false);
                    result = Promise.Resolved();
                }
            }
            else
            {
                result = Promise.Resolved();
            }

            return result;
        }

        /// <summary>
        /// A null or empty URL loads nothing, leaving the texture cleared by RemoveCurrentImage, so
        /// FitImage then stretches. A URL equal to the shown one is not reloaded.
        /// </summary>
        IPromise UpdateImage(string url)
        {
            IPromise result;
            if (url != imageUrl && !string.IsNullOrEmpty(url))
            {
                result = new Promise();
                // Re-read so a texture that arrives after a newer refresh began is not assigned
                // over that refresh.
                int request = refreshRequest;
                RetrieveTexture(url).Then(texture => 
                {
                    if (request == refreshRequest)
                    {
                        image.texture = texture;
                        // Resets any tiling that SetMissingTexture left in uvRect, so the whole
                        // texture is shown once.
                        image.uvRect = new Rect(0f, 0f, 1f, 1f);
                    }
                    ((Promise)result).Resolve();
                }).Catch(e => 
                {
                    Debug.Log("Error: " + e.Message + " -> " + url);
                    ((Promise)result).Reject(e);
                });
            }
            else
            {
                result = Promise.Resolved();
            }

            return result;
        }

        /// <summary>
        /// Stores the fit mode even without a texture. With no texture it always stretches to the
        /// container, ignoring offset and zoom.
        /// </summary>
        void FitImage(string url, ImageFitMode fitMode, Vector2 offset, float zoom)
        {
            imageFitMode = fitMode;
            if (image.texture != null)
            {
                switch (fitMode)
                {
                    case ImageFitMode.Fit: ApplyFit(offset, zoom); break;
                    case ImageFitMode.FitWidth: ApplyFitWidth(offset, zoom); break;
                    case ImageFitMode.FitHeight: ApplyFitHeight(offset, zoom); break;
                    case ImageFitMode.Stretch: ApplyStretch(); break;
                }
            }
            else
            {
                ApplyStretch();
            }
        }

        /// <summary>
        /// imageUrl still holds the previous URL here because RefreshImage updates it afterwards,
        /// so a changed URL or an inactive image triggers a fade-in. The color is applied
        /// immediately in both cases.
        /// </summary>
        IPromise ShowImage(string url, Color color)
        {
            IPromise result;

            if (imageUrl != url || !image.gameObject.activeSelf)
            {
                result = FadeInImage();
            }
            else
            {
                result = Promise.Resolved();
            }
            image.color = color;

            return result;
        }

        /// <summary>
        /// Fills the container and repeats the texture in squares of pixelSize by giving uvRect a
        /// width and height above 1. A 300x200 container with 32-pixel squares gives 9.375 and
        /// 6.25, truncated to 9 by 6 repeats.
        /// </summary>
        void SetMissingTexture(Texture texture, float pixelSize = 32f)
        {
            image.rectTransform.sizeDelta = GetContainerSize();

            Vector2 desiredQuadSize = new Vector2(pixelSize, pixelSize);
            Vector2 numTilesRequiredPerEachAxis = image.rectTransform.sizeDelta / desiredQuadSize;

            Rect uvRect = image.uvRect;
            uvRect.Set(0f, 0f, (int)numTilesRequiredPerEachAxis.x, (int)numTilesRequiredPerEachAxis.y);

            image.texture = texture;
            image.gameObject.SetActive(true);
            image.uvRect = uvRect;
            // Set directly because a fade-out may have left the canvas group at 0.
            imageCanvasGroup.alpha = 1f;
        }

        /// <summary>
        /// The size must be recomputed before SetZoom, because SetZoom multiplies the current
        /// sizeDelta and would otherwise compound with the previous zoom.
        /// </summary>
        void ApplyFit(Vector2 offset, float zoom)
        {
            image.rectTransform.anchoredPosition = Vector2.zero;
            AdjustSizeToFitParent();
            SetZoom(zoom);
            SetImageOffset(offset);
        }

        /// <summary>
        /// The height always equals the container's and the width follows the texture ratio, so a
        /// wide texture overflows sideways.
        /// </summary>
        void ApplyFitHeight(Vector2 offset, float zoom)
        {
            Vector2 containerSize = GetContainerSize();
            float textureRatio = GetTextureRatio();
            Vector2 imageSize = GetFitHeightImageSize(containerSize, textureRatio);
            image.rectTransform.anchoredPosition = Vector2.zero;
            image.rectTransform.sizeDelta = imageSize;
            SetZoom(zoom);
            SetImageOffset(offset);
        }

        void ApplyFitWidth(Vector2 offset, float zoom)
        {
            Vector2 containerSize = GetContainerSize();
            float textureRatio = GetTextureRatio();
            Vector2 imageSize = GetFitWidthImageSize(containerSize, textureRatio);
            image.rectTransform.anchoredPosition = Vector2.zero;
            image.rectTransform.sizeDelta = imageSize;
            SetZoom(zoom);
            SetImageOffset(offset);
        }

        /// <summary>
        /// Ignores the aspect ratio, zoom and offset, and centres the image at the container's
        /// exact size.
        /// </summary>
        void ApplyStretch()
        {
            Rect containerRect = imageContainer.rect;
            Vector2 imageSize = new Vector2(containerRect.width, containerRect.height);
            image.rectTransform.anchoredPosition = Vector2.zero;
            image.rectTransform.sizeDelta = imageSize;
        }

        /// <summary>
        /// Always covers the container and lets the longer axis overflow. A 400x300 container
        /// (ratio 1.33) with an 800x400 texture (ratio 2) takes the height branch and gives
        /// 600x300. A 200x400 texture (ratio 0.5) takes the width branch and gives 400x800.
        /// </summary>
        void AdjustSizeToFitParent()
        {
            if (image.texture != null)
            {
                Vector2 containerSize = GetContainerSize();
                Vector2 textureSize = new Vector2(image.texture.width, image.texture.height);
                float containerRatio = containerSize.x/containerSize.y;
                float textureRatio = textureSize.x/textureSize.y;

                Vector2 imageSize;
                if (textureRatio > containerRatio)
                {
                    imageSize = GetFitHeightImageSize(containerSize, textureRatio);
                }
                else
                {
                    imageSize = GetFitWidthImageSize(containerSize, textureRatio);
                }
                image.rectTransform.sizeDelta = imageSize;
            }
        }

        Vector2 GetContainerSize()
        {
            Rect containerRect = imageContainer.rect;
            return new Vector2(containerRect.width, containerRect.height);
        }

        /// <summary>
        /// Called only after FitImage has confirmed a texture is set.
        /// </summary>
        float GetTextureRatio()
        {
            Vector2 textureSize = new Vector2(image.texture.width, image.texture.height);
            return textureSize.x/textureSize.y;
        }

        /// <summary>
        /// A 400-wide container and ratio 2 give 400x200.
        /// </summary>
        static Vector2 GetFitWidthImageSize(Vector2 containerSize, float textureRatio)
        {
            return new Vector2
            {
                x = containerSize.x,
                y = containerSize.x / textureRatio,
            };
        }

        /// <summary>
        /// A 300-high container and ratio 2 give 600x300.
        /// </summary>
        static Vector2 GetFitHeightImageSize(Vector2 containerSize, float textureRatio)
        {
            return new Vector2
            {
                x = containerSize.y * textureRatio,
                y = containerSize.y,
            };
        }

        /// <summary>
        /// Fades only when this object is active in the hierarchy and animation is enabled.
        /// Otherwise it sets alpha to 1 and resolves immediately.
        /// </summary>
        IPromise FadeInImage()
        {
            Promise result = new Promise();
            if (gameObject.activeInHierarchy && animateImageChanges)
            {
                imageCanvasGroup.alpha = 0f;
                image.gameObject.SetActive(true);
                imageCanvasGroup.DOFade(1f, 0.3f).OnComplete(() => result.Resolve());
            }
            else
            {
                imageCanvasGroup.alpha = 1f;
                image.gameObject.SetActive(true);
                result.Resolve();
            }
            return result;
        }

        /// <summary>
        /// Does not check animateImageChanges itself; RemoveCurrentImage does. The texture is
        /// cleared and the image deactivated only once the fade completes.
        /// </summary>
        IPromise FadeOutImage()
        {
            Promise result = new Promise();
            if (gameObject.activeInHierarchy)
            {
                imageCanvasGroup.alpha = 1f;
                imageCanvasGroup.DOFade(0f, 0.3f).OnComplete(() =>
                {
                    image.texture = null;
                    image.gameObject.SetActive(false);
                    result.Resolve();
                });
            }
            else
            {
                imageCanvasGroup.alpha = 0f;
                image.texture = null;
                image.gameObject.SetActive(false);
                result.Resolve();
            }
            return result;
        }

        /// <summary>
        /// Starts each drag on the container plane and captures the grab offset before the first
        /// move.
        /// </summary>
        public void OnBeginDrag (PointerEventData eventData)
        {
            if (freeMove && image.gameObject.activeInHierarchy && imageFitMode != ImageFitMode.Stretch)
            {
                draggingPlane = imageContainer;
                SetDragOffset(eventData);
                SetDraggedPosition(eventData);
            }
        }

        public void OnDrag (PointerEventData eventData)
        {
            if (freeMove && image.gameObject.activeInHierarchy && imageFitMode != ImageFitMode.Stretch)
            {
                SetDraggedPosition(eventData);
            }
        }

        public void OnEndDrag (PointerEventData eventData)
        {
            if (freeMove && image.gameObject.activeInHierarchy && imageFitMode != ImageFitMode.Stretch)
            {
                // Converts the dragged position into a fraction of the parent's size. A parent of
                // 800x600 and anchoredPosition (200,-150) give (0.25,-0.25).
                Vector2 relativePosition = GetRelativeOffset(image.rectTransform.anchoredPosition);
                if (relativePosition != imageOffset)
                {
                    imageOffset = relativePosition;
                    OnOffsetChanged?.Invoke(imageOffset);
                }
            }
        }

        /// <summary>
        /// The inverse of OnEndDrag: a stored fraction becomes an anchored position relative to the
        /// parent's current size, so offsets survive resizing.
        /// </summary>
        void SetImageOffset(Vector2 offset)
        {
            imageOffset = offset;
            image.rectTransform.anchoredPosition = GetAbsoluteOffset(offset);
        }

        /// <summary>
        /// If the pointer cannot be projected onto the plane, dragOffset keeps its previous value.
        /// </summary>
        void SetDragOffset(PointerEventData data)
        {
            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(draggingPlane, data.position, data.pressEventCamera, out Vector3 globalMousePos))
            {
                dragOffset = image.rectTransform.position - globalMousePos;
            }
        }

        /// <summary>
        /// Also copies the plane's rotation, so the image lies flat on whatever surface it is
        /// dragged over.
        /// </summary>
        void SetDraggedPosition(PointerEventData data)
        {
            if (dragOnSurfaces && data.pointerEnter != null && data.pointerEnter.transform as RectTransform != null)
            {
                draggingPlane = data.pointerEnter.transform as RectTransform;
            }

            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(draggingPlane, data.position, data.pressEventCamera, out Vector3 globalMousePos))
            {
                image.rectTransform.position = globalMousePos + dragOffset;
                image.rectTransform.rotation = draggingPlane.rotation;
            }
        }

        /// <summary>
        /// Nudges the image so it leaves no gap inside the container on either axis. If the image's
        /// left edge sits inside the container, the image shifts left by the gap; otherwise, if its
        /// right edge falls short, it shifts right. The vertical axis is handled the same way.
        /// </summary>
        void KeepImageInsideContainerBounds()
        {
            Rect containerRect = imageContainer.GetWorldRect();
            Rect imageRect = image.rectTransform.GetWorldRect();

            //Clamp value to image size inside container
            Vector3 dragOffset = Vector3.zero;
            if (imageRect.x > containerRect.x)
            {
                dragOffset.x -= (imageRect.x - containerRect.x);
            }
            else if (imageRect.xMax < containerRect.xMax)
            {
                dragOffset.x += (containerRect.xMax - imageRect.xMax);
            }

            if (imageRect.y > containerRect.y)
            {
                dragOffset.y -= (imageRect.y - containerRect.y);
            }
            else if (imageRect.yMax < containerRect.yMax)
            {
                dragOffset.y += (containerRect.yMax - imageRect.yMax);
            }

            //Apply offset
            if (dragOffset != Vector3.zero)
            {
                image.rectTransform.position += dragOffset;
            }
        }

        /// <summary>
        /// Uses activeSelf, not activeInHierarchy, unlike the drag handlers. The event fires only
        /// when clamping yields a different zoom, so scrolling at a bound is silent.
        /// </summary>
        public void OnScroll(PointerEventData eventData)
        {
            if (image.gameObject.activeSelf && freeZoom && imageFitMode != ImageFitMode.Stretch)
            {
                float value = Mathf.Clamp(imageZoom + eventData.scrollDelta.y * mouseWheelSensitivity, 1, maxZoom);
                if (value != imageZoom)
                {
                    // Makes this object the selected one in the event system whenever a zoom
                    // change is reported.
                    EventSystem.current.SetSelectedGameObject(this.gameObject);
                    OnZoomChanged?.Invoke(value);
                }
            }
        }

        /// <summary>
        /// Must follow a size reset from a fit method, since it scales whatever sizeDelta is
        /// current.
        /// </summary>
        void SetZoom(float value)
        {
            image.rectTransform.sizeDelta *= value;
            imageZoom = value;
        }

        /// <summary>
        /// Unwraps the texture from the manager's entry and forwards failures after logging them.
        /// </summary>
        IPromise<Texture2D> RetrieveTexture(string url)
        {
            Promise<Texture2D> result = new Promise<Texture2D>();
            textureManager.GetTexture(url).Then(textureEntry => 
            {
                Texture2D newTexture = textureEntry.Texture;
                result.Resolve(newTexture);
            }).Catch(e => 
            {
                Debug.Log("Error: " + e.Message + " -> " + url);
                result.Reject(e);
            });
            return result;
        }

        /// <summary>
        /// Returns zero when this object's parent is not a RectTransform. Offset (0.25,-0.25) with
        /// an 800x600 parent gives (200,-150).
        /// </summary>
        Vector2 GetAbsoluteOffset(Vector2 relativeOffset)
        {
            Vector2 offset = Vector2.zero;
            if (transform.parent != null && transform.parent as RectTransform != null)
            {
                Rect parentRect = (transform.parent as RectTransform).rect;
                offset = new Vector2
                {
                    x = parentRect.width * relativeOffset.x,
                    y = parentRect.height * relativeOffset.y,
                };
            }
            return offset;
        }

        Vector2 GetRelativeOffset(Vector2 absoluteOffset)
        {
            Vector2 offset = Vector2.zero;
            if (transform.parent != null && transform.parent as RectTransform != null)
            {
                Rect parentRect = (transform.parent as RectTransform).rect;
                offset = new Vector2
                {
                    x = absoluteOffset.x / parentRect.width,
                    y = absoluteOffset.y / parentRect.height,
                };
            }
            return offset;
        }

        /// <summary>
        /// Starts the image hidden at alpha 0 and inactive, so the first refresh fades it in. The
        /// canvas group is added when missing because both fades drive its alpha.
        /// </summary>
        void InitializeAsAwake()
        {
            if (!isInitializedAsAwake)
            {
                imageCanvasGroup = image.GetOrAddComponent<CanvasGroup>();
                imageCanvasGroup.alpha = 0f;
                image.gameObject.SetActive(false);
                textureManager = Core.Get<TextureManager>();

                isInitializedAsAwake = true;

                //Initial not existing url
                imageUrl = Guid.NewGuid().ToString();
            }
        }
    }
}
