using System;
using System.Collections.Generic;
using UnityEngine;
using MaterialUI;
using I2.Loc;
using Atto;
using CardCreator.Models;
using CardCreator.UI;
using CardCreator.UI.Dialogs;

namespace CardCreator.Logic
{
    /// <summary>
    /// This class is in charge of managing the service of dialog windows in the application. These dialogs can be simple alerts or
    /// more elaborate widgets elements like the ColorPicker or the IconPicker.
    /// </summary>
    public class InterfaceManager
    {
        // Cache for stored dialogs. Not all dialogs are cached, only those that are likely to be opened many times.
        protected ColorPicker colorPickerCache = null;

        // Dialog prefabs for MaterialDialog widgets that are not provided by Android MaterialUI Library
        public static readonly string ColorPickerPrefabPath = "UI/Dialogs/DialogColorPicker";
        /// <summary>
        /// These paths are passed to DialogManager.CreateCustomDialog, so moving or renaming a
        /// dialog prefab means updating the matching path here.
        /// </summary>
        public static readonly string IconPickerPrefabPath = "UI/Dialogs/DialogIconPicker";
        public static readonly string BlueprintPickerPrefabPath = "UI/Dialogs/DialogBlueprintPicker";
        public static readonly string DialogCollectionDataPrefabPath = "UI/Dialogs/DialogCollectionData";
        public static readonly string DialogEventLogPrefabPath = "UI/Dialogs/DialogEventLog";
        public static readonly string DialogRecentProjectsPrefabPath = "UI/Dialogs/DialogRecentProjects";
        public static readonly string DialogRenameCardsTTSPrefabPath = "UI/Dialogs/DialogRenameCardsTTS";
        public static readonly string DialogRestoreBackupPrefabPath = "UI/Dialogs/DialogRestoreBackup";
        public static readonly string InlineGraphicPromptPrefabPath = "UI/Dialogs/DialogInlineGraphicPrompt";
        public static readonly string SpecialVariablesPrefabPath = "UI/Dialogs/DialogSpecialVariables";
        public static readonly string DynamicDialogPrefabPath = "UI/Dialogs/DialogDynamic";
        public static readonly string FontPickerPrefabPath = "UI/Dialogs/DialogFontPicker";

        // Stylize new dialogs
        static readonly Color32 ValmemexMainColor = new Color32(89, 191, 215, 255);

        /// <summary>
        /// Deselect current selected object on screen, if there is any. UI element selection is not automatically reseted when a new dialog
        /// is displayed. If the user spaces on the scene specting the dialog control, then any visible interface element with focus might receive
        /// the space event as well. To do this, Unity provides a method on the event system to deselect the current selected game object.
        /// </summary>
        private void DeselectCurrentItem()
        {
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
        }

        /// <summary>
        /// Show a Toast notification
        /// </summary>
        /// <param name="text"></param>
        public void ShowToast(string text)
        {
            ToastManager.Show(text, null);
        }

        /// <summary>
        /// Display a linear dialog in the middle of screen with a message and a loading bar that remains visible until Hide() is called.
        /// </summary>
        /// <param name="bodyText">Body message to display</param>
        /// <returns></returns>
        public DialogProgress ShowLoadingDialog(string bodyText)
        {
            // Every Open/Show method deselects first, before the dialog exists, so a dialog that
            // selects its own field afterwards keeps that selection.
            DeselectCurrentItem();
            return DialogManager.ShowProgressLinear(bodyText);
        }

        /// <summary>
        /// Display a circular dialog in the middle of screen with a message and a loading cirle that remains visible until Hide() is called
        /// </summary>
        /// <param name="bodyText">Body message to display</param>
        /// <param name="autoShowModal">Show this dialog instantly</param>
        /// <returns></returns>
        public DialogProgress ShowCircularLoadingDialog(string bodyText, bool autoShowModal = true)
        {
            DeselectCurrentItem();
            // With autoShowModal false the dialog is created and initialized but stays hidden
            // until the caller calls ShowModal on the returned instance.
            DialogProgress dialog = DialogManager.CreateProgressCircular();
            dialog.Initialize(bodyText);
            if (autoShowModal)
            {
                dialog.ShowModal();
            }
            return dialog;
        }

