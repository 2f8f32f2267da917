using CardCreator.Services;
using Ionic.Zip;
using I2.Loc;
using MaterialUI;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine;

namespace CardCreator.Logic
{
	public class BackupData
	{
		public string Path { get; private set; }
		public bool IsLatest { get; private set; }
		public DateTime Date { get; private set; }

		public BackupData(string path, bool isCurrent, DateTime date)
		{
			this.Path = path;
			this.IsLatest = isCurrent;
			this.Date = date;
		}

		/// <summary>
		/// This compares against a RecentProjectData path, not another backup.
		/// </summary>
		public bool Equals(RecentProjectData other)
		{
			return other != null && this.Path == other.Path;
		}
	}

	/// <summary>
	/// Contains methods to backup or restore project data.
	/// </summary>
	public class BackupManager
	{
		private InterfaceManager interfaceManager;
		public bool IsBackupActive { get; private set; }

		public BackupManager()
		{
			this.interfaceManager = Atto.Core.Get<InterfaceManager>();
			this.Clear();
		}

		/// <summary>
		/// Loads a backup, into the program (not into the project)
		/// </summary>
		/// <param name="backup"></param>
		public void LoadBackup(BackupData backup)
		{
			//Gets manager
			ProjectManager projectManager = Atto.Core.Get<ProjectManager>();

			//Asks for confirmation if a project is already open, and the project is unsaved.
			if (projectManager.SavePending)
			{
				// Accepting first stores the unsaved in-memory work as a backup, so restoring does
				// not discard it; cancelling reopens the restore dialog.
				DialogManager.ShowAlert(ScriptLocalization.Collection.RestoreBackupBody, () =>
				{
					//Saves backup on top of unsaved work.
					projectManager.SaveCurrentMemoryBackup();

					//Restores it
					this.RestoreBackup(backup);
				}, ScriptLocalization.Common.Accept, ScriptLocalization.Collection.RestoreBackupTitle, null, () =>
				{
					//Goes back to the menu
					this.interfaceManager.OpenRestoreBackupDialog();

				}, ScriptLocalization.Common.Cancel);
			}
			else
			{
				//Restores it
				this.RestoreBackup(backup);
			}
		}

		/// <summary>
		/// Get a list of the paths of backups available.
		/// </summary>
		/// <returns></returns>
		public BackupData[] GetBackups()
		{
			ProjectManager projectManager = Atto.Core.Get<ProjectManager>();
			List<BackupData> data = new List<BackupData>();

			//Only if the project is not a memory project.
			if (projectManager.CurrentSaveFile != null)
			{
				//Gets latest - current
				BackupData latest = this.GetLatest();

				// The current project always comes first in the list, ahead of the zip backups in
				// the backups folder.
				if (latest != null)
				{
					data.Add(latest);
				}

				//Loads all older backups from the folder.
				string backupsFolder = projectManager.GetBackupsFolder();

				//Loads files
				if (Directory.Exists(backupsFolder))
				{
					// Older backups are ordered newest first by file write time in UTC, which
					// matches the UTC date of the latest entry.
					data.AddRange(Directory.GetFiles(backupsFolder, "*.zip")
						.Select(p => new BackupData(p, false, File.GetLastWriteTimeUtc(p)))
						.OrderByDescending(b => b.Date));
				}
			}

			return data.ToArray();
		}

		public void Clear()
		{
			this.IsBackupActive = false;
		}

		private BackupData GetLatest()
		{
			ProjectManager projectManager = Atto.Core.Get<ProjectManager>();
			BackupData latest = null;

			//Only if the project is not a memory project.
			if (projectManager.CurrentSaveFile != null)
			{
				string path = projectManager.CurrentSaveFile.FullName;
				DateTime date;

				// A missing or unreadable project.json, or a missing date field, falls back to the
				// current time instead of failing the listing.
				try
				{
					//Gets date from project.json
					JObject jobject = JObject.Parse(File.ReadAllText(projectManager.CurrentSaveFile.Directory.FullName + "/data/project.json"));
					date = jobject.GetDate("last_modification_date_unix");
				}
				catch
				{
					date = DateTime.UtcNow;
				}

				latest = new BackupData(path, true, date);
			}

			return latest;
		}

		/// <summary>
		/// Restores a backup, loads the backup in the program.
		/// </summary>
		/// <param name="backup"></param>
		private void RestoreBackup(BackupData backup)
		{
			ProjectManager projectManager = Atto.Core.Get<ProjectManager>();

			Debug.Log("Restore Backup: " + backup.Path);

			// Loading the latest entry reopens the real project and clears the backup flag; any
			// other entry loads a backup and sets it, so IsBackupActive shows whether a zip backup
			// is open.
			if (backup.IsLatest)
			{
				//Loads normal project
				projectManager.LoadProject(backup.Path);
				this.IsBackupActive = false;
			}
			else
			{
				//Loads backup
				projectManager.LoadBackup(backup.Path);
				this.IsBackupActive = true;
			}
		}
	}
}
