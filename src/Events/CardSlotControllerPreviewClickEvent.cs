/*
 * Event carrying the CardCollectionSlotController whose preview was clicked, set once at
 * construction.
 */
using CardCreator.UI;

namespace CardCreator.Events
{
    public class CardSlotControllerPreviewClickEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 2926514380u;

        public override uint EventType => EVENT_TYPE;
        public override string Name => "Card Slot Controller Preview Click Event";

        public CardCollectionSlotController Slot { get; private set; }

        public CardSlotControllerPreviewClickEvent(CardCollectionSlotController slot)
        {
            Slot = slot;
        }

        /// <summary>
        /// The copy is built from the same Slot value, and no new slot controller is created.
        /// </summary>
        protected override BaseEventData CopySpecificData()
        {
            return new CardSlotControllerPreviewClickEvent(Slot);
        }
    }
}
