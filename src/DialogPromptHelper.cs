using MaterialUI;
using UnityEngine;

/// <summary>
/// Handles keyboard navigation between the fields of a dialog prompt
/// </summary>
public class DialogPromptHelper : MonoBehaviour
{
    /// <summary>
    /// A reference to the actual prompt screen UI with geometry etc.
    /// </summary>
    private DialogPrompt dialogPrompt;

    public MaterialButton okButton;

    private void Awake()
    {
        dialogPrompt = GetComponent<DialogPrompt>();
    }

    // Update is called once per frame
    private void Update()
    {
        // The first field only moves focus forward; Shift is not checked here.
        if (dialogPrompt.firstInputField.IsSelected())
        {
            if (UnityEngine.Input.GetKeyDown(KeyCode.Tab) ||
                UnityEngine.Input.GetKeyDown(KeyCode.Return))
            {
                dialogPrompt.secondInputField.inputField.Select();
            }
        }

        // Checked after the first field, so a key press that just moved focus to the second field
        // may be handled again in the same frame if IsSelected already reports it.
        if (dialogPrompt.secondInputField.IsSelected() &&
                (UnityEngine.Input.GetKeyDown(KeyCode.Tab) ||
                UnityEngine.Input.GetKeyDown(KeyCode.Return)))
        {
            //if shift tab, set selection to firstinputfield
            if (UnityEngine.Input.GetKey(KeyCode.LeftShift))
            {
                dialogPrompt.firstInputField.inputField.Select();
            }
            else
            {
                //else move to ok button
                okButton.buttonObject.Select();
            }
        }
    }
}
