/*
 * Batches redraws: SetDirty raises a flag, and the next Update runs Refresh once and then clears
 * it, so a SetDirty call made during Refresh is lost.
 */
using UnityEngine;

namespace CardCreator.UI {
	public class OutputViewComponent : MonoBehaviour {

		public bool IsDirty { get; private set; }

		#region Unity Methods

		protected virtual void OnEnable() {
			OnEntry();
			SetDirty();
		}

		protected virtual void OnDisable() {

		}

		protected virtual void Update() {
			if (IsDirty) {
				Refresh();
				IsDirty = false;
			}
		}

		protected virtual void OnEntry() {

		}

		public virtual void Refresh() {

		}

		public void SetDirty() {
			IsDirty = true;
		}
		#endregion
	}
}
