/*
 * Event naming a CardLayer, a CardSide and a boolean visibility flag. All three are fixed at
 * construction and have no public setters.
 */
using CardCreator.Models;

namespace CardCreator.Events
{
    public class CardEditorLayerToggleVisibilityEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 394255287u;

        public override uint EventType => EVENT_TYPE;
        public override string Name => "Card Editor Layer Gottle Visibility Event";

        public CardLayer Layer { get; private set; }
        public CardSide CardSide { get; private set; }
        public bool IsVisible { get; private set; }

        public CardEditorLayerToggleVisibilityEvent(CardLayer layer, CardSide cardSide, bool visible)
        {
            Layer = layer;
            CardSide = cardSide;
            IsVisible = visible;
        }

        /// <summary>
        /// The copy passes the same three values in the constructor's order: layer, side, then
        /// visibility.
        /// </summary>
        protected override BaseEventData CopySpecificData()
        {
            return new CardEditorLayerToggleVisibilityEvent(Layer, CardSide, IsVisible);
        }
    }
}
