using CardCreator.Models;

namespace CardCreator.Events {
    /// <summary>
    /// Holds both the layer and its index. Nothing here checks that they agree.
    /// </summary>
    public class FormatChangeSelectedLayerEvent : BaseEventData {
        public static readonly uint EVENT_TYPE = 2383412879;

        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "Format Change Selected Layer Event"; } }

        public CardSide CardSide { get; private set; }
        public FormatLayer Layer { get; private set; }
        public int LayerIndex { get; private set; }

        public FormatChangeSelectedLayerEvent(CardSide cardSide, FormatLayer layer, int layerIndex) {
            CardSide = cardSide;
            Layer = layer;
            LayerIndex = layerIndex;
        }

        protected override BaseEventData CopySpecificData() {
            return new FormatChangeSelectedLayerEvent(CardSide, Layer, LayerIndex);
        }
    }
}
