using System;
using System.Collections.Generic;
using CardCreator.Utils;

namespace CardCreator.Models
{
	/// <summary>
	/// Represents an individual card in the deck. The list of CardInfo's
	/// which share the same FormatId constitute a "deck" of cards. All CardInfo's
	/// with a FormatId in common have the same FormatLayer's and FormatPanel's which comprise the card blueprint
	/// which has been overriden by this CardInfo's individually tweaked layers and panels.
	/// </summary>
	public class CardInfo : ICloneable
	{
		/// <summary>
		/// Id and CardSetId can change only through ReplaceId and ReplaceCardSet.
		/// </summary>
		public Guid Id { get; private set; }
		public Guid CardSetId { get; private set; }
		/// <summary>
		/// Gets the format identifier.
		/// </summary>
		/// <value>The format identifier.</value>
		public Guid FormatId { get; private set; }
		/// <summary>
		/// Gets or sets the amount.
		/// </summary>
		/// <value>The amount.</value>
		public int Amount { get; set; }
		/// <summary>
		/// Gets the front layers.
		/// </summary>
		/// <value>The front layers.</value>
		public List<CardLayer> FrontLayers { get; private set; }
		/// <summary>
		/// Gets the back layers.
		/// </summary>
		/// <value>The back layers.</value>
		public List<CardLayer> BackLayers { get; private set; }
		
		/// <summary>
		/// Builds a new list on every get, front layers first and then back; the setter does
		/// nothing.
		/// </summary>
		public List<CardLayer> AllLayers
		{
			get { return GetAllLayers(); }
			private set {}
		}

		public CardInfo(
			Guid id, Guid cardSetId, Guid formatId, int amount, 
			List<CardLayer> frontLayers, List<CardLayer> backLayers)
		{
			this.Id = id;
			this.CardSetId = cardSetId;
			this.FormatId = formatId;
			this.FrontLayers = frontLayers;
			this.BackLayers = backLayers;
			this.Amount = amount;
		}

		/// <summary>
		/// Initializes a card info with empty layer properties.
		/// </summary>
		/// <param name="cardSetId"></param>
		/// <param name="formatId"></param>
		public CardInfo(Guid cardSetId, Guid formatId) 
			: this(Guid.NewGuid(), cardSetId, formatId, 1, new List<CardLayer>(), new List<CardLayer>()) {}

		public void ReplaceId(Guid newId) { Id = newId; }
		public void ReplaceCardSet(Guid cardSetId) { CardSetId = cardSetId; }

		public List<CardLayer> GetLayers(CardSide side)
		{
            // Any side other than Back gives the front layers.
            return side == CardSide.Back ? BackLayers : FrontLayers;
		}

		/// <summary>
		/// Finds a CardLayer based on predicate.
		/// </summary>
		/// <param name="match"></param>
		/// <returns></returns>
		public CardLayer FindLayer(Predicate<CardLayer> match)
		{
			// Searches the front layers first, so a front match wins over a back one.
			CardLayer layer = FrontLayers.Find(match);
			if (layer == null)
			{
				layer = BackLayers.Find(match);
			}

			return layer;
		}

		public void InsertLayer(CardSide side, int index, CardLayer layer)
		{
            GetLayers(side).Insert(index, layer);
		}

		public void RemoveLayerAt(CardSide side, int index)
		{
            GetLayers(side).RemoveAt(index);
		}

		/// <summary>
		/// Visits every panel, front side first, in layer order.
		/// </summary>
		public void ForeachPanel(Action<CardPanel> function)
		{
			foreach (CardLayer layer in FrontLayers)
			{
				foreach(CardPanel panel in layer.Panels)
				{
					function(panel);
				}
			}

			foreach (CardLayer layer in BackLayers)
			{
				foreach(CardPanel panel in layer.Panels)
				{
					function(panel);
				}
			}
		}


		/// <summary>
		/// Finds the first panel that matches predicate.
		/// </summary>
		/// <param name="match"></param>
		/// <returns></returns>
		public CardPanel FindPanel(Predicate<CardPanel> match)
		{
			CardPanel panel = FindPanelInLayerList(match, FrontLayers);
			if (panel == null)
			{
				panel = FindPanelInLayerList(match, BackLayers);
			}

			return panel;
		}

		public CardPanel GetPanel(Guid panelId)
		{
			return FindPanel(x => x.Id == panelId);
		}

		public CardPanel GetFormatPanel(Guid formatPanelId)
		{
			return FindPanel(x => x.FormatPanelId == formatPanelId);
		}

		private CardPanel FindPanelInLayerList(Predicate<CardPanel> match, List<CardLayer> layerList)
		{
			CardPanel cardPanel = null;
			for (int i = 0; cardPanel == null && i < layerList.Count; i++)
			{
				cardPanel = layerList[i].FindPanel(match);
			}

			return cardPanel;
		}

		/// <summary>
		/// Clone this instance.
		/// </summary>
		/// <returns></returns>
		public object Clone()
		{
			return CollectionManagerUtils.CloneCard(this);
		}

		/// <summary>
		/// Copies the layer references, not the layers, so changing a layer here changes the card.
		/// </summary>
		private List<CardLayer> GetAllLayers()
		{
			List<CardLayer> allLayers = new List<CardLayer>();

			foreach (var layer in FrontLayers)
			{
				allLayers.Add(layer);
			}

			foreach (var layer in BackLayers)
			{
				allLayers.Add(layer);
			}

			return allLayers;
		}
	}
}
