/*
 * Read-only holder for a picked icon and its primary and secondary colours, all fixed at
 * construction.
 */
namespace CardCreator.UI.Dialogs {
	using MaterialUI;
	using UnityEngine;


	public class IconPickerResult {
		public VectorImageData Icon {
			get;
			private set;
		}
		public Color PrimaryColor {
			get;
			private set;
		}
		public Color SecondaryColor {
			get;
			private set;
		}

		public IconPickerResult(VectorImageData icon,Color primaryColor,Color secondaryColor) {
			this.Icon = icon;
			this.PrimaryColor = primaryColor;
			this.SecondaryColor = secondaryColor;
		}
	}
}
