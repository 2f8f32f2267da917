using System;
using System.Collections.Generic;

namespace CardCreator.Models
{
    /// <summary>
    /// Representa el conjunto de cartas usando mismo formato
    /// </summary>
    public class CardSet
    {
        /// <summary>
        /// Id del conjunto de cartas
        /// </summary>
        private Guid id;
		/// <summary>
		/// Id and BlueprintId are fixed after construction, and Name can change.
		/// </summary>
		private String name;
		/// <summary>
		/// Id del formato de las cartas
		/// </summary>
		private Guid blueprintId;
        /// <summary>
        /// Lista de tipos de cartas
        /// </summary>
        private List<CardInfo> cardList;

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public Guid Id { get { return id; } }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Gets the blueprint identifier.
        /// </summary>
        /// <value>The blueprint identifier.</value>
        public Guid BlueprintId { get { return blueprintId; } }

        /// <summary>
        /// Gets the card list.
        /// </summary>
        /// <value>The card list.</value>
        public List<CardInfo> CardList { get { return cardList; } }

		/// <summary>
		/// Used in Viewer for sorting; has no bearing on serialization.
		/// </summary>
		/// <value>Indicates an overriden order, when card sets with the same name are added twice in a session.</value>
		public int HintOrderIndex { get; set; }

        /// <summary>
        /// The card list is kept by reference, and CardList hands it out for direct changes.
        /// </summary>
        public CardSet(string name, Guid id, Guid blueprintId, List<CardInfo> cardList)
        {
            this.id = id;
            this.name = name;
            this.blueprintId = blueprintId;
            this.cardList = cardList;
        }

        /// <summary>
        /// Makes a set with a new Id and an empty card list.
        /// </summary>
        public CardSet(string name, Guid blueprintId)
            : this(name, Guid.NewGuid(), blueprintId, new List<CardInfo>()) { }
    }
}