        /// <summary>
        /// Display a simple dialog with message and an optional title. It can also be linked with a callback action that must be invoked when the
        /// dialog is closed.
        /// </summary>
        /// <param name="title">Title of the dialog. Set to empty string or null if there is any title needed.</param>
        /// <param name="message">Any string as the message</param>
        /// <param name="onClose">The callback to execute when the dialog is closed.</param>
        public void OpenModalMessageBoxWindow(string title, string message, Action onClose = null)
        {
            DeselectCurrentItem();
            // A single button, labelled with the localized "Common/Accept" text, carries the
            // onClose callback.
            DialogManager.ShowAlert(message, onClose, LocalizationManager.GetTranslation("Common/Accept"), title);
        }

        /// <summary>
        /// Display a simple dialog with message, an optional title and up to two buttons as actions. One button represents
        /// and affirmative action (i.e. Ok) and the other can represent a nagative action (i.e. Cancel).
        /// </summary>
        /// <param name="title">Title of the dialog. Set to empty string or null if there is any title needed.</param>
        /// <param name="message">Any string as the message</param>
        /// <param name="affirmativeButtonText">Text for the affirmative button</param>
        /// <param name="onAffirmativeButtonClick">Callback to be executed when the affirmative button is clicked</param>
        /// <param name="dismissiveButtonText">Text for the negative button</param>
        /// <param name="onDismissiveButtonClick">Callback to be executed when the negative button is clicked</param>
        public DialogAlert OpenModalMessageBoxWindow(string title, string message, ImageData icon,
                                                     string affirmativeButtonText, Action onAffirmativeButtonClick,
                                                     string dismissiveButtonText, Action onDismissiveButtonClick)
        {
            DeselectCurrentItem();
            // ShowAlert takes the message first and the title fourth, unlike this method's own
            // parameter order. The returned alert lets the caller hide it.
            return DialogManager.ShowAlert(message, onAffirmativeButtonClick, affirmativeButtonText,
                                           title, icon, onDismissiveButtonClick, dismissiveButtonText);
        }

        /// <summary>
        /// Display a dialog with a single input field to get data from the user and an optional title
        /// </summary>
        /// <param name="title">Title of the dialog</param>
        /// <param name="firstFieldName">Name for the input field</param>
        /// <param name="onAccept">Callback to be executed when the dialog is accepted</param>
        /// <param name="onCancel">Callback to be executed when the dialog is canceled</param>
        /// <param name="firstFieldValue">Initial value for the first input field</param>
        /// <param name="validator">Optional text validator to process each user input key</param>
        public DialogPrompt OpenModalWindowPrompt(string title, string firstFieldName, Action<string> onAccept,
                                                  Action onCancel = null, string firstFieldValue = "",
                                                  ITextValidator validator = null)
        {
            DeselectCurrentItem();

            DialogPrompt prompt = DialogManager.CreatePrompt();
            prompt.Initialize(
                firstFieldName: firstFieldName,
                onAffirmativeButtonClicked: onAccept,
                affirmativeButtonText: LocalizationManager.GetTranslation("Common/Accept"),
                title: title,
                onDismissiveButtonClicked: onCancel,
                dismissiveButtonText: LocalizationManager.GetTranslation("Common/Cancel"));
            // The initial value is written only after the field is styled, so it is set under the
            // same 2000-character limit as typed input.
            StylizeInputField(prompt.firstInputField, validator);
            prompt.firstInputField.inputField.text = firstFieldValue;

            // The prompt gets its own Canvas and GraphicRaycaster before Show, so it is displayed
            // with them already in place and can receive pointer events.
            AddCanvas(prompt.gameObject);
            prompt.Show();
            return prompt;
        }

