/*
 * Handles the app bar buttons. Undo, redo, save and back are passed on to managers that Awake
 * fetches from Core, so these handlers need Awake to have run. Loading a project first asks
 * whether to discard unsaved changes. It then opens a file browser behind a loading dialog and
 * acts on the chosen path only after that dialog's hide animation ends, upgrading the project
 * first if needed. The display-mode toggle flips a static mode, updates this button's icon and
 * raises an app bar event that carries both the new and the old mode.
 */
using Atto;
using CardCreator.Events;
using CardCreator.Logic;
using CardCreator.Utils;
using MaterialUI;
using UnityEngine;
using I2.Loc;
namespace CardCreator.UI
{
    public class ActionButtonActions : MonoBehaviour
    {
        [SerializeField] private Sprite thumbnailModeIcon;
        [SerializeField] private Sprite dataModeIcon;

        private ProjectManager projectManager;
        private HistoryManager historyManager;
        private InterfaceManager interfaceManager;
        private VersionManager versionManager;
        private FileBrowser fileBrowser;
        /// <summary>
        /// Loading dialog shown while the file browser is open. A non-null value means a load is
        /// already under way. The dialog's hide-animation callback sets it back to null.
        /// </summary>
        private MaterialDialog dialog;

        private void Awake()
        {
            projectManager = Core.Get<ProjectManager>();
            historyManager = Core.Get<HistoryManager>();
            interfaceManager = Core.Get<InterfaceManager>();
            versionManager = Core.Get<VersionManager>();
            fileBrowser = Core.Get<FileBrowser>();
        }

        public void Undo()
        {
            historyManager.Undo();
        }

        public void Redo()
        {
            historyManager.Redo();
        }

        public void SaveProject()
        {
            ProjectUtils.DoSave();
        }

        public void LoadProject()
        {
            // With unsaved changes, the user must pick Discard to reach DoLoadProject. Cancel runs
            // an empty action, so nothing is loaded.
            if (projectManager.SavePending)
            {
                interfaceManager.OpenModalMessageBoxWindow(
                    LocalizationManager.GetTranslation("Splash/UnsavedChangesTitle"),
                    LocalizationManager.GetTranslation("Splash/UnsavedChangesBody"),
                    null, LocalizationManager.GetTranslation("Common/Discard"),
                    DoLoadProject, LocalizationManager.GetTranslation("Common/Cancel"), () => { });
            }
            else
            {
                DoLoadProject();
            }
        }

        private void DoLoadProject()
        {
            // Blocks reentry, so a second call while the dialog is still up cannot open a second
            // browser.
            if (dialog != null)
            {
                return;
            }

            // Both callbacks capture these locals. The browser callback fills them in, and the
            // hide-animation callback reads them later. Until the browser responds they hold the
            // enum's zero value and an empty path.
            FileBrowserResponseReason fileBrowserResultReason = 0;
            string fileBrowserResultPath = "";
            dialog = interfaceManager.ShowCircularLoadingDialog("", true);
            // Loading waits until the hide animation has finished, so the dialog is gone before
            // any message box or load starts. Clearing dialog first lets a new load begin.
            dialog.callbackHideAnimationOver = () =>
            {
                dialog = null;

                if (fileBrowserResultReason == FileBrowserResponseReason.Ok)
                {
                    // A project that needs an upgrade is loaded only after the user confirms and
                    // UpgradeProject returns true. UpgradeProject may change the path through ref,
                    // and the load then uses the changed path.
                    if (versionManager.ProjectUpgradeRequired(fileBrowserResultPath))
                    {
                        interfaceManager.OpenModalMessageBoxWindow(ScriptLocalization.Splash.UpgradeProjectTitle,
                            ScriptLocalization.Splash.UpgradeProjectBody,
                            null, ScriptLocalization.Common.LoadProject,
                            () =>
                            {
                                if (versionManager.UpgradeProject(ref fileBrowserResultPath))
                                {
                                    try
                                    {
                                        projectManager.LoadProject(fileBrowserResultPath);
                                    }
                                    catch (System.Exception e)
                                    {
                                        // If loading fails, the exception is logged, the splash
                                        // view's ReturnFromMainScreen is called and a localized
                                        // error toast is shown.
                                        Debug.LogException(e);
                                        GameObject.FindObjectOfType<SplashView>().ReturnFromMainScreen();
                                        Core.Get<InterfaceManager>().ShowToast(ScriptLocalization.Project.ErrorLoading);
                                    }
                                }
                            },
                            ScriptLocalization.Common.Cancel, () => { });
                    }
                    else
                    {
                        try
                        {
                            projectManager.LoadProject(fileBrowserResultPath);
                        }
                        catch (System.Exception e)
                        {
                            // Uses the same failure handling as the upgrade branch above.
                            Debug.LogException(e);
                            GameObject.FindObjectOfType<SplashView>().ReturnFromMainScreen();
                            Core.Get<InterfaceManager>().ShowToast(ScriptLocalization.Project.ErrorLoading);
                        }
                    }
                }
            };

            // The browser callback only hides the dialog and stores the result. The actual loading
            // happens in callbackHideAnimationOver, set above.
            fileBrowser.OpenFile(ScriptLocalization.File.OpenProject,
                ScriptLocalization.File.ProjectFilter,
                (reason, path) =>
                {
                    dialog.Hide();
                    fileBrowserResultReason = reason;
                    fileBrowserResultPath = path;
                });
        }

        public void Back()
        {
            // Back is queued through the history manager instead of acting directly.
            historyManager.EnqueueAction(CommandCatalog.Back(), false);
        }

        public void ToggleDisplayMode()
        {
            // The previous mode is kept so the event can report both the old and the new mode.
            var oldMode = CollectionScreenController.DisplayMode;

            // Only Thumbnail and Data swap with each other. Any other value stays as it is, but
            // the icon refresh and the event still run.
            switch (CollectionScreenController.DisplayMode)
            {
                case CollectionDisplayMode.Thumbnail:
                    CollectionScreenController.DisplayMode = CollectionDisplayMode.Data;
                    break;

                case CollectionDisplayMode.Data:
                    CollectionScreenController.DisplayMode = CollectionDisplayMode.Thumbnail;
                    break;
            }

            RefreshModeIcon(CollectionScreenController.DisplayMode);
            AppBarController.Events.TriggerEvent(new AppBarDisplayModeChangedEvent(CollectionScreenController.DisplayMode, oldMode));
        }

        /// <summary>
        /// The icon shows the mode a click would switch to: the Data icon while in Thumbnail mode,
        /// and the Thumbnail icon while in Data mode. The method reads the static DisplayMode.
        /// </summary>
        private void RefreshModeIcon(CollectionDisplayMode mode)
        {
            MaterialButton button = GetComponent<MaterialButton>();

            // If this object has no MaterialButton, nothing changes. A mode outside the two cases
            // sets a null image.
            if (button != null)
            {
                Sprite icon = null;

                switch (CollectionScreenController.DisplayMode)
                {
                    case CollectionDisplayMode.Thumbnail:
                        icon = dataModeIcon;
                        break;

                    case CollectionDisplayMode.Data:
                        icon = thumbnailModeIcon;
                        break;
                }

                button.icon.SetImage(icon);
            }
        }
    }
}
