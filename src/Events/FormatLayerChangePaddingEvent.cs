/*
 * Event payload for a padding change on one layer of a card format, carrying the format, the
 * layer, and the new and previous padding as single floats.
 */
using CardCreator.Models;

namespace CardCreator.Events
{
    public class FormatLayerChangePaddingEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 2163627501u;
        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "Format Change Padding Event"; } }

        public CardFormat Format { get; private set; }
        public FormatLayer Layer { get; private set; }
        public float Padding { get; private set; }
        public float PreviousPadding { get; private set; }

        /// <summary>
        /// The new padding comes before the previous one here, which is the reverse of
        /// FormatPanelChangePaddingEvent, so check the argument order when raising either.
        /// </summary>
        public FormatLayerChangePaddingEvent(CardFormat format, FormatLayer layer, float padding, float previousPadding)
        {
            Format = format;
            Layer = layer;
            Padding = padding;
            PreviousPadding = previousPadding;
        }

        protected override BaseEventData CopySpecificData()
        {
            return new FormatLayerChangePaddingEvent(Format, Layer, Padding, PreviousPadding);
        }
    }
}
