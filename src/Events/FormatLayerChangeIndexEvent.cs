using CardCreator.Models;

namespace CardCreator.Events {
    public class FormatLayerChangeIndexEvent : BaseEventData {
        public static readonly uint EVENT_TYPE = 135674335;

        public override uint EventType { get { return EVENT_TYPE; }}
        public override string Name { get { return "Format Layer Change Index Event"; }}

        public CardFormat Format { get; private set; }
        public CardSide CardSide { get; private set; }
        public FormatLayer Layer { get; private set; }
        public int PreviousIndex { get; private set; }
        public int Index { get; private set; }

        /// <summary>
        /// PreviousIndex and Index are stored as given. Equal values or values out of range are not
        /// rejected.
        /// </summary>
        public FormatLayerChangeIndexEvent(CardFormat format, CardSide cardSide, FormatLayer layer, int previousIndex, int index) {
            Format = format;
            CardSide = cardSide;
            Layer = layer;
            PreviousIndex = previousIndex;
            Index = index;
        }

        protected override BaseEventData CopySpecificData() {
            return new FormatLayerChangeIndexEvent(Format, CardSide, Layer, PreviousIndex, Index);
        }
    }
}
