using System;
using System.Collections.Generic;
using Atto;
using CardCreator.Logic;
using CardCreator.Models;

namespace CardCreator.Utils
{
    /// <summary>
    /// Builds and copies the card-side objects of the collection: cards, layers and panels made
    /// from a blueprint, and deep copies with new ids.
    /// </summary>
    public static class CollectionManagerUtils
    {
        /// <summary>
        /// Fills the card's front and back layers from its blueprint, one card layer per blueprint
        /// layer. A card whose blueprint is not in the project keeps its layers.
        /// </summary>
        public static void InitializeCard(this CardInfo card)
        {
            CardFormat format = Core.Get<ProjectManager>().Formats.Find(x => x.Id == card.FormatId);
            if (format != null)
            {
                card.FrontLayers.AddRange(ExcelCSVUtil.CopyBlueprintLayerInfo(format.FrontLayers));
                card.BackLayers.AddRange(ExcelCSVUtil.CopyBlueprintLayerInfo(format.BackLayers));
            }
        }

        /// <summary>
        /// A copy with a new id in the same set, with its own copies of every layer and panel.
        /// </summary>
        public static CardInfo CloneCard(this CardInfo card)
        {
            CardSideContainer front = new CardSideContainer(card.FrontLayers).Clone() as CardSideContainer;
            CardSideContainer back = new CardSideContainer(card.BackLayers).Clone() as CardSideContainer;
            return new CardInfo(Guid.NewGuid(), card.CardSetId, card.FormatId, card.Amount, front.CardLayers, back.CardLayers);
        }

        /// <summary>
        /// A copy with a new id and the same name and blueprint; its cards are copies moved to it.
        /// </summary>
        public static CardSet CloneCardSet(this CardSet cardSet)
        {
            CardSet clone = new CardSet(cardSet.Name, cardSet.BlueprintId);
            foreach (CardInfo card in cardSet.CardList)
            {
                CardInfo cardClone = card.CloneCard();
                cardClone.ReplaceCardSet(clone.Id);
                clone.CardList.Add(cardClone);
            }
            return clone;
        }

        /// <summary>
        /// A new card layer for a blueprint layer, with a new panel for each given blueprint panel.
        /// </summary>
        public static CardLayer GenerateCardLayer(FormatLayer layer, List<FormatPanel> panels)
        {
            CardLayer cardLayer = new CardLayer(layer.Id);
            foreach (FormatPanel panel in panels)
            {
                cardLayer.Panels.Add(CreatePanel(panel.Id, panel.PanelContentFormat));
            }
            return cardLayer;
        }

        /// <summary>
        /// A new panel with the default content for the blueprint panel's content type.
        /// </summary>
        public static CardPanel CreatePanel(Guid formatPanelId, IPanelContentFormat contentFormat)
        {
            return new CardPanel(formatPanelId, PanelContentFactory.CreatePanelContent(contentFormat));
        }

        public static CardLayer DuplicateCardLayer(CardLayer layer)
        {
            List<CardPanel> panels = new List<CardPanel>();
            foreach (CardPanel panel in layer.Panels)
            {
                panels.Add(DuplicatePanel(panel));
            }
            return new CardLayer(Guid.NewGuid(), layer.FormatLayerId, panels);
        }

        /// <summary>
        /// A copy with a new id that shares nothing with the original.
        /// </summary>
        public static CardPanel DuplicatePanel(CardPanel panel)
        {
            return new CardPanel(Guid.NewGuid(), panel.FormatPanelId, panel.IsEnabled, panel.Padding.Copy(), panel.Rotation, panel.PanelContent.Clone() as IPanelContent);
        }
    }
}
