/*
 * Base for the per-type panel content views, combining a card panel with the format panel it is
 * based on. It applies rotation and padding from those two panels and leaves type-specific work to
 * subclasses. Initialize stores the panels and snaps the rotation; Refresh reapplies rotation,
 * padding and content, and is where most subclasses finish loading. Subclasses raise
 * OnSpecificContentLoaded when done, and a listener added here turns that into OnContentLoaded
 * with this controller as the argument. The one-time setup runs from Awake or from Initialize,
 * whichever comes first.
 */
using CardCreator.Models;
using CardCreator.UnityEvents;
using UnityEngine;

namespace CardCreator.UI
{
    [System.Serializable]
    public abstract class PanelContentController : MonoBehaviour
    {
        /// <summary>
        /// Both panel fields stay null until Initialize runs, and the rotation, padding and
        /// subclass refresh paths all read them, so Refresh must not come before Initialize.
        /// </summary>
        protected FormatPanel formatPanel;
        protected CardPanel cardPanel;

        private bool initializedAsAwake;

        public abstract PanelType PanelType { get; }
        public abstract bool ContentIsLoaded { get; protected set; }
        protected abstract UnityEngine.Events.UnityEvent OnSpecificContentLoaded { get; set; }

        //"event" is reserved so unfortunately this has to be Capitalized
        public PanelContentControllerEvent OnContentLoaded = new PanelContentControllerEvent();
        private void Awake()
        {
            InitializeAsAwakeBase();
        }

        public void Initialize<T>(PanelController<T> controller, IPanel cardPanel, IPanel formatPanel, IPanelContent content, IPanelContentFormat contentFormat) where T : IPanel
        {
            InitializeAsAwakeBase();

            this.cardPanel = cardPanel as CardPanel;
            this.formatPanel = formatPanel as FormatPanel;

            InitializeRotation(controller);
            RefreshPadding(controller);

            // Subclasses receive the card panel, not the format panel. Content is not applied
            // here, which is why most subclasses leave ContentIsLoaded false until Refresh.
            InitializeSpecificFields(cardPanel, content, contentFormat);
        }

        public void Refresh<T>(PanelController<T> controller, IPanelContent content, IPanelContentFormat contentFormat) where T : IPanel
        {
            RefreshRotation(controller);
            RefreshPadding(controller);

            RefreshSpecificFields(content, contentFormat);
        }

        protected PanelRotationType GetCurrentRotation()
        {
            PanelRotationType rotation = formatPanel.Rotation;

            // The card's rotation wins unless it is None; for example, a card at None on a format
            // with a set rotation keeps the format's rotation.
            if (cardPanel.Rotation != PanelRotationType.None)
            {
                rotation = cardPanel.Rotation;
            }

            return rotation;
        }

        protected abstract void InitializeAsAwake();
        protected abstract void InitializeSpecificFields(IPanel panel, IPanelContent content, IPanelContentFormat contentFormat);
        protected abstract void RefreshSpecificFields(IPanelContent content, IPanelContentFormat contentFormat);

        private void InitializeAsAwakeBase()
        {
            // The flag ensures that the forwarding listener and the subclass setup run only once,
            // even though both Awake and Initialize call this method.
            if (!initializedAsAwake)
            {
                //So even if the content loads in a specific time - like the text controller - we can always
                //call OnContentLoaded
                OnSpecificContentLoaded.AddListener(() =>
                {
                    if (OnContentLoaded != null)
                    {
                        OnContentLoaded.Invoke(this);
                    }
                });

                InitializeAsAwake();

                initializedAsAwake = true;
            }
        }

        private void InitializeRotation<T>(PanelController<T> controller) where T : IPanel
        {
            PanelRotationType rotation = GetCurrentRotation();

            controller.SetRotation(rotation);
        }

        private void RefreshPadding<T>(PanelController<T> controller) where T : IPanel
        {
            Padding padding = cardPanel.Padding.Value;

            // The card's padding is used only when it is explicitly set; otherwise the format's
            // padding applies.
            if (!cardPanel.Padding.IsSet)
            {
                padding = formatPanel.Padding;
            }

            controller.SetPadding(padding);
        }

        private void RefreshRotation<T>(PanelController<T> controller) where T : IPanel
        {
            PanelRotationType rotation = GetCurrentRotation();

            // Refresh animates toward a changed rotation, while Initialize snaps to it with
            // SetRotation; when the rotation is unchanged, no animation starts.
            if (controller.CurrentRotation != rotation)
            {
                controller.RotateSmoothlyTo(rotation);
            }
        }
    }
}
