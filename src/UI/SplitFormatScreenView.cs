/*
 * Drives the split-format editing screen. It wires format panels, the format manager and the
 * screen manager into its own EventSystem, and asks before leaving the screen when the history has
 * moved. On Awake it records the history position and subscribes to layer changes and to each
 * panel controller the format card creates. Each panel's selection and branch events are copied
 * and re-triggered on Events, so outside listeners subscribe once here instead of per panel.
 * Screen-manager events are hooked in Start; they reset the history baseline and switch input
 * blocking on each transition.
 */
using Atto;
using CardCreator.Events;
using CardCreator.Logic;
using CardCreator.Models;
using I2.Loc;
using MaterialUI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CardCreator.UI
{
	public class SplitFormatScreenView: MonoBehaviour
	{
		//PUBLIC ACCESSORS
		public EventSystem Events { get { return events; } }
		
		public FormatCardController FormatCard { get { return formatCard; } }
		public FormatContentInspector FormatInspector { get { return formatInspector; } }
		private static readonly string BlueprintsTutorialURL = "http://steamcommunity.com/sharedfiles/filedetails/?id=1128470780";
		//PRIVATE VARIABLES
		[Header("References")]
		[SerializeField] private FormatCardController formatCard = null;
		[SerializeField] private FormatContentInspector formatInspector = null;
		[SerializeField] private CanvasGroup canvasGroup = null;
		[SerializeField] private MultiToolController multitool = null;
		
		private HistoryManager historyManager;
		private InterfaceManager interfaceManager;
		
		private EventSystem events;

		/// <summary>
		/// History position taken as the baseline; the back button compares CurrentCommand against
		/// it to decide whether unsaved commands exist. It is set in Awake and again each time the
		/// split-format screen becomes the current screen.
		/// </summary>
		private int originalCommandIndex;

		private void Awake()
		{
			//cores
			historyManager = Core.Get<HistoryManager>();
			interfaceManager = Core.Get<InterfaceManager>();
			
			//Events
			events = new EventSystem();
			
			//Initializations
			formatInspector.SetContext(this);

			//Listeners
			originalCommandIndex = historyManager.CurrentCommand;
			SubscribeFormatManagerEvents();
			SubscribeFormatCardEvents();
		}
		private void Start()
		{
			SubscribeScreenEvents();
		}
		
		/// <summary>
		/// Indices follow the more-options menu: 0 undoes, 1 redoes, 2 is left to the menu
		/// component, and 3 opens the tutorial web page in the system browser; any other value is
		/// ignored.
		/// </summary>
		public void OnMoreOptionsSelected(int option)
		{
			switch(option)
			{
				case 0:
					historyManager.Undo();
					break;
				
				case 1:
					historyManager.Redo();
					break;

				case 2:
					//nothing to do, handled by more options component
					break;

				case 3:
					Application.OpenURL(BlueprintsTutorialURL);
					break;

				default:
					break;
			}
		}
		// BUTTON ACTIONS:
		public void OnBackButtonClicked()
		{
			// Example: baseline 5 and current 8 give 3 registered commands; the count is then
			// raised to 4 before the lambda runs, so Discard calls Undo(4). With no commands since
			// the baseline, the Back command is queued at once with no prompt.
			var commandsRegistered = historyManager.CurrentCommand - originalCommandIndex;
			if (commandsRegistered > 0)
			{
				commandsRegistered++;
				interfaceManager.OpenModalMessageBoxWindow(
					title: LocalizationManager.GetTranslation("Splash/UnsavedChangesTitle"),
					message: LocalizationManager.GetTranslation("Splash/UnsavedChangesBody"),
					icon: null,
					affirmativeButtonText: LocalizationManager.GetTranslation("Common/Discard"),
					onAffirmativeButtonClick: () => { historyManager.Undo(commandsRegistered); },
					dismissiveButtonText: LocalizationManager.GetTranslation("Common/Cancel"),
					onDismissiveButtonClick: null
					);
			}
			else
				historyManager.EnqueueAction(CommandCatalog.Back());
		}

		// EVENT CALLBACKS
		private void OnSelectedFormatLayerChange(IEventData eventData)
		{
			formatCard.DeselectSelectedPanel();
		}
		private void OnPanelSelectionStateChanged(IEventData eventData)
		{
			// Re-triggers a copy on this screen's EventSystem so listeners of Events see selection
			// changes from every subscribed panel.
			events.TriggerEvent(eventData.Copy());
		}
		private void OnPanelBecomeLeaf(IEventData eventData)
		{
			// The leaf listener is removed before SubscribePanelEvents adds it back along with the
			// selection and branch listeners.
			FormatPanelControllerBecomeLeafEvent ed = eventData as FormatPanelControllerBecomeLeafEvent;
			ed.PanelController.Events.RemoveListener(OnPanelBecomeLeaf, FormatPanelControllerBecomeLeafEvent.EVENT_TYPE);
			SubscribePanelEvents(ed.PanelController);
		}
		private void OnScreenBeginTransitionEvent(IEventData eventData)
		{
			ScreenBeginTransitionEvent ea = eventData as ScreenBeginTransitionEvent;
			// Raycasts stay on only while moving to the split-format screen; moving to any other
			// screen tidies the multitool and stops this canvas group from taking pointer input.
			if (ea.Screen == ScreenType.SplitFormat)
			{
				canvasGroup.blocksRaycasts = true;
			}
			else
			{
				multitool.Tidy();
				canvasGroup.blocksRaycasts = false;
			}
		}
		private void OnScreenChangedEvent(IEventData eventData)
		{
			ScreenChangedEvent ed = eventData as ScreenChangedEvent;
			// Entering the screen resets the baseline, so commands made before entering are not
			// counted as unsaved.
			if (ed.NewScreen == ScreenType.SplitFormat)
				originalCommandIndex = historyManager.CurrentCommand;
		}
		
		// HOOK EVENTS
		private void SubscribeScreenEvents()
		{
			var screenManager = Core.Get<ScreenManager>();
			screenManager.Events.AddListener(OnScreenChangedEvent, ScreenChangedEvent.EVENT_TYPE);
			screenManager.Events.AddListener(OnScreenBeginTransitionEvent, ScreenBeginTransitionEvent.EVENT_TYPE);
		}
		private void SubscribeFormatManagerEvents()
		{
			var formatManager = Core.Get<FormatManager>();
			formatManager.Events.AddListener(OnSelectedFormatLayerChange, FormatChangeSelectedLayerEvent.EVENT_TYPE);
		}
		private void SubscribeFormatCardEvents()
		{
			// Every panel controller the format card creates gets the three panel listeners below.
			formatCard.OnCreateFormatPanelController.AddListener(SubscribePanelEvents);
		}
		private void SubscribePanelEvents(FormatPanelController panel)
		{
			// Declared null first so the lambda can refer to itself and unsubscribe. When the
			// panel becomes a branch, its selection and branch listeners are removed and the event
			// is copied onto Events. The leaf listener stays, so a later leaf event subscribes the
			// panel again.
			EventListener onPanelControllerBecomeBranchCallback = null;
			onPanelControllerBecomeBranchCallback = (IEventData eventData) =>
			{
				//unsubcribe from low level panel events
				panel.Events.RemoveListener(OnPanelSelectionStateChanged, FormatPanelChangeSelectionStateEvent.EVENT_TYPE);
				panel.Events.RemoveListener(onPanelControllerBecomeBranchCallback, FormatPanelControllerBecomeBranchEvent.EVENT_TYPE);
				
				//redispatch event to subscribers from this level
				events.TriggerEvent(eventData.Copy());
			};
			panel.Events.AddListener(OnPanelSelectionStateChanged, FormatPanelChangeSelectionStateEvent.EVENT_TYPE);
			panel.Events.AddListener(onPanelControllerBecomeBranchCallback, FormatPanelControllerBecomeBranchEvent.EVENT_TYPE);
			panel.Events.AddListener(OnPanelBecomeLeaf, FormatPanelControllerBecomeLeafEvent.EVENT_TYPE);
		}
	}
}
