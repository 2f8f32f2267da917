/*
 * Groups a card side, a format layer, that layer's index and a list of panels; all four are set
 * only by the constructor, and the list is kept as passed.
 */
using System.Collections.Generic;
using CardCreator.Logic;

namespace CardCreator.Models
{
    public class LayerPanelsEntry
    {
        #region Public properties

        public CardSide CardSide { get; private set; }
        public FormatLayer Layer { get; private set; }
        public int LayerIndex { get; private set; }
        public List<FormatPanel> Panels { get; private set; }
        
        #endregion

        #region Constructors

        public LayerPanelsEntry(CardSide cardSide,
                                FormatLayer layer,
                                int layerIndex,
                                List<FormatPanel> panels)
        {
            this.CardSide = cardSide;
            this.Layer = layer;
            this.LayerIndex = layerIndex;
            this.Panels = panels;
        }

        #endregion
    }
}
