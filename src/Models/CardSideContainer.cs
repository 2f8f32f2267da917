/*
 * Wraps one side's layer list so CollectionManagerUtils.CloneCard can copy a card's front or back
 * as a unit.
 */
using System.Collections.Generic;
using CardCreator.Utils;

namespace CardCreator.Models
{
    /// <summary>
	/// Represents the sides of a card, as a support object for CollectionManagerUtils.CloneCard().
    /// </summary>
    public class CardSideContainer : System.ICloneable
    {
        public List<CardLayer> CardLayers { get; private set; }

        public CardSideContainer(List<CardLayer> layers)
        {
            this.CardLayers = layers;
        }

        public object Clone()
        {
            // Each layer goes through DuplicateCardLayer into a new list, so the clone shares no
            // list with the source and keeps the layer order.
            List<CardLayer> layers = new List<CardLayer>();
            foreach (CardLayer layer in this.CardLayers)
            {
                
                layers.Add(CollectionManagerUtils.DuplicateCardLayer(layer));
            }
            return new CardSideContainer(layers);
        }
    }
}
