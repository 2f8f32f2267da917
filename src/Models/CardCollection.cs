using System;
using System.Collections.Generic;
using System.Linq;

namespace CardCreator.Models
{
	/// <summary>
	/// Represents the top level in the card collection hierarchy. Holds all CardSet's, 
	/// for each user created Card Format.  
	/// </summary>
	public class CardCollection
	{
		/// <summary>
		/// The list passed into the constructor is kept by reference, not copied, so outside
		/// changes to it show up here.
		/// </summary>
		private List<CardSet> collection = null;

		/// <summary>
		/// The number of CardSet's in this card collection.
		/// </summary>
		public int CardSetCount
		{
			get
			{
				return collection.Count;
			}
		}

		/// <summary>
		/// The CardSet at index.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public CardSet this[int index]
		{
			get
			{
				return collection[index];
			}
		}

		/// <summary>
		/// Gets the mutable list of CardSet's.
		/// </summary>
		/// <value></value>
		public List<CardSet> CardSetList
		{
			// Returns the internal list itself, so callers can change the collection directly.
			get
			{
				return collection;
			}
		}

		/// <summary>
		/// The total number of individual cards, which is equal to the sum
		/// of every cardInfo.Amount in this collection
		/// </summary>
		public int TotalCardCount
		{
			get
			{
                // Sums Amount over every card in every set; GetCardInstancesCount computes the
                // same total.
                int count = 0;
				for (int i = 0; i < this.CardSetCount; i++)
				{
					CardSet cardSet = collection[i];
					for (int j = 0; j < cardSet.CardList.Count; j++)
					{
						count += cardSet.CardList[j].Amount;
					}
				}
                return count;
			}
		}

		public CardCollection(List<CardSet> cardSets)
		{
			this.collection = cardSets;
		}

		/// <summary>
		/// Starts with an empty list, so an empty collection gives counts of 0 and finds return
		/// null.
		/// </summary>
		public CardCollection() : this(new List<CardSet>()) { }

		public CardSet FindCardSet(Predicate<CardSet> match)
		{
			return collection.Find(match);
		}

		/// <summary>
		/// Returns the first set whose BlueprintId matches, or null if none does.
		/// </summary>
		public CardSet GetCardSet(Guid blueprintId)
		{
			return this.FindCardSet(x => x.BlueprintId == blueprintId);
		}

		public CardSet AddCardSet(string name, Guid blueprintId)
		{
			return this.InsertCardSet(name, blueprintId, this.collection.Count);
		}

		public CardSet InsertCardSet(string name, Guid blueprintId, int index)
		{
			CardSet cardSet = null;

			cardSet = new CardSet(name, blueprintId);
			this.InsertCardSet(cardSet, index);

			return cardSet;
		}

		/// <summary>
		/// The index must be between 0 and Count, or List.Insert throws.
		/// </summary>
		public void InsertCardSet(CardSet cardSet, int index)
		{
			this.collection.Insert(index, cardSet);
		}

		/// <summary>
		/// Finds the card based on predicate.
		/// </summary>
		/// <returns>The card set.</returns>
		/// <param name="match">Match.</param>
		public CardInfo FindCard(Predicate<CardInfo> match)
		{
			CardInfo card = null;
			// Stops at the first set that has a match, so the earliest set wins.
			for (int i = 0; card == null && i < collection.Count; i++)
			{
				card = collection[i].CardList.Find(match);
			}
			return card;
		}

		/// <summary>
		/// Finds the card using a panel match.
		/// </summary>
		/// <param name="match"></param>
		/// <returns></returns>
		public CardInfo FindCardByPanel(Predicate<CardPanel> match)
		{
            CardInfo card = null;
            for (int i = 0; card == null && i < this.collection.Count; i++)
            {
                // Returns the card that owns the first matching panel, searching sets in order.
                card = FindCard(collection[i].CardList, match);
            }
            return card;
		}

		/// <summary>
		/// Finds a panel based on predicate.
		/// </summary>
		/// <param name="match"></param>
		/// <returns></returns>
		public CardPanel FindPanel(Predicate<CardPanel> match)
		{
			CardPanel cardPanel = null;
			// Searches front layers before back layers within each card, and stops at the first
			// panel found.
			for (int i = 0; cardPanel == null && i < this.collection.Count; i++)
			{
				cardPanel = FindPanel(collection[i].CardList, match);
			}

			return cardPanel;
		}

		/// <summary>
		/// How many instance of individual cards are there? Summing up the amount
		/// of each CardInfo in the collection.
		/// </summary>
		/// <returns></returns>
		public int GetCardInstancesCount()
		{
			int count = 0;
			for (int i = 0; i < this.collection.Count; i++)
			{
				for (int j = 0; j < this.collection[i].CardList.Count; j++)
				{
					count += this.collection[i].CardList[j].Amount;
				}
			}

			return count;
		}

		/// <summary>
		/// Finds the CardPanel amongst a list of cards, identified by a predicate.
		/// </summary>
		/// <param name="cardList"></param>
		/// <param name="match"></param>
		/// <returns></returns>
		private CardPanel FindPanel(List<CardInfo> cardList, Predicate<CardPanel> match)
		{
			CardPanel cardPanel = null;
			for (int i = 0; cardPanel == null && i < cardList.Count; i++)
			{
				cardPanel = cardList[i].FindPanel(match);
			}

			return cardPanel;
		}

		/// <summary>
		/// Finds a CardInfo object amongst a list of cards, identified by a predicate.
		/// </summary>
		/// <param name="cardList"></param>
		/// <param name="match"></param>
		/// <returns></returns>
		private CardInfo FindCard(List<CardInfo> cardList, Predicate<CardPanel> match)
		{
			CardInfo card = null;
			for (int i = 0; card == null && i < cardList.Count; i++)
			{
				// Keeps the first card with any matching panel; the loop ends once card is set.
				if (cardList[i].FindPanel(match) != null)
				{
					card = cardList[i];
				}
			}
			return card;
		}
	}
}
