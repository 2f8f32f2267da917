using System;
using System.Collections.Generic;

namespace CardCreator.Models
{
	/// <summary>
	/// Represents a CardInfo's individual overrides of its CardFormat's card's FormatLayer
	/// </summary>
	public class CardLayer : ILayer
	{
		/// <summary>
		/// Panels is the list given to the constructor, kept by reference.
		/// </summary>
		private Guid id;
		private Guid formatLayerId;
		private List<CardPanel> panels;

		/// <summary>
		/// Gets the identifier.
		/// </summary>
		/// <value>The identifier.</value>
		public Guid Id
		{
			get
			{
				return id;
			}
		}

		/// <summary>
		/// Gets the format layer identifier.
		/// </summary>
		/// <value>The format layer identifier.</value>
		public Guid FormatLayerId
		{
			get
			{
				return formatLayerId;
			}
		}

		/// <summary>
		/// Gets the panels.
		/// </summary>
		/// <value>The panels.</value>
		public List<CardPanel> Panels
		{
			get
			{
				return panels;
			}			
		}
		
		public CardLayer(Guid id, Guid formatLayerId, List<CardPanel> panels)
		{
			this.id = id;
			this.formatLayerId = formatLayerId;
			this.panels = panels;
		}

		public CardLayer(Guid formatLayerId)
			: this (Guid.NewGuid(), formatLayerId, new List<CardPanel>()) { }


		#region Functions
	 
		/// <summary>
		/// Finds a CardPanel by predicate
		/// </summary>
		/// <param name="match">Matc</param>
		/// <returns>The panel.</returns>
		public CardPanel FindPanel(Predicate<CardPanel> match)
		{
			// Returns the first match, or null if no panel matches.
			return panels.Find(match);
		}

		/// <summary>
		/// Finds a CardPanel by its Id.
		/// </summary>
		/// <param name="panelId">Panel identifier.</param>
		/// <returns>The panel.</returns>
		public CardPanel FindPanel(Guid panelId)
		{
			return FindPanel(x => x.Id == panelId);
		}

		#endregion
	}
}
