/*
 * Puts the object last among its siblings, so UI draws it on top.
 */
namespace CardCreator.UI.Helpers {
	using UnityEngine;


	public class BringToFront:MonoBehaviour {
		public void ToFront() {
			transform.SetAsLastSibling();
		}
	}
}
