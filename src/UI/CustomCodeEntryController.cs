/*
 * Provides one editable row for a code replacement: it shows a code and its value and turns
 * finished edits into rename or update commands on the history manager. The row's stored code and
 * value change only when Initialize runs again, as the list controller does after rename and
 * update events. Invalid codes are reverted in the field and reported with a toast.
 */
using UnityEngine;
using UnityEngine.Events;
using I2.Loc;
using CardCreator.Logic;

namespace CardCreator.UI {
public class CustomCodeEntryController: MonoBehaviour {
    [SerializeField] MaterialUI.MaterialInputField codeInputField;
    [SerializeField] MaterialUI.MaterialInputField valueInputField;
    [SerializeField] MaterialUI.MaterialButton removeButton;

    HistoryManager historyManager;
    CodeReplacementManager replacementManager;
    InterfaceManager interfaceManager;

    UnityEvent onRequestRemove = new UnityEvent();
    public UnityEvent OnRequestRemove {
        get {
            return onRequestRemove;
        }
    }

    string code;
    public string Code {
        get {
            return code;
        }
    }

    string value;
    public string Value {
        get {
            return value;
        }
    }

    /// <summary>
    /// Characters refused in a code: space and both curly braces.
    /// </summary>
    static readonly char[] invalidChars = { ' ', '{', '}' };

    void Awake() {
        historyManager = Atto.Core.Get<HistoryManager>();
        replacementManager = Atto.Core.Get<CodeReplacementManager>();
        interfaceManager = Atto.Core.Get<InterfaceManager>();
        SubscribeListeners();
    }

    public void Initialize(string code, string value) {
        this.code = code;
        this.value = value;
        codeInputField.inputField.text = code;
        valueInputField.inputField.text = value;
    }

    void SubscribeListeners() {
        // An unchanged code does nothing. A valid new code enqueues a rename from the stored code,
        // which stays as it is here until Initialize runs again.
        codeInputField.inputField.onEndEdit.AddListener(newValue => {
            if(newValue != code) {
                string validationText;
                bool isValid = IsTextValid(newValue, out validationText);

                if(isValid) {
                    historyManager.EnqueueAction(
                        CommandCatalog.RenameCodeReplacer(code, newValue));
                } else {
                    codeInputField.inputField.text = code;
                    interfaceManager.ShowToast(validationText);
                }
            }
        });

        // Values are not validated; any change is sent as an update under the current code.
        valueInputField.inputField.onEndEdit.AddListener(newValue => {
            if(newValue != value) {
                historyManager.EnqueueAction(
                    CommandCatalog.UpdateCodeReplacement(code, newValue));
            }
        });

        removeButton.buttonObject.onClick.AddListener(() => {
            if(onRequestRemove != null) {
                onRequestRemove.Invoke();
            }
        });
    }

    /// <summary>
    /// The parameter shadows the field, so this.code is the row's stored code. A code counts as
    /// taken when the replacement manager returns a non-empty string for it. For example, "my code"
    /// is rejected at index 2, and the message reports the space as the invalid character.
    /// </summary>
    bool IsTextValid(string code, out string validationText) {
        if(string.IsNullOrEmpty(code)) {
            validationText = LocalizationManager.GetTranslation("Common/CantBeEmpty");
            return false;
        }

        int index = code.IndexOfAny(invalidChars);
        if(index != -1) {
            validationText = string.Format("'{0}' is not a valid character", code[index]);
            return false;
        }

        if(code != this.code && !string.IsNullOrEmpty(replacementManager.GetCustomString(code))) {
            validationText = string.Format("Code \"{0}\" already used", code);
            return false;
        }

        validationText = "";
        return true;
    }
}
}
