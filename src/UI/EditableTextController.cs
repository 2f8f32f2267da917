using CardCreator.Logic;
using CardCreator.Utils;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CardCreator.UI
{
    /// <summary>
    /// Component that acts as a text field and a input field. Allowing a user to edit it 
    /// like an input field but showing it as a text element.
    /// </summary>
    public class EditableTextController : Graphic, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// The display modes of the element.
        /// </summary>
        public enum EditableTextMode
        {
            Text = 0,
            Edit = 1,
        }

        /// <summary>
        /// Event raised when the text input change is submitted.
        /// </summary>
        public EventX<string> OnSubmit = new EventX<string>();

        /// <summary>
        /// Event raised when the edit is cancelled.
        /// </summary>
        public EventX OnCancelEdit = new EventX();

        /// <summary>
        /// The text that appears on the editable empty text.
        /// </summary>
        public string hintText = "";

        #region Editor Settings
        [Header("References")]
        /// <summary>
        /// The input field reference.
        /// </summary>
        [SerializeField]
        private MaterialUI.MaterialInputField inputField;
        /// <summary>
        /// The text field reference.
        /// </summary>
        [SerializeField]
        private Text textField;

        /// <summary>
        /// The background color image of the element.
        /// </summary>
        [SerializeField]
        private Image background;

        [Header("Background")]
        public Color unselectedColor = new Color(0f, 0f, 0f, 0f);
        public Color selectedColor = new Color(0.5f, 0.5f, 0.5f, 0.2f);
        #endregion

        /// <summary>
        /// Controller for the background tween.
        /// </summary>
        private SafeTween BackgroundTween = new SafeTween();

        /// <summary>
        /// The current mode of the element.
        /// </summary>
        private EditableTextMode mode;

        #region MonoBehaviour Methods
        protected override void Start()
        {
            base.Start();
            // Listeners are attached in Start, so end-edit events before Start are not handled.
            SubscribeEvents();
            SetupTextMode();
        }
        #endregion

        #region MouseEvents Methods
        /// <summary>
        /// Action taken when clicked with the mouse.
        /// </summary>
        /// <param name="eventData">Information about the pointer action.</param>
        public void OnPointerClick(PointerEventData eventData)
        {
            // Clicking while already in edit mode is not possible, since raycastTarget is false
            // then.
            ChangeToEditMode();
        }

        /// <summary>
        /// Action taken when the cursor enters the bounds of the graphics.
        /// </summary>
        /// <param name="eventData">Information about the pointer action.</param>
        public void OnPointerEnter(PointerEventData eventData)
        {
            if (mode == EditableTextMode.Text)
                ShowBackground();
        }

        /// <summary>
        /// Action taken when the cursor exits the bounds of the graphics.
        /// </summary>
        /// <param name="eventData">Information about the pointer action.</param>
        public void OnPointerExit(PointerEventData eventData)
        {
            // Hiding on exit is unconditional; in edit mode the background is already hidden, so
            // the tween is a no-op.
            HideBackground();
        }
        #endregion

        /// <summary>
        /// Access to the <see cref="MaterialUI.MaterialInputField"/> component.
        /// </summary>
        /// <returns></returns>
        public MaterialUI.MaterialInputField MaterialInputField => inputField;

        /// <summary>
        /// Set the visual and real values of this element.
        /// </summary>
        /// <param name="text">The text to set.</param>
        public void SetText(string text)
        {
            textField.text = text;
            // SetText raises OnSubmit just like a user edit, so listeners cannot tell programmatic
            // changes from typed ones.
            OnSubmit.Invoke(text);
        }

        #region Core Methods
        /// <summary>
        /// Change the object to edit mode so it functions like a input field.
        /// </summary>
        public void ChangeToEditMode()
        {
            SetupEditMode();
            HideBackground();
        }

        /// <summary>
        /// Change the object to text mode so it functions like a text field.
        /// </summary>
        public void ChangeToTextMode()
        {
            SetupTextMode();
        }

        /// <summary>
        /// Show the background with animation.
        /// </summary>
        private void ShowBackground()
        {
            // SafeTween replaces any running background tween, so quick enter and exit sequences
            // do not fight over the color.
            BackgroundTween.Set(background.DOColor(selectedColor, 0.1f));
        }

        /// <summary>
        /// Hide the background with animation.
        /// </summary>
        private void HideBackground()
        {
            BackgroundTween.Set(background.DOColor(unselectedColor, 0.1f));
        }
        #endregion

        #region Events Methods
        /// <summary>
        /// Subscribe to external events / delegates.
        /// </summary>
        private void SubscribeEvents()
        {
            inputField.inputField.onEndEdit.AddListener(InputField_OnEndEdit);
        }

        /// <summary>
        /// Unsubscribe to events. Cleanup.
        /// </summary>
        private void UnsubscribeEvents()
        {
            inputField.inputField.onEndEdit.RemoveListener(InputField_OnEndEdit);
        }
        #endregion

        #region UI Update Methods
        /// <summary>
        /// Action to setup the UI in Text mode. Basically hides the Input and shows the Text.
        /// </summary>
        private void SetupTextMode()
        {
            inputField.gameObject.SetActive(false);
            textField.gameObject.SetActive(true);
            // The graphic receives clicks only in text mode; in edit mode the input field takes
            // the pointer events.
            raycastTarget = true;
            mode = EditableTextMode.Text;
        }

        /// <summary>
        /// Action to setup the UI in Edit mode. Basically shows the Input and hides the Text.
        /// </summary>
        private void SetupEditMode()
        {
            inputField.gameObject.SetActive(true);
            textField.gameObject.SetActive(false);
            raycastTarget = false;

            // The input starts from the shown text, so cancelling simply discards the input's
            // contents.
            inputField.inputField.text = textField.text;
            inputField.inputField.ActivateInputField();
            mode = EditableTextMode.Edit;
        }
        #endregion

        #region InputField Methods
        private void InputField_OnEndEdit(string value)
        {
            // An empty submit is refused with a toast and the previous text is kept; neither
            // OnSubmit nor the text update happens.
            if (value.Length == 0)
            {
                Atto.Core.Get<InterfaceManager>().ShowToast(I2.Loc.LocalizationManager.GetTranslation("Common/CantBeEmpty"));
                CancelEdit();
                return;
            }
            // The text is updated before switching modes and notifying, so OnSubmit listeners see
            // the new value shown.
            textField.text = value;
            ChangeToTextMode();
            OnSubmit.Invoke(value);
        }
        #endregion

        #region EditMode Actions
        /// <summary>
        /// Cancel the edit of the content. Set the older value.
        /// </summary>
        private void CancelEdit()
        {
            ChangeToTextMode();
            OnCancelEdit.Invoke();
        }
        #endregion
    }
}
