/*
 * Drives the collection screen. It holds the static display mode read by the set placeholders,
 * maps the more-options menu to undo, redo, tutorial link, Excel export and import, and dialogs.
 * When a slot preview is clicked, it opens the card editor. Opening the editor adds a custom
 * screen to the screen history, whose nav bar button hides the editor and goes back. Undo history
 * is cleared on Start and whenever a project loads.
 */
using UnityEngine;
using UnityEngine.Events;
using Atto;
using CardCreator.Events;
using CardCreator.Logic;

namespace CardCreator.UI
{
    public enum CollectionDisplayMode
    {
        Thumbnail,
        Data,
    }

    public class CollectionScreenController : MonoBehaviour
    {
        [Header("References")]
        [SerializeField]
        private CollectionListController collectionList;
        [SerializeField]
        private CardEditorController editorController;

        private HistoryManager historyManager;
        private ProjectManager projectManager;
        private InterfaceManager interfaceManager;
        private ScreenManager screenManager;

        /// <summary>
        /// Opened by option 2 of the more-options menu.
        /// </summary>
        private static readonly string CollectionTutorialURL = "http://steamcommunity.com/sharedfiles/filedetails/?id=1128490912";

        private SplashView splashView;

        public EventSystem AppBarEvents { get { return AppBarController.Events; } }

        /// <summary>
        /// Passed to the custom screen settings so the nav bar button calls OnNavBarButtonClicked.
        /// </summary>
        private UnityEvent onNavBarButtonClicked = new UnityEvent();

        /// <summary>
        /// Static so every placeholder can read it without a reference; reset to Thumbnail in Awake
        /// and when the splash screen is shown.
        /// </summary>
        public static CollectionDisplayMode DisplayMode;

        private void Awake()
        {
            DisplayMode = CollectionDisplayMode.Thumbnail;

            onNavBarButtonClicked.AddListener(OnNavBarButtonClicked);

            historyManager = Core.Get<HistoryManager>();
            projectManager = Core.Get<ProjectManager>();
            interfaceManager = Core.Get<InterfaceManager>();
        }

        private void Start()
        {
            screenManager = Core.Get<ScreenManager>();
            splashView = FindObjectOfType<SplashView>();
            SubscribeEvents();

            // Starts the screen with no undo or redo history.
            historyManager.Clear();
        }

        private void OnEnable()
        {
            Core.Get<CursorManager>().SetCursor(CursorType.Default);
        }

        public void ShowSplashScreen()
        {
            DisplayMode = CollectionDisplayMode.Thumbnail;
            splashView.ShowSplashScreen();
        }

        public void MoreOptionsSelected(int option)
        {
            // Indices follow the menu entries 0 to 7; any other value does nothing.
            switch (option)
            {
                case 0:
                    historyManager.Undo();
                    break;
                case 1:
                    historyManager.Redo();
                    break;
                case 2:
                    Application.OpenURL(CollectionTutorialURL);
                    break;
                case 3:
                    ExcelManager.ExportExcel();
                    break;
                case 4:
                    ExcelManager.ImportExcel();
                    break;
                case 5:
                    // Opened with no arguments.
                    interfaceManager.OpenCollectionDataDialog(null, null);
                    break;
                case 6:
                    interfaceManager.OpenEventLogDialog(null);
                    break;
                case 7:
                    interfaceManager.OpenRestoreBackupDialog();
                    break;
            }
        }

        private void OnProjectLoaded(IEventData eventData)
        {
            historyManager.Clear();
        }

        private void OnSlotPreviewClicked(IEventData eventData)
        {
            CardSlotControllerPreviewClickEvent e = eventData as CardSlotControllerPreviewClickEvent;
            editorController.Show(e.Slot);

            //Need to load the screensettings to set the screen as custom
            ScreenSettings customScreenSettings = new ScreenSettings(ScreenType.Custom, onNavBarButtonClicked, null, null, null, null);
            // Pairs the editor with a history entry, so Back from the nav bar returns to the
            // collection.
            screenManager.AddCustomScreenToHistory(customScreenSettings);
        }

        private void OnNavBarButtonClicked()
        {
            // Hides the editor before leaving the custom screen.
            editorController.Hide();
            screenManager.Back();
        }

        private void SubscribeEvents()
        {
            projectManager.Events.AddListener(OnProjectLoaded, ProjectManagerOnLoadProjectEvent.EVENT_TYPE);
            collectionList.Events.AddListener(OnSlotPreviewClicked, CardSlotControllerPreviewClickEvent.EVENT_TYPE);
        }
    }
}
