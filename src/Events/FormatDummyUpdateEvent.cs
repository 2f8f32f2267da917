using CardCreator.Models;

namespace CardCreator.Events {
    /// <summary>
    /// Carries only the format it names. It has no change data.
    /// </summary>
    public class FormatDummyUpdateEvent : BaseEventData {
		public static readonly uint EVENT_TYPE = 2585176686;

		public override uint EventType { get { return EVENT_TYPE; }}
        public override string Name { get { return "Format Dummy Update Event"; }}

        public CardFormat CardFormat { get; private set; }

        public FormatDummyUpdateEvent(CardFormat cardFormat) {
            CardFormat = cardFormat;
        }

        protected override BaseEventData CopySpecificData() {
            return new FormatDummyUpdateEvent(CardFormat);
        }
    }
}