        /// <summary>
        /// Display a dialog with two input fields to get data from the user.
        /// </summary>
        /// <param name="title">Title of the dialog</param>
        /// <param name="firstFieldName">Name for the ffirst input field</param>
        /// <param name="secondFieldName">Name for the second input field</param>
        /// <param name="onAccept">Callback to be executed when the dialog is accepted</param>
        /// <param name="onCancel">Callback to be executed when the dialog is canceled</param>
        /// <param name="firstValidator">Optional text validator to process each user input key on the first input field</param>
        /// <param name="secondValidator">Optional text validator to process each user input key on the second input field</param>
        public MaterialUI.DialogPrompt OpenModalWindowPrompt(string title, string firstFieldName, string secondFieldName, Action<string, string> onAccept,
                                                             Action onCancel = null, ITextValidator firstValidator = null, ITextValidator secondValidator = null)
        {
            DeselectCurrentItem();

            DialogPrompt prompt = DialogManager.CreatePrompt();
            prompt.Initialize(
                firstFieldName: firstFieldName,
                secondFieldName: secondFieldName,
                onAffirmativeButtonClicked: onAccept,
                affirmativeButtonText: LocalizationManager.GetTranslation("Common/Accept"),
                title: title,
                onDismissiveButtonClicked: onCancel,
                dismissiveButtonText: LocalizationManager.GetTranslation("Common/Cancel"));
            // Each field takes its own validator. A null validator keeps the prefab's default, and
            // this overload sets no initial text.
            StylizeInputField(prompt.firstInputField, firstValidator);
            StylizeInputField(prompt.secondInputField, secondValidator);

            AddCanvas(prompt.gameObject);
            prompt.Show();
            return prompt;
        }


        /// <summary>
        /// Display a color picker widget to update the user selection
        /// </summary>
        /// <param name="currentColor">The initial color to display in the widget.</param>
        /// <param name="onColorSelect">A callback that will be executed when the user selects a new color</param>
        /// <returns></returns>
        public ColorPicker OpenColorPickerWidget(Color currentColor, Action<Color> onColorSelect)
        {
            DeselectCurrentItem();
            // The cached instance is reused, so it is raised to the last sibling to draw above
            // dialogs opened since its last use.
            ColorPicker picker = GetColorPicker();
            picker.transform.SetAsLastSibling();
            // Initialize runs on every open to replace the color and callback left over from the
            // previous use of the shared picker.
            picker.Initialize(currentColor, onColorSelect, null);
            picker.Show();

            /// The current animator (TemplateUI.DialogShowHideAnimator) instantiates a new background game object when the dialog is shown
            /// and destroys it when the dialog is hidden. The new background has an image component with a callback to close the dialog
            /// if it receives an interaction event. This callback cannot be overridden or implemented like the other callbacks of
            /// the MaterialUI dialogs. To prevent the new background canvas from overlaping the color picker, set it always to
            /// the second last children.
            Transform background = picker.dialogAnimator.background.transform;
            // This must run after Show, because the background only exists once the dialog is
            // shown. With 6 children under a parent whose last child is the picker, index 4 places
            // the background right under the picker at index 5.
            background.SetSiblingIndex(background.parent.childCount - 2);
            return picker;
        }

        /// <summary>
        /// The picker is created lazily and only once. If the instance is destroyed, Unity's
        /// overloaded null check makes the test true and a new one is created.
        /// </summary>
        private ColorPicker GetColorPicker()
        {
            DeselectCurrentItem();
            if (colorPickerCache == null)
            {
                colorPickerCache = DialogManager.CreateCustomDialog<ColorPicker>(ColorPickerPrefabPath, true);
                // The picker is kept alive when hidden so later opens reuse it. With the default
                // behaviour the cache would point at a destroyed object after every close.
                colorPickerCache.destroyOnHide = false;
            }
            return colorPickerCache;
        }

        /// <summary>
        /// Display an icon picker widget to update or add an icon for the main design layer
        /// </summary>
        /// <param name="currentIcon">The initial image to display in the widget</param>
        /// <param name="onIconSelect">A callback that will be exeuted when the user selects a new icon</param>
        public void OpenIconPickerDialog(IconImageData currentIcon, Action<Icon> onIconSelect, bool requirePrimaryColor = false, bool requireSecondaryColor = false)
        {
            DeselectCurrentItem();
            IconPicker dialog = DialogManager.CreateCustomDialog<IconPicker>(IconPickerPrefabPath, true);
            dialog.Initialize(currentIcon, onIconSelect, null, requirePrimaryColor, requireSecondaryColor);
            dialog.Show();
        }

