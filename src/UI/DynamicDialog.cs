/*
 * Shows a message dialog with a title, body text and any number of buttons built at run time from
 * DialogButtonInfo entries. Initialize stores the entries and rebuilds the buttons in the given
 * order; a click runs that entry's action, if any, and then hides the dialog.
 */
using MaterialUI;
using UnityEngine;
using UnityEngine.UI;

namespace CardCreator.UI
{
    /// <summary>
    /// Label and optional action for one button; a null action just closes the dialog.
    /// </summary>
    public class DialogButtonInfo
    {
        public string Text { get; set; }
        public System.Action OnClick { get; set; }
        
        public DialogButtonInfo(string text, System.Action onClick)
        {
            Text = text;
            OnClick = onClick;
        }
    }
      
    public class DynamicDialog : MaterialDialog
    {
        [Header("Prefabs")]
        [SerializeField] private MaterialButton buttonPrefab;
        
        [Header("References")]
        [SerializeField] private Text title;
        [SerializeField] private Text body;
        [SerializeField] private RectTransform buttonsContainer;
        
        /// <summary>
        /// Kept so a click can look up its entry's action by index.
        /// </summary>
        private DialogButtonInfo[] buttonsInfo;

        public void Initialize(string title, string body, params DialogButtonInfo[] buttons)
        {
            this.title.text = title;
            this.body.text = body;
            this.buttonsInfo = buttons;
            
            SpawnButtons(buttons);
        }

        private void SpawnButtons(DialogButtonInfo[] buttons)
        {
            ClearButtonsContainer();

            for (int i = 0; i < buttons.Length; i++)
            {
                // Copy of the loop index, so each listener captures its own button's position
                // rather than the final value of i.
                int index = i;

                var button = Instantiate(buttonPrefab, buttonsContainer, false);
                button.text.text = buttons[i].Text;
                button.buttonObject.onClick.AddListener(() =>
                {
                    OnButtonClicked(index);
                });
            }
        }

        private void OnButtonClicked(int index)
        {
            buttonsInfo[index].OnClick?.Invoke();
            Hide();
        }
        
        private void ClearButtonsContainer()
        {
            // Each child is detached before Destroy because Unity destroys objects only at the end
            // of the frame; without SetParent(null) childCount would not drop and the loop would
            // never end.
            while (buttonsContainer.childCount > 0)
            {
                Transform child = buttonsContainer.GetChild(buttonsContainer.childCount - 1);
                child.SetParent(null);
                Destroy(child.gameObject);
            }
        }
    }
}
