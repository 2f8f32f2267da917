using CardCreator.Events;
using CardCreator.Logic;
using CardCreator.UI;
using CardCreator.Utils;
using Atto;
using I2.Loc;
using UnityEngine;

/// <summary>
/// Implementation of prevention for quiting the app
/// </summary>
public class QuitPrevention : MonoBehaviour
{
    /// <summary>
    /// The interface manager.
    /// </summary>
    private InterfaceManager interfaceManager;

    /// <summary>
    /// The project manager script.
    /// </summary>
    private ProjectManager projectManager;

    /// <summary>
    /// The event system.
    /// </summary>
    private EventSystem eventSystem;

    private DynamicDialog dialog;

    private bool isQuitConfirmed;
    private bool wantsToSaveAndQuit;

    /// <summary>
    /// Start is called before the first frame update
    /// </summary>
    private void Start()
    {
        interfaceManager = Core.Get<InterfaceManager>();
        projectManager = Core.Get<ProjectManager>();
        eventSystem = projectManager.Events;

        // Unity calls WantToQuit on every quit request; returning false cancels that quit.
        Application.wantsToQuit += WantToQuit;
        Init();

        eventSystem.AddListener(OnSaveProject, CardCreator.Events.ProjectManagerOnSaveProjectEvent.EVENT_TYPE);
    }

    private void Init()
    {
        isQuitConfirmed = false;
        wantsToSaveAndQuit = false;
    }

    /// <summary>
    /// Handles the attempt of quiting the application
    /// </summary>
    /// <returns>Returns a value telling if the user can quit the application</returns>
    private bool WantToQuit()
    {
        // Quit() sets isQuitConfirmed before calling Application.Quit, so the second pass through
        // here lets the app close.
        bool preventQuit = projectManager.SavePending && !isQuitConfirmed;

        // do not show the dialog multiple times
        if (preventQuit && dialog == null)
        {
            //show a dialog alerting that changes have not been saved
            AskSaveChanges();
        }

        //quit is prevented depending on if the project save is pending and if quit has been confirmed
        return !preventQuit;
    }

    private void AskSaveChanges()
    {
        dialog = interfaceManager.OpenDynamicDialog(
            ScriptLocalization.Splash.UnsavedChangesTitle,
            ScriptLocalization.Splash.UnsavedChangesBody,
            new DialogButtonInfo(ScriptLocalization.Common.Cancel, Cancel),
            new DialogButtonInfo(ScriptLocalization.Common.ExitWithoutSave, Quit),
            new DialogButtonInfo(ScriptLocalization.Common.SaveAndExit, Save));
    }

    private void Cancel()
    {
        CloseDialog();
    }

    private void Save()
    {
        // The quit happens only once the save event fires in OnSaveProject; if the save never
        // completes, the app stays open with the flag still set.
        wantsToSaveAndQuit = true;
        ProjectUtils.DoSave();
    }

    private void Quit()
    {
        isQuitConfirmed = true;
        Application.Quit();
    }

    private void CloseDialog()
    {
        // Clears the flags so a cancelled save-and-quit does not close the app at the next save.
        Init();
        // The reference is cleared after Hide, so a later quit attempt shows the dialog again.
        dialog.Hide();
        dialog = null;
    }

    private void OnSaveProject(IEventData eventData)
    {
        if (wantsToSaveAndQuit)
        {
            Quit();
        }
    }
}
