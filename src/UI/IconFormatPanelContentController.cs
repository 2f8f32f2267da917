/*
 * Shows the preview for an icon panel. On each refresh it hands the IconController the format's
 * default icon, or a fallback built from the serialized defaultIcon when that icon lacks an image,
 * set name or icon name. ContentIsLoaded is cleared on initialization and set once the icon has
 * been refreshed, after which the content-loaded event fires.
 */
using CardCreator.Models;
using MaterialUI;
using UnityEngine;
using UnityEngine.Events;

namespace CardCreator.UI
{
    public class IconFormatPanelContentController : FormatPanelContentController
    {
        private UnityEvent onContentLoaded = new UnityEvent();

        [SerializeField]
        private IconController iconController;

        [SerializeField]
        private IconImageData defaultIcon;

        /// <summary>
        /// Guards InitializeAsAwake so its work runs once, whether Awake or
        /// InitializeSpecificContent calls it first.
        /// </summary>
        private bool isInitializedAsAwake = false;

        public override PanelType PanelType
        {
            get
            {
                return PanelType.Icon;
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
            ContentIsLoaded = false;
        }

        protected override void RefreshSpecificContent(IPanelContentFormat content)
        {
            var iconContent = content as IconPanelContentFormat;

            // If no default image is specified, use a default icon
            if(iconContent.DefaultValue.Image == null || string.IsNullOrEmpty(iconContent.DefaultValue.Image.IconSetName) || string.IsNullOrEmpty(iconContent.DefaultValue.Image.IconName))
            {
                // The fallback colour is black at alpha 128 of 255, about half opacity, so the
                // placeholder is faint rather than invisible.
                Color defaultIconColor = new Color32(0, 0, 0, 128);
                iconController.Refresh(new Icon(this.defaultIcon, defaultIconColor, Color.clear));
            }
            else
            {
                iconController.Refresh(iconContent.DefaultValue);
            }

            // The refresh is synchronous, so the flag is set and the event is raised in the same
            // call as the icon update.
            this.ContentIsLoaded = true;
            this.OnSpecificContentLoaded.InvokeIfNotNull();
        }

        private void InitializeAsAwake()
        {
            if (!this.isInitializedAsAwake)
            {
                this.ContentIsLoaded = false;
                this.isInitializedAsAwake = true;
            }
        }
    }
}
