/*
 * Event payload for removing a layer from one side of a card format, carrying the removed layer
 * together with the side and the index recorded with it.
 */
using CardCreator.Models;

namespace CardCreator.Events
{
    public class FormatLayerRemoveEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 566286616u;
        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "Format Layer Remove Event"; } }

        public CardFormat CardFormat { get; private set; }
        public FormatLayer Layer { get; private set; }
        public CardSide CardSide { get; private set; }
        public int LayerIndex { get; private set; }

        /// <summary>
        /// Unlike NewFormatLayerEvent's constructor, this one takes the layer before the side, so
        /// the two calls do not share an argument order.
        /// </summary>
        public FormatLayerRemoveEvent(CardFormat cardFormat, FormatLayer layer, CardSide cardSide, int layerIndex)
        {
            CardFormat = cardFormat;
            Layer = layer;
            CardSide = cardSide;
            LayerIndex = layerIndex;
        }

        protected override BaseEventData CopySpecificData()
        {
            return new FormatLayerRemoveEvent(CardFormat, Layer, CardSide, LayerIndex);
        }
    }
}
