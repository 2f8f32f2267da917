using DG.Tweening;
using MaterialUI;
using System;
using UnityEngine;

namespace CardCreator.UI
{
	/// <summary>
	/// A dialog that can fade out while another one is shown over it, and that comes back when that
	/// one is dismissed.
	/// </summary>
	public class StackableDialog : MaterialDialog
	{
		#region Fields

		protected Action onDismissiveClicked;
		private MaterialDialog topDialog;

		#endregion

		#region Functions

		/// <summary>
		/// Called when [background click].
		/// </summary>
		public override void OnBackgroundClick()
		{
			// While a dialog is stacked on top, a background click closes only that dialog and
			// brings this one back.
			if (topDialog != null)
			{
				topDialog.Hide();
				topDialog = null;
				ShowDialog();
			}
			else
			{
				base.OnBackgroundClick();
				if(onDismissiveClicked != null)
				{
					onDismissiveClicked();
				}
			}
		}

		/// <summary>
		/// Stacks the other dialog.
		/// </summary>
		/// <param name="dialog">The dialog.</param>
		protected void StackOtherDialog(MaterialDialog dialog)
		{
			topDialog = dialog;
			HideDialog();
		}

		/// <summary>
		/// Restores the dialog.
		/// </summary>
		protected void RestoreDialog()
		{
			topDialog = null;
			ShowDialog();
		}

		/// <summary>
		/// Hides the dialog.
		/// </summary>
		private void HideDialog()
		{
			// Any running fade is stopped first so that a fade-in and a fade-out never run
			// together. Raycasts are off at once, so a fading dialog takes no clicks.
			DG.Tweening.DOTween.Kill(canvasGroup);
			canvasGroup.blocksRaycasts = false;
			canvasGroup.DOFade(0, 0.3f);
		}

		/// <summary>
		/// Shows the dialog.
		/// </summary>
		private void ShowDialog()
		{
			DG.Tweening.DOTween.Kill(canvasGroup);

			// Clicks come back only once the fade-in has finished.
			canvasGroup.DOFade(1, 0.3f)
			.OnComplete(() => this.canvasGroup.blocksRaycasts = true);
		}

		#endregion
	}

}
