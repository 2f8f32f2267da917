/*
 * One editable row for an inline graphic: shows its code, image and tint, allows renaming in
 * place, and exposes edit and remove requests for the owner to handle. A rename is checked with
 * IsCodeValid and, when valid, queued through HistoryManager as a RenameInlineGraphic command
 * rather than applied here; an invalid one reverts the field and shows a toast. Refresh redraws
 * the row from the stored graphic.
 */
using System;
using CardCreator.Logic;
using MaterialUI;
using UnityEngine;
using UnityEngine.UI;

namespace CardCreator.UI
{
    public class InlineGraphicEntryController : MonoBehaviour
    {
        [SerializeField] private MaterialInputField codeInputField;
        [SerializeField] private Image inlineGraphicImage;
        [SerializeField] private MaterialButton editButton;
        [SerializeField] private MaterialButton removeButton;
        
        /// <summary>
        /// Rejected characters in a code: space and square brackets.
        /// </summary>
        private static readonly char[] invalidChars = { ' ', '[', ']' };
        
        private HistoryManager historyManager;
        private InlineGraphicsManager graphicsManager;
        private InterfaceManager interfaceManager;

        /// <summary>
        /// Graphic shown by this row, set by Initialize; Refresh and the rename checks read its
        /// name.
        /// </summary>
        private InlineGraphic graphic;

        private UnityEngine.Events.UnityEvent onRequestEdit = new UnityEngine.Events.UnityEvent();
        private UnityEngine.Events.UnityEvent onRequestRemove = new UnityEngine.Events.UnityEvent();
        
        public InlineGraphic InlineGraphic => graphic;
        public UnityEngine.Events.UnityEvent OnRequestEdit => onRequestEdit;
        public UnityEngine.Events.UnityEvent OnRequestRemove => onRequestRemove;

        private void Awake()
        {
            historyManager = Atto.Core.Get<HistoryManager>();
            graphicsManager = Atto.Core.Get<InlineGraphicsManager>();
            interfaceManager = Atto.Core.Get<InterfaceManager>();
            
            SubscribeListeners();
        }

        public void Initialize(InlineGraphic graphic)
        {
            this.graphic = graphic;
            
            Refresh(graphic);
        }

        public void Refresh()
        {
            Refresh(graphic);
        }

        private void SubscribeListeners()
        {
            codeInputField.inputField.onEndEdit.AddListener(newValue =>
            {
                // Ending an edit without changing the name does nothing.
                if (newValue != graphic.Name)
                {
                    if (IsCodeValid(newValue, out string validationText))
                    {
                        // The row does not rename the graphic itself; the field keeps the typed
                        // text while the command is queued.
                        historyManager.EnqueueAction(CommandCatalog.RenameInlineGraphic(graphic.Name, newValue));
                    }
                    else
                    {
                        // Puts the current name back so the field does not keep an invalid code.
                        codeInputField.inputField.text = graphic.Name;
                        interfaceManager.ShowToast(validationText);
                    }
                }
            });
            
            // onRequestEdit
            editButton.buttonObject.onClick.AddListener(() => { onRequestEdit?.Invoke(); });
            
            // onRequestRemove
            removeButton.buttonObject.onClick.AddListener(() => { onRequestRemove?.Invoke(); });
        }

        private void Refresh(InlineGraphic graphic)
        {
            codeInputField.inputField.text = graphic.Name;
            inlineGraphicImage.overrideSprite = graphic.Sprite;
            inlineGraphicImage.color = graphic.Tint;
        }

        /// <summary>
        /// Checks in order (empty, used by another graphic, invalid character) and returns the
        /// first failure's message. Example: renaming "star" to "heart" when "heart" exists yields
        /// Code "heart" already used; renaming to "my icon" fails on the space.
        /// </summary>
        private bool IsCodeValid(string code, out string validationText)
        {
            if (string.IsNullOrEmpty(code))
            {
                validationText = I2.Loc.LocalizationManager.GetTranslation("Common/CantBeEmpty");
                return false;
            }
            
            // The graphic's own name is not treated as a duplicate.
            if (code != graphic.Name && graphicsManager.Get(code) != null)
            {
                validationText = $"Code \"{code}\" already used";
                return false;
            }
            
            // check for invalid characters
            int invalid = code.IndexOfAny(invalidChars);
            if (invalid != -1)
            {
                validationText = $"'{code[invalid]}' is not a valid character";
                return false;
            }

            validationText = "";
            return true;
        }
    }
}
