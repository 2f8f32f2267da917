using CardCreator.Logic;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CardCreator.UI
{
	/// <summary>
	/// Builds one slot per project, in list order, under the container.
	/// </summary>
	public class RecentProjectsListController : MonoBehaviour
	{
		#region Fields

		[Header("Prefabs")]
		[SerializeField] private RecentProjectSlot recentProjectSlotPrefab;

		[Header("References")]
		[SerializeField] private RectTransform recentProjectsContainer; 

		#endregion

		//===========================================================================

		/// <summary>
		/// Initializes the specified projects.
		/// </summary>
		/// <param name="projects">The projects.</param>
		/// <param name="onProjectSelected">The on project selected.</param>
		public void Initialize(List<RecentProjectData> projects, Action<RecentProjectData> onProjectSelected)
		{
			projects.ForEach(p => AddProject(p, onProjectSelected));
		}

		/// <summary>
		/// Adds the project.
		/// </summary>
		/// <param name="projectData">The project path.</param>
		/// <param name="onProjectSelected">The on project selected.</param>
		private void AddProject(RecentProjectData projectData, Action<RecentProjectData> onProjectSelected)
		{
			RecentProjectSlot slot = Instantiate(recentProjectSlotPrefab);
			// worldPositionStays false lets the slot take the container's layout, not keep its
			// world position.
			slot.transform.SetParent(recentProjectsContainer, false);
			slot.Initialize(projectData, onProjectSelected);
		}
	}
}
