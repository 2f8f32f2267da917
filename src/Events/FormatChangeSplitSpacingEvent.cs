using CardCreator.Models;

namespace CardCreator.Events {
    public class FormatChangeSplitSpacingEvent : BaseEventData {
        public static readonly uint EVENT_TYPE = 1123494629;

        public override uint EventType { get { return EVENT_TYPE; }}
        public override string Name { get { return "Format Change Split Spacing Event"; }}

        public CardFormat Format { get; private set; }
        public FormatLayer Layer { get; private set; }
        /// <summary>
        /// The old spacing is read through PreviouSpacing. The constructor's previousSpacing
        /// argument fills it.
        /// </summary>
        public float PreviouSpacing  { get; private set; }
        public float Spacing { get; private set; }

        public FormatChangeSplitSpacingEvent(CardFormat format, FormatLayer layer, float previousSpacing, float spacing) {
            Format = format;
            Layer = layer;
            PreviouSpacing = previousSpacing;
            Spacing = spacing;
        }

        protected override BaseEventData CopySpecificData() {
            return new FormatChangeSplitSpacingEvent(Format, Layer, PreviouSpacing, Spacing);
        }
    }
}
