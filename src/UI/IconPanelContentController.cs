/*
 * Shows an icon panel's content. On refresh it hands either the panel's own icon or the format's
 * default icon to the icon controller, then marks the content as loaded and raises the loaded
 * event. ContentIsLoaded is reset on awake and on every initialization, so it turns true only once
 * a refresh finishes.
 */
using CardCreator.Models;
using CardCreator.Services;
using MaterialUI;
using UnityEngine;
using UnityEngine.Events;

namespace CardCreator.UI
{
    public class IconPanelContentController : PanelContentController
    {
        #region Exposed objects

        public override PanelType PanelType => PanelType.Icon;
        public override bool ContentIsLoaded { get; protected set; }
        protected override UnityEvent OnSpecificContentLoaded { get => onSpecificContentLoaded; set => onSpecificContentLoaded = value; }

        #endregion

        #region Inspector fields

        [SerializeField] private IconController iconController = default;

        private UnityEvent onSpecificContentLoaded = new UnityEvent();

        #endregion

        #region Initialization

        protected override void InitializeAsAwake()
        {
            this.ContentIsLoaded = false;
        }

        protected override void InitializeSpecificFields(IPanel panel, IPanelContent content, IPanelContentFormat contentFormat)
        {
            this.ContentIsLoaded = false;
        }
        #endregion

        #region Refresh

        protected override void RefreshSpecificFields(IPanelContent content, IPanelContentFormat contentFormat)
        {
            var iconContent = content as IconPanelContent;
            var iconContentFormat = contentFormat as IconPanelContentFormat;
            var icon = iconContent.Icon;

            // The default is used when the format panel is locked, or when the icon has neither
            // colour set and no complete image (a null image or an empty set or icon name). An
            // icon with only a primary colour therefore still shows itself.
            if (formatPanel.IsLocked || (!icon.IsPrimaryColorSet && !icon.IsSecondaryColorSet && (icon.Image == null || string.IsNullOrEmpty(icon.Image.IconSetName) || string.IsNullOrEmpty(icon.Image.IconName))))
            {
                iconController.Refresh(iconContentFormat.DefaultValue);
            }
            else
            {
                iconController.Refresh(icon);
            }

            this.ContentIsLoaded = true;
            this.OnSpecificContentLoaded.InvokeIfNotNull();
        }

        #endregion
    }
}
