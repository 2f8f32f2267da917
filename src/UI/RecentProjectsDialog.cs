/*
 * Dialog that lists recent projects and hands the chosen project's path back to the caller. Awake
 * fetches the shared RecentProjectsManager and wires the close button, so Initialize must run
 * after Awake. Initialize calls RemoveUnexintingProjects and then shows either the empty-state
 * text or the list, and choosing a row passes the path to the stored callback and hides the
 * dialog.
 */
using CardCreator.Logic;
using MaterialUI;
using System;
using UnityEngine;

namespace CardCreator.UI
{
	public class RecentProjectsDialog : StackableDialog
	{
		#region Fields

		[SerializeField] private RecentProjectsListController recentProjectsListController;
		[SerializeField] private MaterialUI.MaterialButton closeButton;
		[SerializeField] private UnityEngine.UI.Text emptyText;

		private RecentProjectsManager recentProjectsManager;

		private Action<string> onProjectSelected;

		#endregion

		//=========================================================================

		void Awake()
		{
			recentProjectsManager = Atto.Core.Get<RecentProjectsManager>();
			SubscribeListeners();
		}

		//=========================================================================

		/// <summary>
		/// Initializes the specified on project selected.
		/// </summary>
		/// <param name="onProjectSelected">The on project selected.</param>
		public void Initialize(Action<string> onProjectSelected)
		{
			this.onProjectSelected = onProjectSelected;

			// This runs before the count check, so the choice between the empty text and the list
			// is made on the list as it stands after this call.
			recentProjectsManager.RemoveUnexintingProjects();

			if (recentProjectsManager.Projects.Count == 0)
			{
				emptyText.gameObject.SetActive(true);
			}
			else
			{
				emptyText.gameObject.SetActive(false);
				recentProjectsListController.Initialize(recentProjectsManager.Projects, OnProjectSelected);
			}
		}

		private void SubscribeListeners()
		{
			closeButton.buttonObject.onClick.AddListener(OnCloseButtonClicked);
		}

		private void OnCloseButtonClicked() => Hide();

		private void OnProjectSelected(RecentProjectData project)
		{
			// The path is passed before Hide, so the caller receives the selection while the
			// dialog is still open.
			onProjectSelected.InvokeIfNotNull(project.Path);
			Hide();
		}
	}
}
