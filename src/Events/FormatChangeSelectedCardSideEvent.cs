using CardCreator.Models;

namespace CardCreator.Events {
	public class FormatChangeSelectedCardSideEvent : BaseEventData {

		public static readonly uint EVENT_TYPE = 98803125;

		public override uint EventType { get { return EVENT_TYPE; } }
		public override string Name { get { return "Format Change Selected Card Side Event"; } }

		public CardSide CardSide { get; private set; }

		public FormatChangeSelectedCardSideEvent(CardSide cardSide) {
			CardSide = cardSide;
		}

		protected override BaseEventData CopySpecificData() {
			return new FormatChangeSelectedCardSideEvent(CardSide);
		}
	}
}
