/*
 * Shows one row per inline graphic and keeps the rows matching the graphics manager by reacting to
 * its add, edit, remove, rename, tint and clear events. Initialize replaces every row with the
 * given list. A row's remove button enqueues a removal command on the history manager, while add
 * and edit requests are only raised as events for a host to handle. One-time setup is done by
 * InitializeAsAwake, which both Awake and Initialize call, so Initialize also works if it runs
 * before Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using MaterialUI;
using CardCreator.Events;
using CardCreator.Logic;
using I2.Loc;
using CardCreator.Utils;

namespace CardCreator.UI {
public class CollectionInlineGraphicListController: MonoBehaviour {
    public UnityEvent OnAddGraphicRequest = new UnityEvent();
    public EventX<InlineGraphic> OnEditGraphicRequest = new EventX<InlineGraphic>("event");

    [Header("Prefabs")]
    [SerializeField] InlineGraphicEntryController entryPrefab;

    [Header("References")]
    [SerializeField] RectTransform listContainer;
    [SerializeField] MaterialUI.MaterialButton AddEntryButton;

    // Private fields
    private InlineGraphicsManager graphicsManager;
    private HistoryManager historyManager;

    private List<InlineGraphicEntryController> entries;
    /// <summary>
    /// Guards InitializeAsAwake so managers are fetched, the list is created and listeners are
    /// attached only once, whichever of Awake or Initialize comes first.
    /// </summary>
    private bool isInitializedAsAwake;

    void Awake() {
        InitializeAsAwake();
    }

    void OnDestroy() {
        UnsubscribeListeners();
    }

    /// <summary>
    /// Clears existing rows first, so calling it again rebuilds the list rather than duplicating
    /// rows; rows follow the order of the given list.
    /// </summary>
    public void Initialize(List<InlineGraphic> graphics) {
        InitializeAsAwake();
        Clear();
        for(int i = 0; i < graphics.Count; i++) {
            AddEntry(graphics[i]);
        }
    }

    /// <summary>
    /// The cast with as relies on this handler being registered only for the add event type.
    /// </summary>
    void OnAddInlineGraphic(IEventData eventData) {
        InlineGraphicsAddEvent graphicEvent = eventData as InlineGraphicsAddEvent;

        AddEntry(graphicEvent.InlineGraphic);
    }

    /// <summary>
    /// Rows are found by comparing InlineGraphic with ==, and graphics with no row are ignored.
    /// Refresh redraws the row from the graphic object it already holds.
    /// </summary>
    void OnEditInlineGraphic(IEventData eventdata) {
        InlineGraphicsEditEvent graphicEvent = eventdata as InlineGraphicsEditEvent;

        var entry = entries.Find(x => x.InlineGraphic == graphicEvent.InlineGraphic);
        if(entry != null) {
            entry.Refresh();
        }
    }

    void OnRemoveInlineGraphic(IEventData eventData) {
        InlineGraphicsRemoveEvent graphicEvent = eventData as InlineGraphicsRemoveEvent;

        var entry = entries.Find(x => x.InlineGraphic == graphicEvent.InlineGraphic);
        if(entry != null) {
            RemoveEntry(entry);
        }
    }

    void OnRenameInlineGraphic(IEventData eventData) {
        InlineGraphicsRenameEvent graphicEvent = eventData as InlineGraphicsRenameEvent;

        var entry = entries.Find(x => x.InlineGraphic == graphicEvent.InlineGraphic);
        if(entry != null) {
            entry.Refresh();
        }
    }

    void OnChangeTint(IEventData eventData) {
        InlineGraphicsChangeTintEvent graphicEvent = eventData as InlineGraphicsChangeTintEvent;

        var entry = entries.Find(x => x.InlineGraphic == graphicEvent.InlineGraphic);
        if(entry != null) {
            entry.Refresh();
        }
    }

    /// <summary>
    /// The clear event empties only this list of rows; the manager is not called.
    /// </summary>
    void OnClear(IEventData eventData) {
        Clear();
    }

    void SubscribeListeners() {
        graphicsManager.Events.AddListener(OnAddInlineGraphic, InlineGraphicsAddEvent.EVENT_TYPE);
        graphicsManager.Events.AddListener(OnEditInlineGraphic, InlineGraphicsEditEvent.EVENT_TYPE);
        graphicsManager.Events.AddListener(OnRemoveInlineGraphic, InlineGraphicsRemoveEvent.EVENT_TYPE);
        graphicsManager.Events.AddListener(OnRenameInlineGraphic, InlineGraphicsRenameEvent.EVENT_TYPE);
        graphicsManager.Events.AddListener(OnChangeTint, InlineGraphicsChangeTintEvent.EVENT_TYPE);
        graphicsManager.Events.AddListener(OnClear, InlineGraphicsClearEvent.EVENT_TYPE);

        // The add button raises OnAddGraphicRequest directly, with no type menu in between.
        AddEntryButton.buttonObject.onClick.AddListener(RequestAddInlineGraphic);
    }

    void UnsubscribeListeners() {
        graphicsManager.Events.RemoveListener(OnAddInlineGraphic, InlineGraphicsAddEvent.EVENT_TYPE);
        graphicsManager.Events.RemoveListener(OnEditInlineGraphic, InlineGraphicsEditEvent.EVENT_TYPE);
        graphicsManager.Events.RemoveListener(OnRemoveInlineGraphic, InlineGraphicsRemoveEvent.EVENT_TYPE);
        graphicsManager.Events.RemoveListener(OnRenameInlineGraphic, InlineGraphicsRenameEvent.EVENT_TYPE);
        graphicsManager.Events.RemoveListener(OnChangeTint, InlineGraphicsChangeTintEvent.EVENT_TYPE);
        graphicsManager.Events.RemoveListener(OnClear, InlineGraphicsClearEvent.EVENT_TYPE);
    }

    void RequestAddInlineGraphic() {
        OnAddGraphicRequest.InvokeIfNotNull();
    }

    void RequestEditInlineGraphic(InlineGraphic entry) {
        if(OnEditGraphicRequest != null) {
            OnEditGraphicRequest.Invoke(entry);
        }
    }

    void RequestRemove(InlineGraphicEntryController entry) {
        historyManager.EnqueueAction(CommandCatalog.RemoveInlineGraphic(entry.InlineGraphic.Name));
    }

    /// <summary>
    /// Rows are appended after existing ones, keeping the order they arrive in. The edit callback
    /// reads entry.InlineGraphic at click time.
    /// </summary>
    void AddEntry(InlineGraphic graphic) {
        var entry = Instantiate(entryPrefab);
        entry.transform.SetParent(listContainer, false);
        entry.Initialize(graphic);

        entry.OnRequestRemove.AddListener(() => {
            RequestRemove(entry);
        });

        entry.OnRequestEdit.AddListener(() => {
            RequestEditInlineGraphic(entry.InlineGraphic);
        });

        entries.Add(entry);
    }

    /// <summary>
    /// The list entry is dropped at once, while Unity destroys the object at the end of the frame.
    /// </summary>
    void RemoveEntry(InlineGraphicEntryController entry) {
        Destroy(entry.gameObject);
        entries.Remove(entry);
    }

    /// <summary>
    /// Removing from the end avoids shifting, and each pass removes one row, so the loop ends.
    /// </summary>
    void Clear() {
        while(entries.Count > 0) {
            var entry = entries[entries.Count - 1];
            RemoveEntry(entry);
        }
    }

    void InitializeAsAwake() {
        if(!isInitializedAsAwake) {
            graphicsManager = Atto.Core.Get<InlineGraphicsManager>();
            historyManager = Atto.Core.Get<HistoryManager>();

            entries = new List<InlineGraphicEntryController>();
            SubscribeListeners();
            isInitializedAsAwake = true;
        }
    }
}
}
