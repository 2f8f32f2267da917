/*
 * Displays an image panel. A refresh loads the format's image into the ImageController and its
 * mask texture in parallel, and once both promises settle it marks the content loaded and raises
 * the loaded event. InitializeAsAwake must run before any refresh, because it fetches the history
 * and texture managers and sets up the Mask component that LoadMask toggles. User zoom and offset
 * edits on the ImageController flow back as history actions that update the panel's stored format.
 */
using UnityEngine;
using CardCreator.Models;
using UnityEngine.UI;
using UnityEngine.Events;
using CardCreator.Helpers;
using RSG;
using System.Linq;
using CardCreator.Logic;
using MaterialUI;

namespace CardCreator.UI
{
    public class ImageFormatPanelContentController : FormatPanelContentController
    {
        [SerializeField]
        private ImageController imageController;

        [SerializeField]
        private RawImage maskImage;

        [SerializeField]
        private Texture missingTexture;

        private UnityEvent onContentLoaded = new UnityEvent();
        private HistoryManager historyManager;
        private TextureManager textureManager;

        /// <summary>
        /// The Mask sits on the image controller's object. It starts disabled and is enabled only
        /// while a mask texture is loaded.
        /// </summary>
        private Mask maskComponent;
        private bool isInitializedAsAwake;

        public override PanelType PanelType
        {
            get
            {
                return PanelType.Image;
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

        protected override void Awake()
        {
            base.Awake();
            this.InitializeAsAwake();
        }

        protected override void InitializeSpecificContent(IPanel panel, IPanelContentFormat content)
        {
            this.InitializeAsAwake();
            this.SubscribeListeners(panel);

            ContentIsLoaded = false;
        }

        protected override void RefreshSpecificContent(IPanelContentFormat content)
        {
            var imageContent = content as ImagePanelContentFormat;
            string imageUrl = string.Empty;
            Vector2 imageOffset = Vector2.zero;
            float imageZoom = 1;
            Color imageTint = imageContent.Tint;

            // With no image, the URL stays empty and offset and zoom keep their neutral values
            // (zero and 1). A fully clear tint becomes black at alpha 128, so the empty
            // placeholder is not fully transparent.
            if (string.IsNullOrEmpty(imageContent.Image))
            {
                if (imageTint == Color.clear)
                {
                    imageTint = new Color32(0, 0, 0, 128);
                }
            }
            else
            {
                imageUrl = imageContent.Image;
                imageOffset = imageContent.Offset;
                imageZoom = imageContent.Zoom;
            }

            // Promise.All rejects if either the image refresh or the mask load fails. The Catch
            // branch still sets the flag and raises the event, so listeners are notified whether
            // or not loading succeeded.
            RSG.Promise.All(this.imageController.RefreshImage(imageUrl, imageContent.FitMode, imageOffset, imageZoom, imageTint, this.missingTexture),
                            this.LoadMask(imageContent.Mask))
                .Then(() =>
                {
                    ContentIsLoaded = true;
                    this.onContentLoaded.InvokeIfNotNull();
                })
                .Catch(e =>
                {
                    Debug.LogError(e.Message);
                    ContentIsLoaded = true;
                    this.onContentLoaded.InvokeIfNotNull();
                });
        }

        private IPromise LoadMask(string maskUrl)
        {
            // A manually created promise wraps both branches, so callers get one IPromise. It
            // resolves at once when there is no mask, or after the texture arrives.
            var maskPromise = new Promise();

            if (string.IsNullOrEmpty(maskUrl))
            {
                this.maskImage.texture = null;
                this.maskImage.enabled = false;
                this.maskComponent.enabled = false;
                maskPromise.Resolve();
            }
            else
            {
                textureManager.GetTexture(maskUrl)
                    .Done(textureEntry =>
                    {
                        this.maskImage.texture = textureEntry.Texture;

                        this.maskComponent.enabled = true;
                        this.maskImage.enabled = true;

                        maskPromise.Resolve();
                    }, exception =>
                    {
                        // Rejecting passes the failure to the Promise.All in
                        // RefreshSpecificContent, where its message is logged again and loading is
                        // still marked complete.
                        Debug.LogException(exception);
                        maskPromise.Reject(exception);
                    });
            }

            return maskPromise;
        }

        private string GetDefaultImagePath()
        {
            return Application.streamingAssetsPath + "/images/defaultImage.png";
        }

        private void InitializeAsAwake()
        {
            if (!this.isInitializedAsAwake)
            {
                this.imageController.Initialize();
                this.historyManager = Atto.Core.Get<HistoryManager>();
                this.textureManager = Atto.Core.Get<TextureManager>();

                this.maskComponent = imageController.gameObject.GetAddComponent<Mask>();
                this.maskComponent.enabled = false;


                ContentIsLoaded = false;
                this.isInitializedAsAwake = true;
            }
        }
        private void SubscribeListeners(IPanel panel)
        {
            // Each zoom or offset change is enqueued as a history action. The action writes the
            // new value into the ImagePanelContentFormat of the panel identified by the panel.Id
            // captured here.
            this.imageController.OnZoomChanged.AddListener((zoom) =>
            {
                this.historyManager.EnqueueAction(CommandCatalog.UpdatePanelContentFormat<ImagePanelContentFormat>(panel.Id, panelContent =>
                {
                    panelContent.Zoom = zoom;
                }), false);
            });

            this.imageController.OnOffsetChanged.AddListener((offset) =>
            {
                this.historyManager.EnqueueAction(CommandCatalog.UpdatePanelContentFormat<ImagePanelContentFormat>(panel.Id, panelContent =>
                {
                    panelContent.Offset = offset;
                }), false);
            });
        }
    }
}
