using CardCreator.Models;

namespace CardCreator.Events {
    /// <summary>
    /// Records the panel and index where the re-sort started. The destination index is not stored
    /// here.
    /// </summary>
    public class CardFormatChangePanelSortOrderEvent : BaseEventData {
        public static readonly uint EVENT_TYPE = 184249366;

        public override uint EventType { get { return EVENT_TYPE; }}
        public override string Name { get { return "Card Format Change Panel Sort Order Event"; }}

        public CardFormat Format { get; private set; }
        public FormatPanel ResortOrigin { get; private set; }
        public int ResortIndexOrigin { get; private set; }

        public CardFormatChangePanelSortOrderEvent(CardFormat format, FormatPanel resortOrigin, int resortIndexOrigin) {
            Format = format;
            ResortOrigin = resortOrigin;
            ResortIndexOrigin = resortIndexOrigin;
        }

        protected override BaseEventData CopySpecificData() {
            return new CardFormatChangePanelSortOrderEvent(Format, ResortOrigin, ResortIndexOrigin);
        }
    }
}