        public void OpenIconPickerDialog(Icon currentIcon, Action<Icon> onIconSelect, bool requirePrimaryColor, bool requireSecondaryColor)
        {
            DeselectCurrentItem();
            // This overload starts from an Icon instead of IconImageData and also puts keyboard
            // focus in the picker's text field.
            IconPicker dialog = DialogManager.CreateCustomDialog<IconPicker>(IconPickerPrefabPath, true);
            dialog.Initialize(currentIcon, onIconSelect, null, requirePrimaryColor, requireSecondaryColor);
            // Selecting the field after DeselectCurrentItem and before Show lets the user type at
            // once without this selection being cleared.
            dialog.materialInputField.inputField.Select();
            dialog.Show();
        }

        public void OpenBlueprintPickerDialog(List<CardFormat> formatList,
                                              CardFormat defaultFormat,
                                              Action<CardFormat, bool> onFormatSelect)
        {
            DeselectCurrentItem();
            BlueprintPicker dialog = DialogManager.CreateCustomDialog<BlueprintPicker>(BlueprintPickerPrefabPath, true);
            dialog.Initialize(formatList, defaultFormat, onFormatSelect, null);
            dialog.Show();
        }

        public void OpenCollectionDataDialog(Action onAffirmativeClicked,
                                             Action onDismissiveClicked)
        {
            DeselectCurrentItem();
            CollectionDataDialog dialog = DialogManager.CreateCustomDialog<CollectionDataDialog>(DialogCollectionDataPrefabPath, true);
            dialog.Initialize(onAffirmativeClicked, onDismissiveClicked);
            dialog.Show();
        }

        public void OpenEventLogDialog(Action onAffirmativeClicked)
        {
            DeselectCurrentItem();
            EventLogDialog dialog = DialogManager.CreateCustomDialog<EventLogDialog>(DialogEventLogPrefabPath, false);
            dialog.Initialize(onAffirmativeClicked);
            dialog.Show();
        }

        public void OpenRecentProjectsDialog(Action<string> onProjectSelected)
        {
            DeselectCurrentItem();
            RecentProjectsDialog dialog = DialogManager.CreateCustomDialog<RecentProjectsDialog>(DialogRecentProjectsPrefabPath, false);
            dialog.Initialize(onProjectSelected);
            dialog.Show();
        }

        public void OpenRenameCardsTTSDialog()
        {
            DeselectCurrentItem();
            RenameCardsTTSDialog dialog = DialogManager.CreateCustomDialog<RenameCardsTTSDialog>(DialogRenameCardsTTSPrefabPath, false);
            dialog.Initialize();
            dialog.Show();
        }

        public void OpenRestoreBackupDialog()
        {
            DeselectCurrentItem();
            RestoreBackupDialog dialog = DialogManager.CreateCustomDialog<RestoreBackupDialog>(DialogRestoreBackupPrefabPath, false);
            dialog.Initialize();
            dialog.Show();
        }

        public DialogInlineGraphicPrompt OpenInlineGraphicPrompt(string title,
                                                                 string code,
                                                                 string textureUri,
                                                                 Color tint,
                                                                 Vector2 scale,
                                                                 Vector2 offset,
                                                                 bool uniqueCodeRequired,
                                                                 bool textureUriRequired,
                                                                 Action<string, string, Texture2D, Color, Vector2, Vector2> onAffirmativeClicked,
                                                                 Action onDismissiveClicked)
        {
            DeselectCurrentItem();
            DialogInlineGraphicPrompt dialog = DialogManager.CreateCustomDialog<DialogInlineGraphicPrompt>(InlineGraphicPromptPrefabPath, true);
            dialog.Initialize(title, code, textureUri, tint, scale, offset, uniqueCodeRequired, textureUriRequired, onAffirmativeClicked, onDismissiveClicked);
            dialog.Show();
            return dialog;
        }

