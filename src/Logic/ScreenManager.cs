using CardCreator.Events;
using CardCreator.UI;
using CardCreator.UnityEvents;
using DG.Tweening;
using I2.Loc;
using MaterialUI;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace CardCreator.Logic
{
	public class ScreenHistoryEntry
	{
		public ScreenController Screen { get; private set; }
		public ScreenSettings Settings { get; private set; }

		public ScreenHistoryEntry(ScreenController controller, ScreenSettings settings)
		{
			this.Screen = controller;
			this.Settings = settings;
		}
	}

	/// <summary>
	/// Handles transitions between screens and some screen-related logic.
	/// </summary>
	public class ScreenManager
	{
		private static readonly string ScreenBackgroundColorTweenId = "screenBackgroundColorTweenId";

		private EventSystem events;
		private MaterialAppBar appBar;
		private ScreenView screenView;
		private Dictionary<ScreenType, ScreenController> screens;
		private Stack<ScreenHistoryEntry> screenHistory;
		private ProjectManager projectManager;

		/// <summary>
		/// References to the <see cref="EventSystem"/> of this class.
		/// </summary>
		public EventSystem Events
		{
			get
			{
				return this.events;
			}
		}

		public ScreenManager()
		{
			this.events = new EventSystem();
			this.appBar = GameObject.FindObjectOfType<MaterialAppBar>();
			this.screenView = GameObject.FindObjectOfType<ScreenView>();
			this.screens = new Dictionary<ScreenType, ScreenController>();
			this.PopulateScreensDictionary();
			this.screenHistory = new Stack<ScreenHistoryEntry>();
			this.projectManager = Atto.Core.Get<ProjectManager>();
			this.SubscribeListeners();

		}

		/// <summary>
		/// Transitions to a given screen.
		/// If the screen type is not found a warning is printed.
		/// </summary>
		/// <param name="screenType"></param>
		public void ShowScreen(ScreenType screenType)
		{
			ScreenController screen;
			if (this.screens.TryGetValue(screenType, out screen))
			{
				ScreenType currentScreenType = this.GetCurrentScreenType();

				//Apps settings to the app bar
				this.SetupAppBar(screen);

				//Setup background
				this.SetupBackground(screen);

				//Pushes new screen to the stack
				this.PushScreen(screen);

				//Make transition
				this.screenView.Transition(screen.Screen.screenIndex);

				//Change app bar button
				AppBarController.SetNavIcon(AppBarController.NavButtonType.Back);

				//Triggers changed screen
				this.events.TriggerEvent(new ScreenChangedEvent(currentScreenType, screenType));

			}
			else
			{
				//Not possible
				Debug.LogWarningFormat("{0} screen not found.", screenType);

			}
		}

		/// <summary>
		/// Manualy adds a screen to the history.
		/// </summary>
		/// <param name="screenSettings"></param>
		public void AddCustomScreenToHistory(ScreenSettings screenSettings)
		{
			ScreenType currentScreenType = this.GetCurrentScreenType();

			//Sets buttons
			this.SetActionButtons(screenSettings.ActionButtonPrefabs);

			//Pushes screen to the stack
			this.PushCustomScreen(screenSettings);

			//Change app bar button
			AppBarController.SetNavIcon(AppBarController.NavButtonType.Back);

			//Triggers changed screen
			this.events.TriggerEvent(new ScreenChangedEvent(currentScreenType, ScreenType.Custom));
		}

		/// <summary>
		/// Goes back to the last screen, removes it from the queue.
		/// </summary>
		public void Back()
		{
			// The bottom entry is never popped, so at least one screen always stays in the
			// history.
			if(this.screenHistory.Count > 1)
			{
				//Removes current screen
				ScreenHistoryEntry lastScreenController = this.screenHistory.Pop();

				//Previuous screen
				ScreenHistoryEntry screenController = this.screenHistory.Peek();

				// Custom entries have no controller, so only their settings are applied and no
				// transition or background change happens.
				if (screenController.Screen != null)
				{
					//Sets previous screen
					this.SetupAppBar(screenController.Screen);
					this.SetupBackground(screenController.Screen);
					this.screenView.Transition(screenController.Screen.Screen.screenIndex);
				}
				else
				{
					//Sets previous custom screen
					this.SetScreenSettings(screenController.Settings);
				}

				//Setups nav button
				if(this.screenHistory.Count > 1)
				{
					//Back button
					AppBarController.SetNavIcon(AppBarController.NavButtonType.Back);
				}
				else
				{
					//Menu button
					AppBarController.SetNavIcon(AppBarController.NavButtonType.None);
				}

				//Trigger event - last = current and the current = next
				this.events.TriggerEvent(new ScreenChangedEvent(lastScreenController.Settings.ScreenType, screenController.Settings.ScreenType));
			}
		}

		/// <summary>
		/// Gets the type of the current screen.
		/// </summary>
		/// <returns>Type of the current screen.</returns>
		public ScreenType GetCurrentScreenType()
		{
			// With an empty history this reports ScreenType.None, which is also what the first
			// ScreenChangedEvent carries as its previous type.
			return this.screenHistory.Count > 0 ? this.screenHistory.Peek().Settings.ScreenType : ScreenType.None;
		}

		/// <summary>
		/// The number of screens stored.
		/// </summary>
		/// <returns>Number of screens stored</returns>
		public int GetHistoryCount()
		{
			return this.screenHistory.Count;
		}

		private void OnNavBarButtonClicked(IEventData eventData)
		{
			//Only run if there is a history to go back to.
			if(this.screenHistory.Count > 1)
			{
				//Checks if there is a custom nav button screen.
				ScreenHistoryEntry currentScreen = this.screenHistory.Peek();

				if (currentScreen.Settings.NavButtonAction != null)
				{
					//Runs callback
					currentScreen.Settings.NavButtonAction.Invoke();
				}
				else
				{
					//Back per usual.
					this.Back();
				}
			}
		}

		private void OnMenuOptionSelected(IEventData eventData)
		{
			//Only if there is a screen selected
			if(this.screenHistory.Count > 0)
			{
				// If eventData is not an AppBarMenuOptionSelectedEvent, selectedEvent is null and
				// reading SelectedOption throws once a handler is set.
				AppBarMenuOptionSelectedEvent selectedEvent = eventData as AppBarMenuOptionSelectedEvent;

				//Calls func in the current screen controller.
				ScreenHistoryEntry currentScreen = this.screenHistory.Peek();

				if (currentScreen.Settings.OnOptionSelected != null)
				{
					currentScreen.Settings.OnOptionSelected.Invoke(selectedEvent.SelectedOption);
				}
			}
		}

		private void OnScreenBeginTransitionEvent(int screenIndex)
		{
			//Finds the ScreenController corresponding to the index and triggers a StartTransitionEvent
			ScreenController screenController = this.FindScreen(screenIndex);
			// FindScreen returns null for an unknown index, which would throw here when reading
			// ScreenType.
			this.events.TriggerEvent(new ScreenBeginTransitionEvent(screenController.ScreenType));
		}

		private void OnScreenEndTransitionEvent(int screenIndex)
		{
			//Finds the ScreenController corresponding to the index and triggers a EndTransitionEvent
			ScreenController screenController = this.FindScreen(screenIndex);
			this.events.TriggerEvent(new ScreenEndTransitionEvent(screenController.ScreenType));
		}

		private void PushScreen(ScreenController screen)
		{
			//Creates a seetings that can't be changed.
			UnityEvent navAction = null;
			// The controller's nav action is used only when it has persistent listeners set in the
			// inspector; otherwise it stays null so the nav button falls back to Back.
			if (screen.NavButtonAction.GetPersistentEventCount() > 0)
			{
				navAction = screen.NavButtonAction;
			}

			List<MaterialButton> buttons = screen.IncludedActionButtons;
			OptionDataList options = screen.Settings.MoreOptions;
			List<LocalizedString> localizedOptions = screen.Settings.LocalizedOptions;
			IntEvent optionSelectedEvent = screen.Settings.OnOptionSelected;

			// Each history entry gets its own settings copy, so later changes to the controller's
			// references are not mixed with what is restored on Back.
			ScreenSettings settings = new ScreenSettings(screen.Settings.ScreenType, navAction, buttons, options, localizedOptions, optionSelectedEvent);

			//Creates entry and pushes it.
			ScreenHistoryEntry historyEntry = new ScreenHistoryEntry(screen, settings);
			this.screenHistory.Push(historyEntry);
		}

		private void PushCustomScreen(ScreenSettings screenSettings)
		{
			ScreenHistoryEntry historyEntry = new ScreenHistoryEntry(null, screenSettings);
			this.screenHistory.Push(historyEntry);
		}

		private void SetupAppBar(ScreenController screen)
		{
			//Setup control buttons
			this.SetScreenSettings(screen.Settings);

			//Setup colors
			this.appBar.SetPanelColor(screen.PanelColor);
			this.appBar.SetButtonsGraphicColors(screen.IconsColor, MaterialAppBar.ButtonElement.Nav);
			this.appBar.SetTitleTextColor(screen.TitleTextColor);

			//Setup text
			this.appBar.titleText.text = screen.ScreenName;

			//Setup subtitle
			this.UpdateAppBarSubtitle(screen);
		}

		private void SetupBackground(ScreenController screen)
		{
			//Sets new background color
			DOTween.Kill(ScreenBackgroundColorTweenId);
			// The camera background fades to the screen color over 0.3 seconds.
			DOTween.To(() => Camera.main.backgroundColor, x => Camera.main.backgroundColor = x, screen.BackgroundColor, 0.3f).SetId(ScreenBackgroundColorTweenId);
		}

		private void SetScreenSettings(ScreenSettings settings)
		{
			//Control buttons
			this.SetActionButtons(settings.ActionButtonPrefabs);

			//Menu option buttons
			AppBarController.SetMenuOptions(settings.MoreOptions);
		}

		private void SetActionButtons(List<MaterialButton> buttons)
		{
			//Buttons
			AppBarController.WipeButtons();

			if(buttons != null)
			{
				for (int i = 0; i < buttons.Count; i++)
				{
					//I2 Localization is taken care of by the settings script
					AppBarController.AddActionButton(buttons[i], buttons[i].name);
				}
			}
		}

		private void UpdateAppBarSubtitle(ScreenController screen)
		{
			switch (screen.ScreenType)
			{
				case ScreenType.Custom:
					AppBarController.SetSubtitle("");
					AppBarController.SetSubtitleClickAction(null);
					// Every branch removes the project name listeners, so they only stay active
					// while the Collection screen is shown.
					this.UnsubscribeScreenListeners();
					break;
				case ScreenType.SplitFormat:
					AppBarController.SetSubtitle(Atto.Core.Get<FormatManager>().CardFormat.Name);
					AppBarController.SetSubtitleClickAction(() =>
					{
						Atto.Core.Get<InterfaceManager>().OpenModalWindowPrompt(LocalizationManager.GetTranslation("Blueprint/RenameBlueprint"), LocalizationManager.GetTranslation("Common/Name"), (newName) =>
						{
							// Empty or null names are ignored and the blueprint name stays
							// unchanged.
							if (!string.IsNullOrEmpty(newName))
							{
								Atto.Core.Get<FormatManager>().CardFormat.Name = newName;
								AppBarController.SetSubtitle(Atto.Core.Get<FormatManager>().CardFormat.Name);
							}
						});
					});
					this.UnsubscribeScreenListeners();
					break;
				case ScreenType.Collection:
					AppBarController.SetSubtitle(this.projectManager.Name);
					AppBarController.SetSubtitleClickAction(() =>
					{
						Atto.Core.Get<InterfaceManager>().OpenModalWindowPrompt(LocalizationManager.GetTranslation("Splash/RenameProject"), LocalizationManager.GetTranslation("Common/Name"), (newName) =>
						{
							if (!string.IsNullOrEmpty(newName))
							{
								this.projectManager.Name = newName;
								this.projectManager.Info.Name = newName;
								this.UpdateProjectName();
							}
						});
					});
					// Removing before adding keeps a second visit to the Collection screen from
					// registering the same listeners twice.
					this.UnsubscribeScreenListeners();
					this.SubscribeCollectionListeners();
					this.UpdateProjectName();
					break;
				case ScreenType.Export:
					AppBarController.SetSubtitle("");
					AppBarController.SetSubtitleClickAction(null);
					this.UnsubscribeScreenListeners();
					break;
				default:
					AppBarController.SetSubtitle("");
					AppBarController.SetSubtitleClickAction(null);
					this.UnsubscribeScreenListeners();
					break;
			}
		}

		/// <summary>
		/// Finds a <see cref="ScreenController"/> from a given index
		/// </summary>
		/// <param name="screenIndex">Screen index</param>
		/// <returns>The screen with that index (null otherwise).</returns>
		private ScreenController FindScreen(int screenIndex)
		{
			ScreenController result = null;

			var iterator = this.screens.Values.GetEnumerator();
			while (result == null && iterator.MoveNext())
			{
				if (iterator.Current.Screen.screenIndex == screenIndex)
				{
					result = iterator.Current;
				}
			}

			return result;
		}

		private void PopulateScreensDictionary()
		{
			//Finds all screen controllers in this scene
			ScreenController[] screenControllers = Resources.FindObjectsOfTypeAll<ScreenController>();

			//Populates the dictionary
			for (int i = 0; i < screenControllers.Length; i++)
			{
				// When two controllers share a ScreenType, the one found later replaces the
				// earlier.
				this.screens[screenControllers[i].ScreenType] = screenControllers[i];
			}
		}

		private void SubscribeListeners()
		{
			//Handles Nav bar button clicks
			AppBarController.Events.AddListener(this.OnNavBarButtonClicked, AppBarNavButtonClickedEvent.EVENT_TYPE);

			//Handles menu options
			AppBarController.Events.AddListener(this.OnMenuOptionSelected, AppBarMenuOptionSelectedEvent.EVENT_TYPE);

			//Handles screen transitions events
			this.screenView.onScreenBeginTransition.AddListener(this.OnScreenBeginTransitionEvent);
			this.screenView.onScreenEndTransition.AddListener(this.OnScreenEndTransitionEvent);
		}

		private void SubscribeCollectionListeners()
		{
			// Any save, load or collection change refreshes the subtitle so the card count and
			// unsaved marker stay current.
			Atto.Core.Get<ProjectManager>().Events.AddListener(this.UpdateProjectName, ProjectManagerOnSavePendingChangedEvent.EVENT_TYPE);
			Atto.Core.Get<ProjectManager>().Events.AddListener(this.UpdateProjectName, ProjectManagerOnLoadProjectEvent.EVENT_TYPE);
			Atto.Core.Get<ProjectManager>().Events.AddListener(this.UpdateProjectName, ProjectManagerOnSaveProjectEvent.EVENT_TYPE);
			Atto.Core.Get<CollectionManager>().Events.AddListener(this.UpdateProjectName, CardCollectionNewCardSetEvent.EVENT_TYPE);
			Atto.Core.Get<CollectionManager>().Events.AddListener(this.UpdateProjectName, CardCollectionRemoveCardSetEvent.EVENT_TYPE);
			Atto.Core.Get<CollectionManager>().Events.AddListener(this.UpdateProjectName, CardCollectionAddCardEvent.EVENT_TYPE);
			Atto.Core.Get<CollectionManager>().Events.AddListener(this.UpdateProjectName, CardCollectionRemoveCardEvent.EVENT_TYPE);
			Atto.Core.Get<CollectionManager>().Events.AddListener(this.UpdateProjectName, CardCollectionUpdateAmountEvent.EVENT_TYPE);
		}

		private void UnsubscribeScreenListeners()
		{
			Atto.Core.Get<ProjectManager>().Events.RemoveListener(this.UpdateProjectName, ProjectManagerOnSavePendingChangedEvent.EVENT_TYPE);
			Atto.Core.Get<ProjectManager>().Events.RemoveListener(this.UpdateProjectName, ProjectManagerOnLoadProjectEvent.EVENT_TYPE);
			Atto.Core.Get<ProjectManager>().Events.RemoveListener(this.UpdateProjectName, ProjectManagerOnSaveProjectEvent.EVENT_TYPE);
			Atto.Core.Get<CollectionManager>().Events.RemoveListener(this.UpdateProjectName, CardCollectionNewCardSetEvent.EVENT_TYPE);
			Atto.Core.Get<CollectionManager>().Events.RemoveListener(this.UpdateProjectName, CardCollectionRemoveCardSetEvent.EVENT_TYPE);
			Atto.Core.Get<CollectionManager>().Events.RemoveListener(this.UpdateProjectName, CardCollectionAddCardEvent.EVENT_TYPE);
			Atto.Core.Get<CollectionManager>().Events.RemoveListener(this.UpdateProjectName, CardCollectionRemoveCardEvent.EVENT_TYPE);
			Atto.Core.Get<CollectionManager>().Events.RemoveListener(this.UpdateProjectName, CardCollectionUpdateAmountEvent.EVENT_TYPE);
		}

		private void UpdateProjectName(IEventData eventData)
		{
			ProjectManagerOnSavePendingChangedEvent savePendingChanged = eventData as ProjectManagerOnSavePendingChangedEvent;

			// The save-pending event carries the new flag, which is used directly instead of
			// reading it back from the project manager.
			if(savePendingChanged != null)
			{
				this.UpdateProjectName(savePendingChanged.SavePending);
			}
			else
			{
				this.UpdateProjectName();
			}
		}

		private void UpdateProjectName()
		{
			this.UpdateProjectName(this.projectManager.SavePending);
		}

		private void UpdateProjectName(bool savePending)
		{
			System.Text.StringBuilder nameBuilder = new System.Text.StringBuilder();
			nameBuilder.Append(this.projectManager.Name);

			if (this.projectManager.Name.EndsWith(".cc"))
			{
				// A trailing ".cc" is cut off; for example "Deck.cc" with 12 cards and unsaved
				// changes shows as "Deck (12) *".
				nameBuilder.Length -= 3;
			}

			nameBuilder.AppendFormat(" ({0})", Atto.Core.Get<CollectionManager>().CardCollection.TotalCardCount);

			if (savePending)
			{
				nameBuilder.Append(" *");
			}

			AppBarController.SetSubtitle(nameBuilder.ToString());
		}
	}
}
