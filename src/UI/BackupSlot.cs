/*
 * Shows one backup as a clickable row: the type image is tinted and the label says Latest or
 * Backup depending on IsLatest, followed by the backup's local timestamp, and a click reports that
 * backup through the given callback.
 */
using I2.Loc;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace CardCreator.UI
{
	public class BackupSlot : MonoBehaviour
	{
		#region Fields

		[SerializeField] private Color currentColor;
		[SerializeField] private Color backupColor;
		[SerializeField] private Text dateText;
		[SerializeField] private MaterialUI.MaterialButton selectButton;
		[SerializeField] private Image typeImage;

		#endregion

		//===========================================================

		/// <summary>
		/// Initializes the specified backup.
		/// </summary>
		/// <param name="backup">The backup.</param>
		/// <param name="onSelected">The on selected.</param>
		public void Initialize(Logic.BackupData backup, Action<Logic.BackupData> onSelected)
		{
			// The listener is added on every call and never removed, so Initialize is meant to run
			// once per slot; a second call would make one click invoke the callback twice.
			selectButton.buttonObject.onClick.AddListener(() => onSelected(backup));

			typeImage.color = backup.IsLatest ? currentColor : backupColor;
			string time = backup.IsLatest ? ScriptLocalization.Collection.Latest : ScriptLocalization.Collection.Backup;
			// The stored date is converted to local time and formatted as year/month/day, then
			// 24-hour time with seconds.
			dateText.text = $"{time} - {backup.Date.ToLocalTime():yyyy/MM/dd - HH:mm:ss}";
		}
	}
}
