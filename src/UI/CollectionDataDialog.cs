/*
 * Hosts the collection code list and opens inline graphic prompts, stacked over this dialog, when
 * the list asks to add or edit a graphic. A confirmed prompt enqueues an add or edit command on
 * the history manager, and either outcome calls RestoreDialog. The affirmative and dismissive
 * buttons run the callbacks stored by Initialize and then Hide.
 */
using System;
using CardCreator.Logic;
using CardCreator.Utils;
using MaterialUI;
using UnityEngine;
using I2.Loc;

namespace CardCreator.UI {
public class CollectionDataDialog: StackableDialog {
    [SerializeField] CollectionCodeListController codeListController;
    [SerializeField] MaterialUI.MaterialButton specialVariablesButton;
    [SerializeField] MaterialUI.MaterialButton affirmativeButton;
    [SerializeField] MaterialUI.MaterialButton dismissiveButton;

    VariablesManager variablesManager;
    HistoryManager historyManager;
    InterfaceManager interfaceManager;
    Action onAffirmativeClicked;

    void Awake() {
        variablesManager = Atto.Core.Get<VariablesManager>();
        historyManager = Atto.Core.Get<HistoryManager>();
        interfaceManager = Atto.Core.Get<InterfaceManager>();

        SubscribeListeners();
    }

    /// <summary>
    /// Must be called to fill the list, since the code list builds its rows from the variables
    /// passed here. Either callback may be null, because both are run through InvokeIfNotNull.
    /// </summary>
    public void Initialize(Action onAffirmativeClicked, Action onDismissiveClicked) {
        this.onAffirmativeClicked = onAffirmativeClicked;
        this.onDismissiveClicked = onDismissiveClicked;

        codeListController.Initialize(variablesManager.Variables);
    }

    void OnAddInlineGraphicRequest() {
        DialogInlineGraphicPrompt dialog = interfaceManager.OpenInlineGraphicPrompt(
        (code, textureUri, texture, tint, scale, offset) => {
            historyManager.EnqueueAction(CommandCatalog.AddInlineGraphic(
                                             code, textureUri, texture, tint, scale, offset));
            RestoreDialog();
        }, () => {
            RestoreDialog();
        });

        StackOtherDialog(dialog);
    }

    /// <summary>
    /// When the code changes, the edit is applied under the old name first and the rename second.
    /// Both are grouped into one command and enqueued once. For example, editing star and naming it
    /// sun enqueues an edit of star followed by a rename from star to sun.
    /// </summary>
    void OnEditInlineGraphicRequest(InlineGraphic graphic) {
        DialogInlineGraphicPrompt dialog = interfaceManager.OpenInlineGraphicPrompt(
            ScriptLocalization.Collection.EditInlineGraphic,
            graphic.Name,
            graphic.TextureUri,
            graphic.Tint,
            graphic.Scale,
            graphic.Offset,
            false, false,
        (code, textureUri, texture, tint, scale, offset) => {
            if(code != graphic.Name) {
                var editCommand = CommandCatalog.EditInlineGraphic(
                                      graphic.Name, textureUri, texture, tint, scale, offset);

                var renameCommand = CommandCatalog.RenameInlineGraphic(graphic.Name, code);

                historyManager.EnqueueAction(CommandCatalog.GetGroupedCommand(editCommand, renameCommand));
            } else {
                historyManager.EnqueueAction(CommandCatalog.EditInlineGraphic(
                                                 code, textureUri, texture, tint, scale, offset));
            }

            RestoreDialog();
        }, () => {
            RestoreDialog();
        });

        StackOtherDialog(dialog);
    }

    void OnOkButtonClicked() {
        onAffirmativeClicked.InvokeIfNotNull();
        Hide();
    }

    void OnCancelButtonClicked() {
        onDismissiveClicked.InvokeIfNotNull();
        Hide();
    }

    void SubscribeListeners() {
        codeListController.OnAddGraphicRequest.AddListener(OnAddInlineGraphicRequest);

        codeListController.OnEditGraphicRequest.AddListener(OnEditInlineGraphicRequest);

        // The special variables dialog is stacked the same way and needs only a close callback
        // that restores this dialog.
        specialVariablesButton.buttonObject.onClick.AddListener(() => {
            SpecialVariablesDialog dialog = interfaceManager.OpenSpecialVariablesDialog(() => {
                RestoreDialog();
            });
            StackOtherDialog(dialog);
        });

        affirmativeButton.buttonObject.onClick.AddListener(OnOkButtonClicked);
        dismissiveButton.buttonObject.onClick.AddListener(OnCancelButtonClicked);
    }
}
}
