/*
 * Event pairing a collection panel controller with a boolean selection state.
 */
using CardCreator.UI;

namespace CardCreator.Events
{
    public class CollectionPanelChangeSelectionStateEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 979346776u;

        public override uint EventType => EVENT_TYPE;
        public override string Name => "Collection Panel Change Selection State Event";

        /// <summary>
        /// Unlike SelectionState, this property has a public setter, so code holding the event can
        /// swap the panel after construction. A copy takes whatever panel is set at the time it is
        /// copied.
        /// </summary>
        public CollectionPanelController PanelController { get; set; }
        public bool SelectionState { get; private set; }

        public CollectionPanelChangeSelectionStateEvent(
            CollectionPanelController panelController,
            bool selectionState)
        {
            PanelController = panelController;
            SelectionState = selectionState;
        }

        protected override BaseEventData CopySpecificData()
        {
            return new CollectionPanelChangeSelectionStateEvent(PanelController, SelectionState);
        }
    }
}
