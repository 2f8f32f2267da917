using DG.Tweening;
using I2.Loc;
using UnityEngine;
using MaterialUI;
using UnityEngine.Events;

namespace CardCreator.UI
{
    /// <summary>
    /// Panel offering parameter settings for the Tabletop Simulator
    /// </summary>
    public class TabletopSimulatorPanelView : OutputPanelView
    {
        #region UI References
        [Header("UI References")]
        [SerializeField] private Vector2InspectorField tabletopSimulatorSizeField;
        #endregion

        // Abstract methods

        /// <summary>
        /// Called right after entering the screen
        /// </summary>
        protected override void OnEntry()
        {
            base.OnEntry();

        }

        /// <summary>
        /// Subscribes to the events related to the ui
        /// </summary>
        protected override void SubscribeUIEvents()
        {
            base.SubscribeUIEvents();
            // The same method group is passed to RemoveListener on unsubscribe, so that call can
            // match and detach this handler.
            tabletopSimulatorSizeField.OnValueChange.AddListener(controller.SetTabletopSimulatorSize);
        }

        /// <summary>
        /// Unsubscribes from the events related to the ui
        /// </summary>
        protected override void UnsubscribeUIEvents()
        {
            base.UnsubscribeUIEvents();
            tabletopSimulatorSizeField.OnValueChange.RemoveListener(controller.SetTabletopSimulatorSize);

        }

        /// <summary>
        /// Refreshes the whole panel
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            // Pushes the controller's size into the field; the field then shows the stored value
            // rather than any stale input.
            tabletopSimulatorSizeField.SetValue(controller.TabletopSimulatorSize);
        }
    }
}
