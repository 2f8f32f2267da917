/*
 * Binds one card panel to a text input row and keeps the two in sync in both directions. Setup
 * stores the panel and fills the field, and UpdateValue refreshes it from the model later. When
 * editing ends with a changed value, the cell enqueues an update command on the HistoryManager
 * instead of writing to the model. Flipping the radio toggle enqueues an enabled-state command the
 * same way. Listeners are added in OnEnable and removed in OnDisable, so a disabled cell reacts to
 * no field or toggle events.
 */
using Atto;
using CardCreator.Logic;
using CardCreator.Models;
using DG.Tweening;
using MaterialUI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CardCreator.UI {
    public class DataModeCell : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
        public delegate void FocusDelegate(DataModeCell cell);

        /// <summary>
        /// Starts as a no-op so Update can call it without a null check.
        /// </summary>
        public FocusDelegate OnFocus = (a) => { };

        [SerializeField]
        private CanvasGroup inputFieldCanvasGroup;

        [SerializeField]
        private MaterialInputField inputField;

        [SerializeField]
        private MaterialRadio enabledToggle;

        public CardPanel Panel { get; private set; }

        private HistoryManager history;
        private string lastValue;
        /// <summary>
        /// Edge flag that turns the per-frame focus poll into a single OnFocus call each time the
        /// field gains focus.
        /// </summary>
        private bool focusChecked = false;

        private void Awake() {
            history = Core.Get<HistoryManager>();
            // The toggle stays hidden until the pointer hovers the cell, as handled by
            // OnPointerEnter and OnPointerExit.
            enabledToggle.gameObject.SetActive(false);
        }

        private void OnEnable() {
            inputField.inputField.onValidateInput += OnValidateInput;
            inputField.inputField.onValueChanged.AddListener(OnInputValueChanged);
            inputField.inputField.onEndEdit.AddListener(OnInputEndEdit);
            enabledToggle.toggle.onValueChanged.AddListener(OnToggleValueChange);
        }

        private void OnDisable() {
            inputField.inputField.onValidateInput -= OnValidateInput;
            inputField.inputField.onValueChanged.RemoveListener(OnInputValueChanged);
            inputField.inputField.onEndEdit.RemoveListener(OnInputEndEdit);
            enabledToggle.toggle.onValueChanged.RemoveListener(OnToggleValueChange);
        }

        /// <summary>
        /// Fires OnFocus on the first frame the field is focused. focusChecked is cleared on any
        /// unfocused frame, so the next focus fires again.
        /// </summary>
        private void Update() {
            if (inputField.inputField.isFocused) {
                if (!focusChecked) {
                    OnFocus(this);
                    focusChecked = true;
                }
            } else {
                focusChecked = false;
            }
        }

        /// <summary>
        /// Only switches the toggle on. For a disabled panel the toggle keeps whatever state it
        /// already had.
        /// </summary>
        public void Setup(CardPanel panel) {
            Panel = panel;

            if (panel.IsEnabled) {
                enabledToggle.toggle.isOn = true;
                enabledToggle.TurnOnInstant();
            }

            UpdateValue(panel.PanelContent);
        }

        public void UpdateValue(IPanelContent content) {
            // Icon content and any unlisted type are ignored, leaving both the field text and
            // lastValue as they were.
            switch (content.PanelType) {
                case PanelType.Text:
                    UpdateFromText(content);
                    break;

                case PanelType.Image:
                    UpdateFromImage(content);
                    break;

                case PanelType.ScanCode:
                    UpdateFromScanCode(content);
                    break;

                case PanelType.Icon:
                    break;
            }
        }

        public void RefreshPanelIsEnabled(bool value) {
            // Assigns only on a real change, so the toggle's onValueChanged is not raised for a
            // value it already shows.
            if (value != enabledToggle.toggle.isOn) {
                enabledToggle.toggle.isOn = value;
            }

            // Starts a fade only when alpha is not at the target (1 enabled, 0.5 disabled). Kill
            // stops any running fade on the group first, so disabling partway through a fade to 1
            // switches cleanly to a 0.3 s fade toward 0.5.
            if ((value && inputFieldCanvasGroup.alpha != 1) ||
                (!value && inputFieldCanvasGroup.alpha != 0.5f)) {
                DOTween.Kill(inputFieldCanvasGroup);

                if (value) {
                    inputFieldCanvasGroup.DOFade(1, 0.3f);
                } else {
                    inputFieldCanvasGroup.DOFade(0.5f, 0.3f);
                }
            }
        }

        public void OnPointerEnter(PointerEventData eventData) {
            enabledToggle.gameObject.SetActive(true);
        }

        public void OnPointerExit(PointerEventData eventData) {
            enabledToggle.gameObject.SetActive(false);
        }

        /// <summary>
        /// A tab typed at the very end of the text becomes '\0', which the input field discards.
        /// Tabs inserted elsewhere are kept.
        /// </summary>
        private char OnValidateInput(string text, int charIndex, char addedChar) {
            var filtered = addedChar;
            if (addedChar == '\t' && charIndex == text.Length) {
                filtered = '\0';
            }
            return filtered;
        }

        private void OnInputValueChanged(string text) {
        }

        private void OnInputEndEdit(string text) {
            // The untrimmed text is compared with lastValue, and trailing tabs and newlines are
            // stripped only before the command is built.
            if (text != lastValue) {
                text = text.TrimEnd('\t', '\n');

                // The choice depends on the bound panel's current type. Icon panels have no case,
                // so their edits enqueue nothing.
                switch (Panel.PanelContent.PanelType) {
                    case PanelType.Text:
                        RequestUpdateFromText(text);
                        break;

                    case PanelType.Image:
                        RequestUpdateFromImage(text);
                        break;

                    case PanelType.ScanCode:
                        RequestUpdateFromScanCode(text);
                        break;
                }
            }
        }

        private void OnToggleValueChange(bool value) {
            if (Panel.IsEnabled != value) {
                // Skips the command when the toggle was only set to match the model, for example
                // by Setup or RefreshPanelIsEnabled.
                history.EnqueueAction(CommandCatalog.SetCollectionPanelEnabled(Panel.Id, value));
            }
        }

        private void RequestUpdateFromText(string value) {
            // The model is not changed here. The lambda captures the trimmed value and is applied
            // to the panel's content by the queued command.
            history.EnqueueAction(CommandCatalog.UpdatePanelContent(Panel.Id, (TextPanelContent content) => {
                content.Text.Value = value;
            }));
        }

        private void RequestUpdateFromImage(string value) {
            history.EnqueueAction(CommandCatalog.UpdatePanelContent(Panel.Id, (ImagePanelContent content) => {
                content.Uri = value;
            }));
        }

        private void RequestUpdateFromScanCode(string value) {
            history.EnqueueAction(CommandCatalog.UpdatePanelContent(Panel.Id, (ScanCodePanelContent content) => {
                content.Data = value;
            }));
        }

        private void UpdateFromText(IPanelContent content) {
            // The `as` cast depends on the PanelType check in UpdateValue, which routes only Text
            // content to this method.
            var textContent = content as TextPanelContent;
            // lastValue is what OnInputEndEdit compares against to detect a real edit, so it
            // follows the model even when the field already shows the value.
            lastValue = textContent.Text.Value;
            if (inputField.inputField.text != textContent.Text.Value) {
                inputField.inputField.text = textContent.Text.Value;
            }
        }

        private void UpdateFromImage(IPanelContent content) {
            var imageContent = content as ImagePanelContent;
            // As with text, lastValue follows the model's Uri so OnInputEndEdit can tell a real
            // edit apart.
            lastValue = imageContent.Uri;
            if (inputField.inputField.text != imageContent.Uri) {
                inputField.inputField.text = imageContent.Uri;
            }
        }

        private void UpdateFromScanCode(IPanelContent content) {
            var scanCodeContent = content as ScanCodePanelContent;
            // lastValue follows the scan code's Data for the same end-of-edit comparison.
            lastValue = scanCodeContent.Data;
            if (inputField.inputField.text != scanCodeContent.Data) {
                inputField.inputField.text = scanCodeContent.Data;
            }
        }
    }
}
