/*
 * Base for the output settings panels that share one OutputScreenView controller. Enabling runs
 * the entry and dirty marking of OutputViewComponent, then the subclass's UI subscriptions.
 * Disabling removes those subscriptions.
 */
using UnityEngine;

namespace CardCreator.UI {
	public class OutputPanelView : OutputViewComponent {
		[Header("References")]
		[SerializeField]
		protected OutputScreenView controller;

		public virtual OutputScreenView Controller { get { return controller; } set { controller = value; } }

		#region Unity Methods

		protected override void OnEnable() {
			base.OnEnable();
			SubscribeUIEvents();
		}

		protected override void OnDisable() {
			UnsubscribeUIEvents();
		}

		#endregion

		#region Protected Methods

		protected virtual void SubscribeUIEvents() {}
		protected virtual void UnsubscribeUIEvents() {}

		#endregion
	}
}
