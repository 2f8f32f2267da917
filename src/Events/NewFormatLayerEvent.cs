/*
 * Event payload for adding a layer to one side of a card format, carrying the format, the side,
 * the new layer and its index.
 */
using CardCreator.Models;

namespace CardCreator.Events
{
    public class NewFormatLayerEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 1423784853u;
        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "New Format Layer Event"; } }

        public CardFormat CardFormat { get; private set; }
        public CardSide CardSide { get; private set; }
        public FormatLayer Layer { get; private set; }
        public int LayerIndex { get; private set; }

        /// <summary>
        /// The side comes before the layer here, the reverse of FormatLayerRemoveEvent's
        /// constructor, so check the argument order when raising either.
        /// </summary>
        public NewFormatLayerEvent(CardFormat cardFormat, CardSide cardSide, FormatLayer layer, int layerIndex)
        {
            CardFormat = cardFormat;
            CardSide = cardSide;
            Layer = layer;
            LayerIndex = layerIndex;
        }

        protected override BaseEventData CopySpecificData()
        {
            return new NewFormatLayerEvent(CardFormat, CardSide, Layer, LayerIndex);
        }
    }
}
