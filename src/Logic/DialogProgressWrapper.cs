/*
 * Drives a dialog's progress indicator and maps a sub-task's 0–1 progress into the slice of the
 * bar set by SetProgressLimits.
 */
using MaterialUI;
using UnityEngine;

namespace CardCreator.Logic
{
    public class DialogProgressWrapper
    {
		public DialogProgress Dialog { get; private set; }
		public Vector2 ProgressLimits { get; private set; }

		public DialogProgressWrapper(DialogProgress dialog)
		{
			Dialog = dialog;
			ProgressLimits = new Vector2(0f, 1f);
		}

		public void SetProgress(float progress, bool animated = true)
		{
			Dialog.progressIndicator.SetProgress(progress, animated);
		}

		public void SetSubprogress(float subprogress)
		{
			// Limits 0.5–0.75 with subprogress 0.5 give 0.625; Mathf.Lerp clamps subprogress to
			// 0–1.
			var progress = Mathf.Lerp(ProgressLimits.x, ProgressLimits.y, subprogress);
			SetProgress(progress, false);
		}

		public void SetProgressLimits(float min, float max)
		{
			ProgressLimits = new Vector2(min, max);
		}
    }
}
