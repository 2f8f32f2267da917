/*
 * Event for a click on a collection panel. It carries the panel controller and Unity's
 * PointerEventData, which holds details such as the button and position.
 */
using CardCreator.UI;
using UnityEngine.EventSystems;

namespace CardCreator.Events
{
    public class CollectionPanelClickEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 367483570u;

        public override uint EventType => EVENT_TYPE;
        public override string Name => "Collection Panel Click Event";

        public CollectionPanelController PanelController { get; private set; }
        public PointerEventData EventData { get; private set; }

        public CollectionPanelClickEvent(CollectionPanelController panelController, PointerEventData eventData)
        {
            PanelController = panelController;
            EventData = eventData;
        }

        /// <summary>
        /// The copy shares the original PointerEventData object, so any later change to that object
        /// shows through both events.
        /// </summary>
        protected override BaseEventData CopySpecificData()
        {
            return new CollectionPanelClickEvent(PanelController, EventData);
        }
    }
}
