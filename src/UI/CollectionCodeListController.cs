/*
 * Keeps a list of rows in step with two stores: text code replacements and inline graphics.
 * Initialize builds rows from a variable list. After that, rows change only when the two managers
 * raise add, remove, rename, update, edit, tint or clear events. User actions on rows or on the
 * add button never change rows directly. They either enqueue commands on the history manager or
 * raise OnAddGraphicRequest and OnEditGraphicRequest for a host to handle. Manager listeners are
 * attached in Awake and detached in OnDestroy, so both managers must be registered before this
 * object wakes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using MaterialUI;
using CardCreator.Events;
using CardCreator.Logic;
using CardCreator.Utils;

namespace CardCreator.UI {
public class CollectionCodeListController: MonoBehaviour {
    /// <summary>
    /// Raised with no data when the user picks the inline graphic option in the type dropdown.
    /// </summary>
    public UnityEvent OnAddGraphicRequest = new UnityEvent();
    /// <summary>
    /// Raised with the row's InlineGraphic when a graphic row asks to be edited.
    /// </summary>
    public EventX<InlineGraphic> OnEditGraphicRequest = new EventX<InlineGraphic>("event");

    [Header("Prefabs")]
    [SerializeField] CustomCodeEntryController replacerEntryPrefab;
    [SerializeField] InlineGraphicEntryController graphicEntryPrefab;

    [Header("References")]
    [SerializeField] RectTransform entriesContainer;
    [SerializeField] MaterialUI.MaterialButton addCodeButton;
    [SerializeField] MaterialUI.MaterialDropdown codeTypeDropdown;

    // Private fields
    private CodeReplacementManager replacementManager;
    private InlineGraphicsManager graphicsManager;
    private HistoryManager historyManager;

    /// <summary>
    /// Rows are stored in the order they were added, but each new row is placed first on screen, so
    /// list order and visual order run opposite.
    /// </summary>
    private List<CustomCodeEntryController> replacerEntries;
    private List<InlineGraphicEntryController> graphicEntries;

    /// <summary>
    /// Managers must be fetched before SubscribeListeners runs, because it attaches handlers to
    /// their Events objects.
    /// </summary>
    void Awake() {
        replacementManager = Atto.Core.Get<CodeReplacementManager>();
        graphicsManager = Atto.Core.Get<InlineGraphicsManager>();
        historyManager = Atto.Core.Get<HistoryManager>();

        replacerEntries = new List<CustomCodeEntryController>();
        graphicEntries = new List<InlineGraphicEntryController>();

        SubscribeListeners();
    }

    void OnDestroy() {
        UnsubscribeListeners();
    }

    /// <summary>
    /// Appends one row per Text or Image variable and skips any other type; rows already present
    /// are kept, not cleared. Text rows take their value from the replacement manager rather than
    /// from the entry, and image rows take the InlineGraphic the graphics manager holds under the
    /// same code.
    /// </summary>
    public void Initialize(List<VariableEntry> variables) {
        for (int i = 0; i < variables.Count; i++) {
            VariableEntry entry = variables[i];
            switch (entry.Type) {
            case VariableType.Text:
                AddReplacerEntry(entry.Code, replacementManager.GetCustomString(entry.Code));
                break;
            case VariableType.Image:
                InlineGraphic graphic = graphicsManager.Get(entry.Code);
                AddInlineGraphicEntry(graphic);
                break;
            }
        }
    }

    /// <summary>
    /// Each handler casts with as and depends on being registered for exactly one event type in
    /// SubscribeListeners, since a mismatched event would leave the cast null.
    /// </summary>
    void OnAddReplacer(IEventData eventData) {
        CodeReplacementAddEvent replacerEvent = eventData as CodeReplacementAddEvent;

        AddReplacerEntry(replacerEvent.CodeReplacer.Code,
                         replacerEvent.CodeReplacer.GetCustomReplacement());
    }

    /// <summary>
    /// Requires a row with the removed code to be present, because the found row is passed straight
    /// to RemoveReplacerEntry.
    /// </summary>
    void OnRemoveReplacer(IEventData eventData) {
        CodeReplacementRemoveEvent removeEvent = eventData as CodeReplacementRemoveEvent;

        CustomCodeEntryController entry = replacerEntries.Find(x => x.Code == removeEvent.CodeReplacer.Code);
        RemoveReplacerEntry(entry);
    }

    /// <summary>
    /// The row is found by LastCode because it still holds the old code; Initialize then rewrites
    /// both fields so later lookups match the new name. For example, renaming code1 to title finds
    /// the row showing code1 and reinitializes it as title with its current replacement.
    /// </summary>
    void OnRenameReplacer(IEventData eventData) {
        CodeReplacementRenameEvent renameEvent = eventData as CodeReplacementRenameEvent;

        string newCode = renameEvent.NewCode;
        string newReplacement = renameEvent.CodeReplacer.GetCustomReplacement();

        CustomCodeEntryController entry = replacerEntries.Find(x => x.Code == renameEvent.LastCode);
        entry.Initialize(newCode, newReplacement);
    }

    /// <summary>
    /// The row is matched on the replacer's Code, which a value update leaves unchanged; only the
    /// shown value is rewritten.
    /// </summary>
    void OnUpdateReplacement(IEventData eventData) {
        CodeReplacementUpdateEvent updateEvent = eventData as CodeReplacementUpdateEvent;

        CustomCodeEntryController entry = replacerEntries.Find(
            x => x.Code == updateEvent.CodeReplacer.Code);
        entry.Initialize(updateEvent.CodeReplacer.Code, updateEvent.NewReplacement);
    }

    void OnAddInlineGraphic(IEventData eventData) {
        InlineGraphicsAddEvent graphicEvent = eventData as InlineGraphicsAddEvent;

        AddInlineGraphicEntry(graphicEvent.InlineGraphic);
    }

    void OnEditInlineGraphic(IEventData eventdata) {
        InlineGraphicsEditEvent graphicEvent = eventdata as InlineGraphicsEditEvent;

        // Rows are matched by comparing InlineGraphic with ==, and events for graphics with no row
        // are ignored. Refresh takes no arguments, so the row redraws from the graphic object it
        // already holds.
        var entry = graphicEntries.Find(x => x.InlineGraphic == graphicEvent.InlineGraphic);
        if(entry != null) {
            entry.Refresh();
        }
    }

    void OnRemoveInlineGraphic(IEventData eventData) {
        InlineGraphicsRemoveEvent graphicEvent = eventData as InlineGraphicsRemoveEvent;

        var entry = graphicEntries.Find(x => x.InlineGraphic == graphicEvent.InlineGraphic);
        if(entry != null) {
            RemoveInlineGraphicEntry(entry);
        }
    }

    void OnRenameInlineGraphic(IEventData eventData) {
        InlineGraphicsRenameEvent graphicEvent = eventData as InlineGraphicsRenameEvent;

        var entry = graphicEntries.Find(x => x.InlineGraphic == graphicEvent.InlineGraphic);
        if(entry != null) {
            entry.Refresh();
        }
    }

    void OnChangeTint(IEventData eventData) {
        InlineGraphicsChangeTintEvent graphicEvent = eventData as InlineGraphicsChangeTintEvent;

        var entry = graphicEntries.Find(x => x.InlineGraphic == graphicEvent.InlineGraphic);
        if(entry != null) {
            entry.Refresh();
        }
    }

    /// <summary>
    /// Only graphic rows are removed; replacer rows stay.
    /// </summary>
    void OnClearInlineGraphics(IEventData eventData) {
        ClearInlineGraphics();
    }

    void SubscribeListeners() {
        replacementManager.Events.AddListener(OnAddReplacer, CodeReplacementAddEvent.EVENT_TYPE);
        replacementManager.Events.AddListener(OnRemoveReplacer, CodeReplacementRemoveEvent.EVENT_TYPE);
        replacementManager.Events.AddListener(OnRenameReplacer, CodeReplacementRenameEvent.EVENT_TYPE);
        replacementManager.Events.AddListener(OnUpdateReplacement, CodeReplacementUpdateEvent.EVENT_TYPE);

        graphicsManager.Events.AddListener(OnAddInlineGraphic, InlineGraphicsAddEvent.EVENT_TYPE);
        graphicsManager.Events.AddListener(OnEditInlineGraphic, InlineGraphicsEditEvent.EVENT_TYPE);
        graphicsManager.Events.AddListener(OnRemoveInlineGraphic, InlineGraphicsRemoveEvent.EVENT_TYPE);
        graphicsManager.Events.AddListener(OnRenameInlineGraphic, InlineGraphicsRenameEvent.EVENT_TYPE);
        graphicsManager.Events.AddListener(OnChangeTint, InlineGraphicsChangeTintEvent.EVENT_TYPE);
        graphicsManager.Events.AddListener(OnClearInlineGraphics, InlineGraphicsClearEvent.EVENT_TYPE);

        // The button only opens the dropdown; the chosen type is handled in OnCodeTypeSelected.
        addCodeButton.buttonObject.onClick.AddListener(() => {
            codeTypeDropdown.Show();
        });

        codeTypeDropdown.onItemSelected.AddListener(OnCodeTypeSelected);
    }

    void UnsubscribeListeners() {
        replacementManager.Events.RemoveListener(OnAddReplacer, CodeReplacementAddEvent.EVENT_TYPE);
        replacementManager.Events.RemoveListener(OnRemoveReplacer, CodeReplacementRemoveEvent.EVENT_TYPE);
        replacementManager.Events.RemoveListener(OnRenameReplacer, CodeReplacementRenameEvent.EVENT_TYPE);
        replacementManager.Events.RemoveListener(OnUpdateReplacement, CodeReplacementUpdateEvent.EVENT_TYPE);

        graphicsManager.Events.RemoveListener(OnAddInlineGraphic, InlineGraphicsAddEvent.EVENT_TYPE);
        graphicsManager.Events.RemoveListener(OnEditInlineGraphic, InlineGraphicsEditEvent.EVENT_TYPE);
        graphicsManager.Events.RemoveListener(OnRemoveInlineGraphic, InlineGraphicsRemoveEvent.EVENT_TYPE);
        graphicsManager.Events.RemoveListener(OnRenameInlineGraphic, InlineGraphicsRenameEvent.EVENT_TYPE);
        graphicsManager.Events.RemoveListener(OnChangeTint, InlineGraphicsChangeTintEvent.EVENT_TYPE);
        graphicsManager.Events.RemoveListener(OnClearInlineGraphics, InlineGraphicsClearEvent.EVENT_TYPE);
    }

    /// <summary>
    /// The index follows the dropdown's item order: 0 adds a text replacer, 1 asks the host for an
    /// inline graphic, and any other index does nothing.
    /// </summary>
    void OnCodeTypeSelected(int option) {
        switch(option) {
        case 0:
            RequestAddReplacer();
            break;
        case 1:
            RequestAddInlineGraphic();
            break;
        }
    }

    /// <summary>
    /// The default code and value are numbered from the current count of custom replacers, so with
    /// two existing replacers the command adds code3 with value3. No row is made here; rows appear
    /// only through Initialize and the add-event handler.
    /// </summary>
    void RequestAddReplacer() {
        int replacerCount = replacementManager.GetAllCustomReplacers().Count;
        historyManager.EnqueueAction(CommandCatalog.AddCodeReplacer(
                                         string.Format("code{0}", replacerCount + 1), string.Format("value{0}", replacerCount + 1)));
    }

    void RequestRemoveReplacer(CustomCodeEntryController entry) {
        historyManager.EnqueueAction(CommandCatalog.RemoveCodeReplacer(entry.Code));
    }

    /// <summary>
    /// worldPositionStays is false, so the row keeps the prefab's local layout inside the
    /// container, and SetAsFirstSibling puts the newest row at the top. The remove callback
    /// captures this row and reads its Code at click time, so a renamed row is removed under its
    /// new code.
    /// </summary>
    void AddReplacerEntry(string code, string value) {
        var entry = GameObject.Instantiate(replacerEntryPrefab);
        entry.transform.SetParent(entriesContainer, false);
        entry.transform.SetAsFirstSibling();
        entry.Initialize(code, value);

        entry.OnRequestRemove.AddListener(() => {
            RequestRemoveReplacer(entry);
        });

        replacerEntries.Add(entry);
    }

    /// <summary>
    /// Unity defers Destroy to the end of the frame, but the list entry is dropped at once, so
    /// lookups stop finding the row immediately.
    /// </summary>
    void RemoveReplacerEntry(CustomCodeEntryController entry) {
        Destroy(entry.gameObject);
        replacerEntries.Remove(entry);
    }

    /// <summary>
    /// Takes the last row each time so nothing shifts, and each pass shrinks the list by one, so
    /// the loop ends.
    /// </summary>
    void ClearReplacers() {
        while(replacerEntries.Count > 0) {
            var entry = replacerEntries[replacerEntries.Count - 1];
            RemoveReplacerEntry(entry);
        }
    }

    void RequestAddInlineGraphic() {
        OnAddGraphicRequest.InvokeIfNotNull();
    }

    void RequestEditInlineGraphic(InlineGraphic entry) {
        if(OnEditGraphicRequest != null) {
            OnEditGraphicRequest.Invoke(entry);
        }
    }

    /// <summary>
    /// Removal is requested by the graphic's Name as read when the button is clicked.
    /// </summary>
    void RequestRemoveInlineGraphic(InlineGraphicEntryController entry) {
        historyManager.EnqueueAction(CommandCatalog.RemoveInlineGraphic(entry.InlineGraphic.Name));
    }

    /// <summary>
    /// Uses the same placement as replacer rows. The edit callback reads entry.InlineGraphic when
    /// clicked rather than reusing the graphic passed in here.
    /// </summary>
    void AddInlineGraphicEntry(InlineGraphic graphic) {
        var entry = Instantiate(graphicEntryPrefab);
        entry.transform.SetParent(entriesContainer, false);
        entry.transform.SetAsFirstSibling();
        entry.Initialize(graphic);

        entry.OnRequestRemove.AddListener(() => {
            RequestRemoveInlineGraphic(entry);
        });

        entry.OnRequestEdit.AddListener(() => {
            RequestEditInlineGraphic(entry.InlineGraphic);
        });

        graphicEntries.Add(entry);
    }

    void RemoveInlineGraphicEntry(InlineGraphicEntryController entry) {
        Destroy(entry.gameObject);
        graphicEntries.Remove(entry);
    }

    void ClearInlineGraphics() {
        while(graphicEntries.Count > 0) {
            var entry = graphicEntries[graphicEntries.Count - 1];
            RemoveInlineGraphicEntry(entry);
        }
    }
}
}
