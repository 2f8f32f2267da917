/*
 * Shows a recent project as one line of local date and path, and fits that line to its box by
 * cutting characters from the left and padding with dots, so the end of the path stays visible.
 * Awake caches the RectTransform, Initialize builds the text and fits it, and Update fits it again
 * whenever the rect's size or position changes.
 */
using CardCreator.Logic;
using UnityEngine;
using UnityEngine.UI;

namespace CardCreator.UI
{
	public class RecentProjectSlot : MonoBehaviour
	{
		#region Fields

		[SerializeField] private Text infoText;
		[SerializeField] private MaterialUI.MaterialButton selectButton;

		private string info;
		private RectTransform rectTransform;
		private Rect lastRect;

		#endregion

		//================================================================================

		void Awake()
		{
			// Initialize and Update both read this cached rect, so they depend on Awake having run
			// first.
			rectTransform = GetComponent<RectTransform>();
		}

		//================================================================================

		/// <summary>
		/// Initializes the specified project.
		/// </summary>
		/// <param name="project">The project.</param>
		/// <param name="onSelected">The on selected.</param>
		public void Initialize(RecentProjectData project, System.Action<RecentProjectData> onSelected)
		{
			selectButton.buttonObject.onClick.AddListener(() => onSelected(project));

			// The full, unshortened text is kept so every refit starts from the original, not from
			// a previously truncated string.
			info = $"{project.Date.ToLocalTime():yyyy/MM/dd} - {project.Path}";
			infoText.text = info;
			ResizePathText();
			lastRect = rectTransform.rect;
		}

		/// <summary>
		/// Update this instance.
		/// </summary>
		void Update()
		{
			// The rect is polled every frame, and the text is measured again only when it differs
			// from the last fitted rect.
			if (rectTransform.rect != lastRect)
			{
				ResizePathText();
				lastRect = rectTransform.rect;
			}
		}

		/// <summary>
		/// Resizes the path text.
		/// </summary>
		private void ResizePathText()
		{
			// Non-breaking spaces keep the generator from wrapping the line at spaces, so
			// characterCountVisible reflects how much of the single line fits.
			string modifiedInfo = info.Replace(' ', '\u00A0');
			TextGenerator textGen = new TextGenerator();
			TextGenerationSettings tGenSettings = infoText.GetGenerationSettings(infoText.rectTransform.rect.size);
			textGen.Populate(modifiedInfo, tGenSettings);
			int characterCount = textGen.characterCountVisible;
			if (info.Length > characterCount)
			{
				// If fewer than three characters fit, the dots shrink to match; with two visible
				// characters the kept substring is empty and the result is "..".
				int ellipsisSize = Mathf.Min(3, characterCount);
				// Example: 40 characters with 20 visible gives a start of 40 - 20 + 3 = 23 and a
				// length of 17, so the last 17 characters are kept and padded on the left to "..."
				// plus those 17.
				modifiedInfo = modifiedInfo.Substring(info.Length - characterCount + ellipsisSize, characterCount - ellipsisSize)
					.PadLeft(characterCount, '.');
			}
			infoText.text = modifiedInfo;
		}
	}
}
