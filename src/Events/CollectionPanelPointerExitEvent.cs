/*
 * Exit counterpart of CollectionPanelPointerEnterEvent. It holds the same two values, the
 * collection panel controller and the PointerEventData, under its own event id.
 */
using CardCreator.UI;
using UnityEngine.EventSystems;

namespace CardCreator.Events
{
    public class CollectionPanelPointerExitEvent : BaseEventData
    {
        /// <summary>
        /// This id differs from the enter event's, so the two pointer events can be told apart by
        /// EventType alone.
        /// </summary>
        public static readonly uint EVENT_TYPE = 396658995u;

        public override uint EventType => EVENT_TYPE;
        public override string Name => "Collection Panel Pointer Exit Event";

        public CollectionPanelController PanelController { get; private set; }

        public PointerEventData PointerEventData { get; private set; }

        public CollectionPanelPointerExitEvent(CollectionPanelController panelController, PointerEventData pointerEventData)
        {
            PanelController = panelController;
            PointerEventData = pointerEventData;
        }

        protected override BaseEventData CopySpecificData()
        {
            return new CollectionPanelPointerExitEvent(PanelController, PointerEventData);
        }
    }
}
