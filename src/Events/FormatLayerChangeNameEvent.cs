using CardCreator.Models;
namespace CardCreator.Events {
    /// <summary>
    /// The layer is identified by side and index rather than by reference, so the index must still
    /// be valid when the event is handled.
    /// </summary>
    public class FormatLayerChangeNameEvent : BaseEventData {
        public static readonly uint EVENT_TYPE = 1938032220;

        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "Format Layer Change Name Event"; } }

        public CardSide CardSide { get; private set; }
        public int LayerIndex { get; private set; }
        public string PreviousLayerName { get; private set; }
        public string LayerName { get; private set; }

        public FormatLayerChangeNameEvent(CardSide cardSide, int layerIndex, string previousLayerName, string layerName) {
            CardSide = cardSide;
            LayerIndex = layerIndex;
            PreviousLayerName = previousLayerName;
            LayerName = layerName;
        }

        protected override BaseEventData CopySpecificData() {
            return new FormatLayerChangeNameEvent(CardSide, LayerIndex, PreviousLayerName, LayerName);
        }
    }
}
