/*
 * Collects the settings of an inline graphic (its code, image URI, tint, uniform scale and offset)
 * and hands them to a caller-supplied callback when confirmed. The code field uses this object as
 * its validator, so every validation pass runs IsTextValid, which records codeReady. Editing the
 * URI clears the texture, and finishing the edit loads it asynchronously. Both paths end in
 * RefreshOkButton, so OK is enabled only when the code passes and a texture is loaded or not
 * required. Awake resolves the managers and wires listeners, and one of the Initialize overloads
 * must run before the dialog is used.
 */
using System;
using System.IO;
using CardCreator.Logic;
using CardCreator.Models;
using MaterialUI;
using UnityEngine;
using UnityEngine.UI;

namespace CardCreator.UI
{
    public class DialogInlineGraphicPrompt : StackableDialog, ITextValidator
    {
        /// <summary>
        /// Characters rejected in a code: space and both square brackets.
        /// </summary>
        private static readonly char[] invalidChars = { ' ', '[', ']' };
        
        [SerializeField] private Text title;
        [SerializeField] private MaterialInputField codeInputField;
        [SerializeField] private URIInspectorField uriField;
        [SerializeField] private ColorInspectorField tintField;
        [SerializeField] private NumericInputInspectorField scaleField;
        [SerializeField] private Vector2InspectorField offsetField;
        [SerializeField] private MaterialButton affirmativeButton;
        [SerializeField] private MaterialButton dismissiveButton;

        private InlineGraphicsManager graphicsManager;
        private InterfaceManager interfaceManager;
        private TextureManager textureManager;
        
        /// <summary>
        /// Receives, in order, the code, the raw URI text, the loaded texture (null if none has
        /// loaded), the tint, the scale with both components equal, and the offset.
        /// </summary>
        private Action<string, string, Texture2D, Color, Vector2, Vector2> onAffirmativeClicked;
        
        /// <summary>
        /// Code the dialog was opened with; keeping it unchanged skips the duplicate check unless
        /// uniqueCodeRequired is set.
        /// </summary>
        private string originalCode;
        private bool uniqueCodeRequired;
        private bool textureUriRequired;

        /// <summary>
        /// Set only by IsTextValid; together with texture it decides whether OK is clickable.
        /// </summary>
        private bool codeReady;
        private Texture2D texture;

        private void Awake()
        {
            graphicsManager = Atto.Core.Get<InlineGraphicsManager>();
            interfaceManager = Atto.Core.Get<InterfaceManager>();
            textureManager = Atto.Core.Get<TextureManager>();

            // Points the input field at this object so it finds the ITextValidator implementation
            // here; validateOnStart runs the check once when the field starts, so the OK state is
            // set before any typing.
            codeInputField.textValidator = gameObject;
            codeInputField.validateOnStart = true;
            
            SubscribeListeners();
        }

        /// <summary>
        /// Fills every field for editing an existing graphic and resets codeReady and texture, so
        /// OK stays disabled until validation runs and, when required, a texture loads for the
        /// current URI.
        /// </summary>
        public void Initialize(string title,
            string code, string textureUrl, Color tint, Vector2 scale, Vector2 offset,
            bool uniqueCodeRequired, bool textureUriRequired,
            Action<string, string, Texture2D, Color, Vector2, Vector2> onAffirmativeClicked, Action onDismissiveClicked)
        {
            var projectManager = Atto.Core.Get<ProjectManager>();
            if (projectManager.CurrentSaveFile != null)
            {
                // Gives the URI picker the open project's inline image folder as its starting
                // point; with no save file the previous default stays.
                uriField.DefaultFolder = $"{projectManager.CurrentSaveFile.Directory.FullName}/assets/images_inline";
            }
            
            originalCode = code;
            
            this.title.text = title;
            codeInputField.inputField.text = code;
            uriField.Text = textureUrl;
            tintField.Color = tint;
            // The single scale field shows the larger component, and OnOkClick returns it in both,
            // so a scale of (2, 1) comes back as (2, 2).
            scaleField.Value = Mathf.Max(scale.x, scale.y);
            offsetField.SetValue(offset);
            this.uniqueCodeRequired = uniqueCodeRequired;
            this.textureUriRequired = textureUriRequired;
            texture = null;

            this.onAffirmativeClicked = onAffirmativeClicked;
            this.onDismissiveClicked = onDismissiveClicked;

            codeReady = false;
            texture = null;
        }

