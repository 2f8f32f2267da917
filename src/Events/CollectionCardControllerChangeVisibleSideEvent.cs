using CardCreator.Models;

namespace CardCreator.Events {
    /// <summary>
    /// Carries only the side now shown. The side shown before is not recorded.
    /// </summary>
    public class CollectionCardControllerChangeVisibleSideEvent : BaseEventData {
		public static readonly uint EVENT_TYPE = 3451722293;

		public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "Collection Card Controller Change Visible Side Event"; } }

        public CardSide CardSide { get; private set; }

        public CollectionCardControllerChangeVisibleSideEvent(CardSide cardSide) {
            CardSide = cardSide;
        }

        protected override BaseEventData CopySpecificData() {
            return new CollectionCardControllerChangeVisibleSideEvent(CardSide);
        }
	}
}