        public DialogInlineGraphicPrompt OpenInlineGraphicPrompt(Action<string, string, Texture2D, Color, Vector2, Vector2> onAffirmativeClicked,
                                                                 Action onDismissiveClicked)
        {
            DeselectCurrentItem();
            DialogInlineGraphicPrompt dialog = DialogManager.CreateCustomDialog<DialogInlineGraphicPrompt>(InlineGraphicPromptPrefabPath, true);
            dialog.Initialize(onAffirmativeClicked, onDismissiveClicked);
            dialog.Show();
            return dialog;
        }

        public SpecialVariablesDialog OpenSpecialVariablesDialog(Action onAffirmativeClicked)
        {
            DeselectCurrentItem();
            SpecialVariablesDialog dialog = DialogManager.CreateCustomDialog<SpecialVariablesDialog>(SpecialVariablesPrefabPath, true);
            dialog.Initialize(onAffirmativeClicked);
            dialog.Show();
            return dialog;
        }

        public DynamicDialog OpenDynamicDialog(string title,
                                               string body,
                                               params DialogButtonInfo[] buttons)
        {
            DeselectCurrentItem();
            DynamicDialog dialog = DialogManager.CreateCustomDialog<DynamicDialog>(DynamicDialogPrefabPath, true);
            dialog.Initialize(title, body, buttons);
            dialog.Show();
            return dialog;
        }

        public FontPicker OpenFontDialog(Action<string> onAffirmativeClicked,
                                         Action onDismissiveClicked)
        {
            DeselectCurrentItem();
            FontPicker dialog = DialogManager.CreateCustomDialog<FontPicker>(FontPickerPrefabPath, true);
            dialog.Initialize(onAffirmativeClicked, onDismissiveClicked);
            dialog.Show();
            return dialog;
        }

        /// <summary>
        /// Display a short message as a Snackbar with one action link
        /// </summary>
        /// <param name="content">Text content</param>
        /// <param name="actionName">Action text</param>
        /// <param name="onActionButtonClicked">Action to execute when the link is clicked</param>
        public void ShowSnackbar(string content, string actionName, Action onActionButtonClicked)
        {
            SnackbarManager.Show(content, actionName, onActionButtonClicked);
        }

        /// <summary>
        /// Display a short message as a Snackbar with one action link with a custom display duration
        /// </summary>
        /// <param name="content">Text content</param>
        /// <param name="actionName">Action text</param>
        /// <param name="onActionButtonClicked">Action to execute when the link is clicked</param>
        public void ShowSnackbar(string content, float duration, string actionName, Action onActionButtonClicked)
        {
            SnackbarManager.Show(content, duration, actionName, onActionButtonClicked);
        }

        /// <summary>
        /// Applies the main accent color to every active-state part of a prompt field and caps its
        /// length. Called once per field before the prompt is shown.
        /// </summary>
        private void StylizeInputField(MaterialInputField inputField, ITextValidator validator)
        {
            inputField.leftContentActiveColor = ValmemexMainColor;
            inputField.rightContentActiveColor = ValmemexMainColor;
            inputField.hintTextActiveColor = ValmemexMainColor;
            inputField.lineActiveColor = ValmemexMainColor;
            inputField.counterActiveColor = ValmemexMainColor;
            // Every prompt field is limited to 2000 characters, whatever the caller passes as an
            // initial value or validator.
            inputField.inputField.characterLimit = 2000;
            // A null validator leaves any validator already on the field untouched rather than
            // clearing it.
            if (validator != null)
            {
                inputField.customTextValidator = validator;
            }
        }

        /// <summary>
        /// Gives the dialog object its own Canvas plus a GraphicRaycaster. A Canvas without a
        /// raycaster would draw but receive no clicks.
        /// </summary>
        private void AddCanvas(GameObject gameObject)
        {
            gameObject.GetAddComponent<Canvas>();
            gameObject.GetAddComponent<UnityEngine.UI.GraphicRaycaster>();
        }
    }
}
