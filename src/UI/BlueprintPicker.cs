/*
 * Shows a dialog that lists card formats (blueprints) as entries, shows a scaled preview and the
 * name of the selected one, and reports the user's choice through a callback. Initialize builds
 * the list and picks the default. Clicking an entry opens a dialog offering cancel, duplicate or
 * link. Link selects the format and confirms. Duplicate asks for a name and enqueues a grouped
 * duplicate-and-rename command, and the duplicate event that follows from the project manager
 * selects the copy and confirms. Project manager events also add and remove entries while the
 * component exists, keeping the list in step with the project.
 */
using Atto;
using CardCreator.Events;
using CardCreator.Models;
using CardCreator.UnityEvents;
using MaterialUI;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace CardCreator.UI
{
    public class BlueprintPicker : StackableDialog
    {
        [Header("Prefabs")]
        [SerializeField] private BlueprintPickerFormatEntry formatEntryPrefab = null;

        [Header("References")]
        [SerializeField] private RectTransform cardPreview = null;
        [SerializeField] private Text previewName = null;
        [Space]
        [SerializeField] private VerticalLayoutGroup verticalLayout = null;
        [SerializeField] private MaterialButton newBlueprintButton = null;

        /// <summary>
        /// maxSideSize caps the longer side of the selected-format preview, in the same units as
        /// sizeDelta.
        /// </summary>
        [Header("Settings")]
        [SerializeField] private float maxSideSize = 180;

        private Logic.InterfaceManager interfaceManager = null;
        private Logic.ProjectManager projectManager = null;

        /// <summary>
        /// This is the format passed to the affirmative callback. It is set by RefreshSelected or
        /// by a duplicate event, and it can be null when no default format was given.
        /// </summary>
        private CardFormat selectedFormat = null;
        private System.Action<CardFormat, bool> onAffirmativeClicked = null;

        /// <summary>
        /// Kept in the same order as the layout's children, because each insert also sets the new
        /// child's sibling index to the same position.
        /// </summary>
        private List<BlueprintPickerFormatEntry> entries = null;
        /// <summary>
        /// The dialog size is captured in Awake and restored on every Initialize, so a size from an
        /// earlier showing does not carry over.
        /// </summary>
        private Vector2 initialSize = Vector2.zero;

        /// <summary>
        /// Tells the callback whether the user asked for a brand-new blueprint instead of the
        /// selected one. It is reset in Initialize and set only by the new-blueprint button.
        /// </summary>
        private bool createNewBlueprint = false;


        /// <summary>
        /// Subscriptions are made here rather than in Initialize, so the list follows project
        /// format changes for the whole lifetime of the component; OnDestroy removes them.
        /// </summary>
        private void Awake()
        {
            projectManager = Core.Get<Logic.ProjectManager>();
            interfaceManager = Core.Get<Logic.InterfaceManager>();
            initialSize = rectTransform.sizeDelta;

            newBlueprintButton.buttonObject.onClick.AddListener(RequestCreateBlueprint);
            entries = new List<BlueprintPickerFormatEntry>();
            SubscribeListeners();
        }

        private void OnDestroy()
        {
            UnsubscribeListeners();
        }

        /// <summary>
        /// Call this each time the dialog is shown. It replaces both callbacks, rebuilds all
        /// entries from availableFormats and selects defaultFormat, which may be null to show no
        /// preview.
        /// </summary>
        public void Initialize(List<CardFormat> availableFormats, CardFormat defaultFormat, System.Action<CardFormat, bool> onAffirmativeClicked, System.Action onDismissiveClicked)
        {
            this.onAffirmativeClicked = onAffirmativeClicked;
            this.onDismissiveClicked = onDismissiveClicked;

            PopulateContainer(availableFormats);
            RefreshSelected(defaultFormat);

            rectTransform.sizeDelta = initialSize;
            createNewBlueprint = false;
        }

        /// <summary>
        /// Redraws every entry's name, description and preview from its current format without
        /// rebuilding the list.
        /// </summary>
        public void Refresh()
        {
            foreach (BlueprintPickerFormatEntry entry in entries)
            {
                entry.RefreshView();
            }
        }

        /// <summary>
        /// Drops the entry whose Format matches the removed one; if none matches, nothing changes.
        /// </summary>
        private void OnFormatRemovedEvent(IEventData eventData)
        {
            var formatEvent = eventData as ProjectManagerRemoveFormatEvent;
            var entry = entries.Find(x => x.Format == formatEvent.Format);

            if (entry != null)
            {
                entries.Remove(entry);
                Destroy(entry.gameObject);
            }
        }

        /// <summary>
        /// Places the new entry at the index the event reports, so both the list and the layout
        /// follow the project's format order.
        /// </summary>
        private void OnNewFormatEvent(IEventData eventData)
        {
            var newFormatEvent = eventData as ProjectManagerNewFormatEvent;
            AddFormatEntry(newFormatEvent.Format, newFormatEvent.Index);
        }

        /// <summary>
        /// Runs after a duplicate command executes: the copy becomes the selection, and the dialog
        /// confirms and hides at once. A null format leaves the dialog open.
        /// </summary>
        private void OnFormatDuplicate(IEventData eventData)
        {
            ProjectManagerDuplicateFormatEvent duplicateFormatEvent = eventData as ProjectManagerDuplicateFormatEvent;

            if (duplicateFormatEvent.Format != null)
            {
                selectedFormat = duplicateFormatEvent.Format;
                OnOkButtonClicked();
            }
        }

        private void EntrySelected(CardFormat format)
        {
            RefreshSelected(format);
            OnOkButtonClicked();
        }

        /// <summary>
        /// Acts as if the last entry had been clicked, which opens the link dialog; it expects at
        /// least one entry.
        /// </summary>
        public void SelectLastEntry()
        {
            var entry = entries[entries.Count - 1];
            entry.OnClick.InvokeIfNotNull(entry.Format);
        }

        /// <summary>
        /// Confirms with whatever format is currently selected and passes true as the second
        /// callback argument.
        /// </summary>
        private void RequestCreateBlueprint()
        {
            createNewBlueprint = true;
            OnOkButtonClicked();
        }

        /// <summary>
        /// Every confirming path ends here. The callback is optional, but the dialog hides either
        /// way.
        /// </summary>
        private void OnOkButtonClicked()
        {
            if (onAffirmativeClicked != null)
            {
                onAffirmativeClicked.Invoke(selectedFormat, createNewBlueprint);
            }

            Hide();
        }

        private void OnCancelButtonClicked()
        {
            onDismissiveClicked.InvokeIfNotNull();
            Hide();
        }

        private void SubscribeListeners()
        {
            projectManager.Events.AddListener(OnFormatRemovedEvent, ProjectManagerRemoveFormatEvent.EVENT_TYPE);
            projectManager.Events.AddListener(OnNewFormatEvent, ProjectManagerNewFormatEvent.EVENT_TYPE);
            projectManager.Events.AddListener(OnFormatDuplicate, ProjectManagerDuplicateFormatEvent.EVENT_TYPE);
        }

        private void UnsubscribeListeners()
        {
            projectManager.Events.RemoveListener(OnFormatRemovedEvent, ProjectManagerRemoveFormatEvent.EVENT_TYPE);
            projectManager.Events.RemoveListener(OnNewFormatEvent, ProjectManagerNewFormatEvent.EVENT_TYPE);
            projectManager.Events.RemoveListener(OnFormatDuplicate, ProjectManagerDuplicateFormatEvent.EVENT_TYPE);
        }

        /// <summary>
        /// Existing entries are destroyed and forgotten before the formats are added in order, so
        /// entry i matches formatList[i].
        /// </summary>
        private void PopulateContainer(List<CardFormat> formatList)
        {
            foreach (BlueprintPickerFormatEntry entry in entries)
            {
                Destroy(entry.gameObject);
            }
            entries.Clear();

            for (int i = 0; i < formatList.Count; i++)
            {
                AddFormatEntry(formatList[i], i);
            }
        }

        private void AddFormatEntry(CardFormat format, int index)
        {
            var formatEntry = Instantiate(formatEntryPrefab, verticalLayout.transform);
            formatEntry.Initialize(format);
            formatEntry.GetComponent<RectTransform>().localScale = Vector3.one;
            // The sibling index matches the entry's slot in entries; for example, index 0 puts it
            // first in the vertical layout.
            formatEntry.transform.SetSiblingIndex(index);

            formatEntry.OnClick.AddListener(
                cardFormat =>
                {
                    // A click does not select directly; it stacks a confirmation dialog. Cancel
                    // only restores this picker, Duplicate restores it and then asks for a name,
                    // and Link selects and confirms before restoring.
                    DynamicDialog dialog = interfaceManager.OpenDynamicDialog(
                           I2.Loc.ScriptLocalization.Collection.LinkBlueprintTitle,
                            I2.Loc.ScriptLocalization.Collection.LinkBlueprintBody,
                            new DialogButtonInfo[] {
                                   new DialogButtonInfo(I2.Loc.ScriptLocalization.Common.Cancel.ToUpper(), () => { RestoreDialog(); }),
                                   new DialogButtonInfo(I2.Loc.ScriptLocalization.Common.Duplicate.ToUpper(), () => { RestoreDialog(); RequestDuplicateBlueprint(cardFormat); }),
                                   new DialogButtonInfo(I2.Loc.ScriptLocalization.Common.Link.ToUpper(), () => { EntrySelected(cardFormat); RestoreDialog(); }),
                            }
                    );
                    StackOtherDialog(dialog);
                }
            );

            // The entry's right-click menu duplicates directly and skips the confirmation dialog.
            formatEntry.OnRequestDuplicateBlueprint.AddListener(
                cardFormat =>
                {
                    RequestDuplicateBlueprint(cardFormat);
                }
            );

            // index must lie between 0 and Count, as List.Insert requires.
            entries.Insert(index, formatEntry);
        }

        /// <summary>
        /// Stacks a name prompt over this dialog. An empty or null name enqueues nothing but still
        /// restores the picker.
        /// </summary>
        private void RequestDuplicateBlueprint(CardFormat format)
        {
            var dialogPrompt = Core.Get<Logic.InterfaceManager>().OpenModalWindowPrompt(
                I2.Loc.ScriptLocalization.Collection.RenameBlueprint,
                I2.Loc.ScriptLocalization.Common.Name,
                (newName) => {
                    if (!string.IsNullOrEmpty(newName))
                    {
                        // A fresh id is made here so the rename command can refer to the copy
                        // before it exists. Both commands go to history as one grouped action.
                        var formatId = Guid.NewGuid();

                        var duplicateFormatAction = Logic.CommandCatalog.DuplicateFormat(format.Id, formatId);
                        var renameCommand = Logic.CommandCatalog.RenameFormat(formatId, newName);
                        var composidedCommand = Logic.CommandCatalog.GetGroupedCommand(duplicateFormatAction, renameCommand);

                        Core.Get<Logic.HistoryManager>().EnqueueAction(composidedCommand, false);
                    }

                    RestoreDialog();
                },
                null,
                string.Empty,
                null
            );

            StackOtherDialog(dialogPrompt);
        }

        /// <summary>
        /// Updates the selection, its name label and the preview together; null clears the label
        /// and hides the preview.
        /// </summary>
        private void RefreshSelected(CardFormat format)
        {
            selectedFormat = format;

            if (format != null)
            {
                previewName.text = format.Name;
            }
            else
            {
                previewName.text = string.Empty;
            }

            SetupFormatPreview(format);
        }

        private void SetupFormatPreview(CardFormat format)
        {
            if (format != null)
            {
                cardPreview.gameObject.SetActive(true);
                // The longer side is set to maxSideSize and the other side is scaled by the ratio.
                // With 180, a ratio of 2 gives 180 by 90, and 0.5 gives 90 by 180; a ratio of
                // exactly 1 takes the else branch and gives 180 by 180.
                var aspectRatio = format.LayoutSettings.Width / format.LayoutSettings.Height;
                Vector2 newSize = new Vector2();

                if (aspectRatio > 1)
                {
                    newSize.x = maxSideSize;
                    newSize.y = maxSideSize / aspectRatio;
                }
                else
                {
                    newSize.x = maxSideSize * aspectRatio;
                    newSize.y = maxSideSize;
                }

                cardPreview.sizeDelta = newSize;
            }
            else
            {
                cardPreview.gameObject.SetActive(false);
            }
        }
    }
}