        /// <summary>
        /// Set-up for a new graphic: white tint, and both a unique code and a loaded texture are
        /// required before OK enables. Title, code, URI, scale and offset keep whatever they
        /// already held.
        /// </summary>
        public void Initialize(Action<string, string, Texture2D, Color, Vector2, Vector2> onAffirmativeClicked, Action onDismissiveClicked)
        {
            this.onAffirmativeClicked = onAffirmativeClicked;
            this.onDismissiveClicked = onDismissiveClicked;
            
            tintField.Color = Color.white;
            uniqueCodeRequired = true;
            textureUriRequired = true;

            codeReady = false;
            texture = null;
        }

        /// <summary>
        /// Opens a color picker stacked over this dialog; picking a color writes it to the tint
        /// field and brings this dialog back.
        /// </summary>
        public void OnSetTintRequest()
        {
            var dialog = interfaceManager.OpenColorPickerWidget(tintField.Color, color =>
            {
                tintField.Color = color;
                RestoreDialog();
            });

            StackOtherDialog(dialog);
        }

        public void OnOkClick()
        {
            // Passes the values as shown; the URI is the typed text, not the %PROJECT%-expanded
            // path used to load the texture.
            onAffirmativeClicked?.Invoke(codeInputField.inputField.text, uriField.Text, texture, tintField.Color,
                new Vector2(scaleField.Value, scaleField.Value), offsetField.GetValue());
            Hide();
        }

        public void OnCancelClick()
        {
            onDismissiveClicked?.Invoke();
            Hide();
        }

        public void Init(MaterialInputField materialInputField)
        {
        }

        /// <summary>
        /// Runs the checks in order (empty, already used, invalid character) and stops at the first
        /// failure, writing its message under the field; every exit updates codeReady and the OK
        /// button. Example: with "star" as originalCode and uniqueCodeRequired false, leaving
        /// "star" skips the lookup, while typing "moon" when a graphic named "moon" exists fails
        /// with the duplicate message.
        /// </summary>
        public bool IsTextValid()
        {
            string code = codeInputField.inputField.text;
            if (string.IsNullOrEmpty(code))
            {
                codeInputField.validationText.text = I2.Loc.LocalizationManager.GetTranslation("Common/CantBeEmpty");
                codeReady = false;
                RefreshOkButton();
                return false;
            }

            if (uniqueCodeRequired || code != originalCode)
            {
                if (graphicsManager.Get(code) != null)
                {
                    codeInputField.validationText.text = "Code already used";
                    codeReady = false;
                    RefreshOkButton();
                    return false;
                }
            }

            // IndexOfAny gives the first offending position, so "a b[" reports the space.
            int invalid = code.IndexOfAny(invalidChars);
            if (invalid != -1)
            {
                codeInputField.validationText.text = $"'{code[invalid]}' is not a valid character";
                codeReady = false;
                RefreshOkButton();
                return false;
            }
            
            codeReady = true;
            RefreshOkButton();
            return true;
        }

        private void SubscribeListeners()
        {
            // Any change to the URI text drops the loaded texture, disabling OK when a texture is
            // required until the new URI loads.
            uriField.OnValueChanged.AddListener(value =>
            {
                texture = null;
                RefreshOkButton();
            });
            
            uriField.OnEndEdit.AddListener(uri =>
            {
                var projectManager = Atto.Core.Get<ProjectManager>();
                if (projectManager.CurrentSaveFile != null)
                {
                    // Normalizes backslashes to forward slashes and expands %PROJECT% to the
                    // project's inline image folder; with no save file open the text is loaded
                    // unchanged.
                    uri = uri.Replace('\\', '/').Replace("%PROJECT%", $"{projectManager.CurrentSaveFile.Directory.FullName}/assets/images_inline");
                }
                
                // The texture arrives asynchronously; on failure the exception is only logged and
                // texture stays null, so OK remains disabled when a texture is required.
                textureManager.GetTexture(uri).Done(entry =>
                {
                    texture = entry.Texture;
                    RefreshOkButton();
                }, exception =>
                {
                    Debug.LogException(exception);
                });
            });
            
            tintField.OnColorPicked.AddListener(color =>
            {
                tintField.Color = color;
            });

            affirmativeButton.buttonObject.onClick.AddListener(OnOkClick);
            dismissiveButton.buttonObject.onClick.AddListener(OnCancelClick);
        }

        private void RefreshOkButton()
        {
            // OK needs a valid code, plus a loaded texture whenever textureUriRequired is set.
            affirmativeButton.interactable = codeReady && (texture != null || !textureUriRequired);
        }
    }
}
