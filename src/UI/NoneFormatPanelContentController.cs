/*
 * Controller for panels with no content. There is nothing to load, so ContentIsLoaded is set to
 * true during initialization and a refresh only raises the content-loaded event.
 */
using CardCreator.Models;
using MaterialUI;
using UnityEngine;
using UnityEngine.Events;

namespace CardCreator.UI
{
    public class NoneFormatPanelContentController : FormatPanelContentController
    {
        private UnityEvent onContentLoaded = new UnityEvent();
        private bool isInitializedAsAwake = false;
        public override PanelType PanelType
        {
            get
            {
                return PanelType.None;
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

        protected override void InitializeSpecificContent(IPanel panel, IPanelContentFormat contentFormat)
        {
            this.InitializeAsAwake();
            // The flag is set here rather than in RefreshSpecificContent, so the panel counts as
            // loaded before any refresh.
            ContentIsLoaded = true;
        }

        protected override void RefreshSpecificContent(IPanelContentFormat content)
        {
            this.OnSpecificContentLoaded.InvokeIfNotNull();
        }

        private void InitializeAsAwake()
        {
            if (!this.isInitializedAsAwake)
            {
                // This only records that setup ran, since this panel type has no components or
                // services to fetch.
                this.isInitializedAsAwake = true;
            }
        }
    }
}
