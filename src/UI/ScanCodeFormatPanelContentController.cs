/*
 * Renders a panel's scan-code data as a texture in a RawImage and sizes it to fit inside its
 * parent while keeping the texture's aspect ratio. A refresh encodes the data through
 * ScanCodeUtils, or hides the image when the data is empty, then marks the content loaded and
 * raises the event. Whenever this object's rect changes, the fit is recomputed against the
 * parent's current size.
 */
using CardCreator.Models;
using CardCreator.Utils;
using MaterialUI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CardCreator.UI
{
    public class ScanCodeFormatPanelContentController : FormatPanelContentController
    {
        private UnityEvent onContentLoaded = new UnityEvent();

        [SerializeField]
        private RawImage qrCode;

        public override PanelType PanelType
        {
            get
            {
                return PanelType.ScanCode;
            }
        }

        public override bool ContentIsLoaded { get; protected set; }

        protected override UnityEvent OnSpecificContentLoaded
        {
            get
            {
                return this.onContentLoaded;
            }

            set
            {
                this.onContentLoaded = value;
            }
        }

        /// <summary>
        /// Unity calls this when the RectTransform dimensions change, so the code keeps its fit as
        /// the panel is resized.
        /// </summary>
        private void OnRectTransformDimensionsChange()
        {
            FitImage();
        }

        protected override void InitializeSpecificContent(IPanel panel, IPanelContentFormat contentFormat)
        {
            ContentIsLoaded = false;
        }

        protected override void RefreshSpecificContent(IPanelContentFormat content)
        {
            var scanContent = content as ScanCodePanelContentFormat;

            if (string.IsNullOrEmpty(scanContent.Data))
            {
                // Empty data hides the image and drops its texture, which also makes FitImage skip
                // resizing.
                qrCode.gameObject.SetActive(false);
                qrCode.texture = null;
            }
            else
            {
                qrCode.gameObject.SetActive(true);

                qrCode.texture = ScanCodeUtils.Encode(scanContent.Data, scanContent.Format, scanContent.Color, 0);
                FitImage();
            }

            ContentIsLoaded = true;
            this.OnSpecificContentLoaded.InvokeIfNotNull();
        }

        private void FitImage()
        {
            // The image is recentred on every call, even when there is no texture to size.
            qrCode.rectTransform.anchoredPosition = Vector2.zero;

            if (qrCode.texture != null)
            {
                var parent = this.qrCode.transform.parent.transform as RectTransform;

                Vector2 containerSize = new Vector2(parent.rect.width, parent.rect.height);

                Vector2 textureSize = new Vector2(this.qrCode.texture.width, this.qrCode.texture.height);

                float containerRatio = containerSize.x / containerSize.y;
                float textureRatio = textureSize.x / textureSize.y;

                Vector2 newSize;

                // A texture wider in ratio than the container fills the width, otherwise it fills
                // the height. Example: a 200x100 container (ratio 2) with a 64x64 code (ratio 1)
                // takes the height branch and gets 100x100. A 100x200 container (ratio 0.5) takes
                // the width branch and also gets 100x100.
                if (textureRatio > containerRatio)
                {
                    //fit width
                    newSize = GetFitWidthImageSize(containerSize, textureRatio);
                }
                else
                {
                    //fit height
                    newSize = GetFitHeightImageSize(containerSize, textureRatio);
                }

                qrCode.rectTransform.sizeDelta = newSize;
            }
        }

        /// <summary>
        /// Width equals the container's and height follows from the ratio; for example, width 300
        /// and ratio 1.5 give height 200.
        /// </summary>
        private static Vector2 GetFitWidthImageSize(Vector2 containerSize, float textureRatio)
        {
            Vector2 newSize = new Vector2();

            newSize.x = containerSize.x;
            newSize.y = newSize.x / textureRatio;

            return newSize;
        }

        private static Vector2 GetFitHeightImageSize(Vector2 containerSize, float textureRatio)
        {
            Vector2 newSize = new Vector2();

            newSize.y = containerSize.y;
            newSize.x = newSize.y * textureRatio;

            return newSize;
        }
    }
}
