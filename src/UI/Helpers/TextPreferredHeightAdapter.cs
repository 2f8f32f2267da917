namespace CardCreator.UI.Helpers {
	using UnityEngine;
	using UnityEngine.UI;
	using MaterialUI;


	/// <summary>
	/// This component serves to as a hot-fix the built-in Unity problem about the migration of the <see cref="Text"/> component from a 
	/// predefined RectTransform size to an in-Layout RectTransform size. Simply put, when Unity calculates the height of the text inside
	/// a text component, given a predefined size it will take the width of it, based on the alignment and other settings calculate and 
	/// the entire height of given text with those settings. When we use a text component inside a layout (say <see cref="VerticalLayoutGroup"/>)
	/// without a given size, it calculates the given text height by not taking in consideration the with of the <see cref="Text"/> component
	/// itself, because at the moment when it calculates, the width of it sometimes is 0. So it only takes the RAW text height, thing that of course
	/// is not always right.
	/// 
	/// To avoid this, a <see cref="LayoutElement"/> component is required, and a <see cref="Text"/> component must exist in the same <see cref="GameObject"/>.
	/// This adapted takes care of setting the preffered height of the layout.
	/// </summary>
	[RequireComponent(typeof(LayoutElement))]
	public class TextPreferredHeightAdapter:MonoBehaviour {
		#region editor fields

		[SerializeField]
		protected Text inputText;

		#endregion
		#region protected fields

		protected LayoutElement layout;
		protected MaterialUIScaler materialUIScaler;

		private bool dirty;
		private string lastText;

		#endregion


		#region unityu events

		/// <summary>
		/// The scaler is looked up once; if none is found, every height measurement logs an error
		/// and returns 0.
		/// </summary>
		protected void Awake() {
			layout = GetComponent<LayoutElement>();
			materialUIScaler = MaterialUIScaler.GetRootScaler(transform);
		}

		protected void Start() {
			RefreshIfDirty();
		}

		protected void Update() {
			RefreshIfDirty();
		}

		#endregion


		#region public interface

		public void OnTextChange(string text) {
			UpdateHeight(text,false);
		}

		/// <summary>
		/// The height is applied only when the object is active and the text rect has a positive
		/// width, or when forced; otherwise it is marked dirty and the component stays enabled so
		/// Update can retry.
		/// </summary>
		public void UpdateHeight(string text,bool forceUpdate = false) {
			if ((this.gameObject.activeInHierarchy && IsValidRectWidth(inputText.rectTransform.rect.width)) || forceUpdate) {
				// The component disables itself after a successful update, so a per-frame Update
				// cost is paid only while a refresh is pending.
				layout.preferredHeight = GetTextHeight(text) + 8; // add 8 dp padding
				// we're done updating, no need for this component to run
				enabled = false;
			} else {
				// the rect of our text component hasn't been initialized yet
				// we need to run until then to update
				dirty = true;
				// Re-enabling is needed because an earlier successful update may have turned the
				// component off, and then Update would never retry.
				enabled = true;
			}

			// save
			lastText = text;
		}

		public void UpdateHeight(bool forceUpdate = false) {
			UpdateHeight(lastText,forceUpdate);
		}

		#endregion


		#region private methods

		/// <summary>
		/// dirty is cleared before the call, so a retry that fails again sets it anew and Update
		/// retries on the next frame.
		/// </summary>
		private void RefreshIfDirty() {
			if (dirty) {
				dirty = false;
				UpdateHeight(lastText);
			}
		}

		private bool IsValidRectWidth(float rectWidth) {
			return rectWidth > 0;
		}

		private float GetTextHeight(string text) {
			string strText = text;
			// Width is fixed to the rect and height left unbounded, so the generator wraps the
			// text and reports its full height.
			Vector2 worldCorners = new Vector2(inputText.rectTransform.rect.width,float.MaxValue);
			TextGenerator tg = inputText.cachedTextGeneratorForLayout;
			TextGenerationSettings tgs = inputText.GetGenerationSettings(worldCorners);
			if (materialUIScaler == null) {
				Debug.LogError("Must have a MaterialUIScaler atached to root canvas");
				return 0;
			}
			// The generator measures in scaled pixels; dividing by the scale factor gives layout
			// units, so 96 at a scale factor of 2 becomes 48.
			return tg.GetPreferredHeight(strText,tgs) / materialUIScaler.scaleFactor;
		}

		#endregion
	}
}
