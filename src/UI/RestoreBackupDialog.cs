/*
 * Dialog that lists the backups reported by BackupManager and restores the one the user picks.
 * Awake fetches the manager and wires the close button, so Initialize must run after Awake.
 * Initialize either shows the empty-state text or fills the list, and a selection hides the dialog
 * and then loads that backup.
 */
using Atto;
using CardCreator.Logic;
using UnityEngine;

namespace CardCreator.UI
{
	public class RestoreBackupDialog : StackableDialog
	{
		#region Fields

		[SerializeField] private BackupListController backupsListController;
		[SerializeField] private MaterialUI.MaterialButton closeButton;
		[SerializeField] private UnityEngine.UI.Text emptyText;

		private BackupManager backupManager;

		#endregion

		//=================================================================

		void Awake()
		{
			backupManager = Core.Get<BackupManager>();
			SubscribeListeners();
		}

		//=================================================================

		/// <summary>
		/// Initializes this control call after awakening.
		/// </summary>
		public void Initialize()
		{
			Logic.BackupData[] backups = backupManager.GetBackups();

			// With no backups the list controller is never initialized, so no rows are created and
			// only the empty text is shown.
			if (backups.Length == 0)
			{
				emptyText.gameObject.SetActive(true);
			}
			else
			{
				emptyText.gameObject.SetActive(false);
				backupsListController.Initialize(backups, OnBackupSelected);
			}
		}

		private void SubscribeListeners() => closeButton.buttonObject.onClick.AddListener(Hide);

		private void OnBackupSelected(Logic.BackupData backup)
		{
			// The dialog is hidden first, and LoadBackup runs afterwards.
			Hide();
			backupManager.LoadBackup(backup);
		}
	}
}
