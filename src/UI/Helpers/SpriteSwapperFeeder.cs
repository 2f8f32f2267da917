/*
 * Pushes the 1x, 2x and 4x sprites of a data object into the SpriteSwapper on the same object and
 * remembers the last data given. The swapper is looked up lazily, so feeding works even before
 * Awake has run.
 */
namespace CardCreator.UI.Helpers {
	using Definitions;
	using UnityEngine;
	using MaterialUI;


	[RequireComponent(typeof(SpriteSwapper))]
	public class SpriteSwapperFeeder:MonoBehaviour {
		private SpriteSwapper swapper;
		private SpriteSwapperData currentData;

		public SpriteSwapperData CurrentData
		{
			get
			{
				return this.currentData;
			}
		}

		#region unity events

		protected void Awake() {
			GetSwapper();
		}

		#endregion


		#region public interface

		public void FeedSwapper(SpriteSwapperData data) {
			currentData = data;
			GetSwapper();

			swapper.sprite1X = data.Sprite1x;
			swapper.sprite2X = data.Sprite2x;
			swapper.sprite4X = data.Sprite4x;
		}

		#endregion


		#region protected methods

		protected SpriteSwapper GetSwapper() {
			if (swapper == null) {
				swapper = GetComponent<SpriteSwapper>();
			}
			return swapper;
		}

		#endregion
	}
}
