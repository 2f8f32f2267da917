using CardCreator.Models;

namespace CardCreator.Events {
    public class CardFormatChangeDimensionsEvent : BaseEventData {
        public static readonly uint EVENT_TYPE = 2178155900;

        public override uint EventType { get { return EVENT_TYPE; }}
        public override string Name { get { return "Card Format Change Dimensions Event"; }}

        public CardFormat Format { get; private set; }
        public float Width { get; private set; }
        public float Height { get; private set; }
        public float PreviousWidth { get; private set; }
        public float PreviousHeight { get; private set; }

        /// <summary>
        /// New width and height come before the previous ones, unlike most events here. Swapping
        /// them silently inverts the change.
        /// </summary>
        public CardFormatChangeDimensionsEvent(CardFormat format, float width, float height, float previousWidth, float previousHeight) {
            Format = format;
            Width = width;
            Height = height;
            PreviousWidth = previousWidth;
            PreviousHeight = previousHeight;
        }

        protected override BaseEventData CopySpecificData() {
            return new CardFormatChangeDimensionsEvent(Format, Width, Height, PreviousWidth, PreviousHeight);
        }
    }
}
