using CardCreator.Services;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace CardCreator.Logic
{
	/// <summary>
	/// Stores information about a recent project.
	/// </summary>
	public class RecentProjectData : IEquatable<RecentProjectData>
	{
		/// <summary>
		/// Path of the project.
		/// </summary>
		public string Path { get; set; }

		/// <summary>
		/// Date in which the project was saves UTC format.
		/// </summary>
		public DateTime Date { get; set; }

		/// <summary>
		/// Two entries are equal when their paths match; the date is ignored, so an older and a
		/// newer entry for one project count as the same.
		/// </summary>
		public bool Equals(RecentProjectData other)
		{
			return other != null && this.Path == other.Path;
		}
	}

	/// <summary>
	/// Keeps track of the last <see cref="RecentProjectsManager.MAX_LENGTH"/> opended projects.
	/// </summary>
	public class RecentProjectsManager
	{
		/// <summary>
		/// List of the recent projects data.
		/// </summary>
		public List<RecentProjectData> Projects { get; private set; }

		/// <summary>
		/// Id used to store this in the database.
		/// </summary>
		private const string RECENT_PROJECTS_ID = "recentProjectsId";

		/// <summary>
		/// Max number of projects stored.
		/// </summary>
		private const int MAX_LENGTH = 10;

		/// <summary>
		/// Reference to the <see cref="Services.DataBase"/> service.
		/// </summary>
		private DataBase dataBase;

		public RecentProjectsManager()
		{
			this.dataBase = Atto.Core.Get<DataBase>();
			this.Projects = new List<RecentProjectData>();

			//Saves data when quitting
			Application.quitting += this.Save;

			Load();
		}

		/// <summary>
		/// Loads the list from the database.
		/// </summary>
		public void Load()
		{
			this.Projects.Clear();
			// The loaded array is cut to MAX_LENGTH before missing files are filtered out, so 12
			// stored entries with 3 missing files among the first 10 leave only 7.
			this.dataBase.Load<RecentProjectData[]>(RECENT_PROJECTS_ID, null).Done(projects =>
			{
				//Checks that the file exists, and adds it to the project list.
				for (int i = 0, len = Mathf.Min(projects.Length, MAX_LENGTH); i < len; i++)
				{
					RecentProjectData project = projects[i];

					// Entries whose project file has been deleted or moved since the last session
					// are dropped here and are not written back on the next save.
					if (File.Exists(project.Path))
					{
						//Add it to the list
						this.Projects.Add(project);
					}
				}

				//Sorts entries.
				this.Projects.Sort((p1, p2) => -p1.Date.CompareTo(p2.Date));
			});
		}

		/// <summary>
		/// Saves the list to the database.
		/// </summary>
		public void Save()
		{
			// Pruning before saving keeps entries for projects deleted during this session out of
			// the stored list.
			this.RemoveUnexintingProjects();
			this.dataBase.Save<List<RecentProjectData>>(RECENT_PROJECTS_ID, this.Projects);
		}

		/// <summary>
		/// Adds or updates a project.
		/// </summary>
		/// <param name="path">Relative or Full path to the project.</param>
		public void AddOrUpdateProject(string path)
		{
			//Checks if the project is already stored, in that case the existing one is removed.
			RecentProjectData existingProject = this.Projects.Find(p => p.Path == path);

			// An existing entry is moved rather than duplicated, so the list never grows when the
			// project is already present.
			if(existingProject != null)
			{
				this.Projects.Remove(existingProject);
			}
			else
			{
				//Creates new entry
				existingProject = new RecentProjectData() { Path = path };

				//Removes the last entry if necessary.
				if(this.Projects.Count >= MAX_LENGTH)
				{
					// The list is kept newest-first, so the last item is the oldest; removing it
					// keeps the count at MAX_LENGTH after the insert below.
					this.Projects.RemoveAt(this.Projects.Count - 1);
				}
			}

			//Sets date and adds to the front of the list.
			existingProject.Date = DateTime.UtcNow;
			// Inserting at index 0 keeps the list in descending date order without a re-sort.
			this.Projects.Insert(0, existingProject);
		}

		/// <summary>
		/// Removes projects that no longer exist.
		/// </summary>
		public void RemoveUnexintingProjects()
		{
			//Iterates backwards to avoid mixing up the indices when removing.
			for (int i = this.Projects.Count - 1; i >= 0; i--)
			{
				if (!File.Exists(this.Projects[i].Path))
				{
					this.Projects.RemoveAt(i);
				}
			}
		}
	}
}
