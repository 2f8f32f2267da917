using System;
using UnityEngine;

namespace CardCreator.UI
{
	/// <summary>
	/// Builds one slot per backup; a null array adds nothing.
	/// </summary>
	public class BackupListController : MonoBehaviour
	{
		#region Fields

		[Header("Prefabs")]
		[SerializeField] private BackupSlot backupSlotPrefab;

		[Header("References")]
		[SerializeField] private RectTransform backupsContainer;

		#endregion

		//========================================================================

		/// <summary>
		/// Initializes the specified backups.
		/// </summary>
		/// <param name="backups">The backups.</param>
		/// <param name="onBackupSelected">The on backup selected.</param>
		public void Initialize(Logic.BackupData[] backups, Action<Logic.BackupData> onBackupSelected)
		{
			if (backups != null)
			{
				Array.ForEach(backups, b => AddBackup(b, onBackupSelected));
			}
		}

		/// <summary>
		/// Adds the backup.
		/// </summary>
		/// <param name="backup">The backup to add.</param>
		/// <param name="onBackupSelected">The on backup selected.</param>
		private void AddBackup(Logic.BackupData backup, Action<Logic.BackupData> onBackupSelected)
		{
			BackupSlot slot = Instantiate(backupSlotPrefab);
			// worldPositionStays false makes the slot follow the container's layout.
			slot.transform.SetParent(backupsContainer, false);
			slot.Initialize(backup, onBackupSelected);
		}
	}
}
