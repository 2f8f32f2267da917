using DG.Tweening;
using I2.Loc;
using System;
using UnityEngine;
using MaterialUI;
using Atto;
using CardCreator.Logic;
using CardCreator.Models;
using CardCreator.Utils;
using UnityEngine.Events;

namespace CardCreator.UI
{
    /// <summary>
    /// Panel offering parameter settings for the print
    /// </summary>
    public class PrintPanelView : OutputPanelView
    {
        #region UI References
        [Header("UI References")]
        [SerializeField] private MaterialDropdown cardSetDropdown;
        [SerializeField] private MaterialSwitch sidesToggle;
        [SerializeField] private MaterialDropdown printFaceDropdown;
        #endregion

        #region Managers
        private ExportManager exportManager;
        /// <summary>
        /// Resolved from Core on first use and cached, so the lookup happens only once per panel
        /// instance.
        /// </summary>
        private ExportManager ExportManager
        {
            get
            {
                if(exportManager == null)
                {
                    exportManager = Core.Get<ExportManager>();
                }
                return exportManager;
            }
        }
        private CollectionManager collectionManager;
        /// <summary>
        /// Resolved lazily like ExportManager; when Core has no instance the getter keeps retrying
        /// on every access.
        /// </summary>
        private CollectionManager CollectionManager
        {
            get
            {
                if(collectionManager == null)
                {
                    collectionManager = Core.Get<CollectionManager>();
                }
                return collectionManager;
            }
        }
        #endregion

        /// <summary>
        /// Icons shown beside the "All" option and beside each card set option.
        /// </summary>
        private ImageData allCardSetImage;
        private ImageData cardSetImage;

        /// <summary>
        /// Subscribes to the events related to the ui
        /// </summary>
        protected override void SubscribeUIEvents()
        {
            base.SubscribeUIEvents();
            // Every listener added here must be removed in UnsubscribeUIEvents with the same
            // method group, or repeated subscriptions would fire the callback several times.
            sidesToggle.toggle.onValueChanged.AddListener(OnChangeCardSideToggle);
            printFaceDropdown.onItemSelected.AddListener(OnChangePrintFaceDropdown);
        }

        /// <summary>
        /// Unsubscribes from the events related to the ui
        /// </summary>
        protected override void UnsubscribeUIEvents()
        {
            base.UnsubscribeUIEvents();
            sidesToggle.toggle.onValueChanged.RemoveListener(OnChangeCardSideToggle);
            printFaceDropdown.onItemSelected.RemoveListener(OnChangePrintFaceDropdown);
        }

        /// <summary>
        /// Refreshes the whole panel
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            // The switch is on only for PrintType.Back; any other print type shows it off.
            sidesToggle.toggle.isOn = (controller.PrintType == PrintType.Back);
            // The dropdown index is the enum's integer value, so the order of the face options
            // must match PrintFaceType.
            printFaceDropdown.currentlySelected = (int) controller.PrintFaceType;
            // The options are rebuilt before the selection is set, because the selected index
            // refers to the freshly filled list.
            RefreshCardSetDropdown();
        }

        /// <summary>
        /// Refreshes only the card set dropdown
        /// </summary>
        private void RefreshCardSetDropdown()
        {
            FillCardSetDropdown();
            UpdateSelectedCardSetDropdown();
        }

        /// <summary>
        /// Fills the options of the card set dropdown.
        /// This should be done every time an option is added or removed from the card set list (e.g. when changing a card set's name, or when changing its presence in the list,
        /// such as adding a new one or deleting an existing one)
        /// </summary>
        private void FillCardSetDropdown()
        {
            // Option 0 is always "All", so card set i in the collection sits at dropdown index i +
            // 1.
            OptionDataList dataList = new OptionDataList();

            dataList.options.Add(new OptionData(ScriptLocalization.Common.All, allCardSetImage, () =>
            {
                OutputUtils.RequestPrint();
            }));

            // With no collection or set list, the dropdown holds only the "All" option.
            if (CollectionManager != null && CollectionManager.CardCollection != null && CollectionManager.CardCollection.CardSetList != null)
            {
                foreach (CardSet cset in CollectionManager.CardCollection.CardSetList)
                {

                    // Each lambda captures its own loop variable, so every option requests the
                    // print of its own set.
                    dataList.options.Add(new OptionData(cset.Name, cardSetImage, () =>
                    {
                        OutputUtils.RequestPrint(cset);
                    }));
                }
            }

            cardSetDropdown.optionDataList = dataList;
        }

        /// <summary>
        /// Selects the correct option in the card set dropdown based on the current export request.
        /// This should be called whenever a new export is requested.
        /// </summary>
        private void UpdateSelectedCardSetDropdown()
        {
            OptionDataList dataList = cardSetDropdown.optionDataList;

            if (ExportManager.CurrentExportRequest.RequestType == ExportRequestType.Set)
            {
                // IndexOf returns -1 for a set no longer in the list, which gives index 0 and
                // falls back to "All".
                cardSetDropdown.currentlySelected = CollectionManager.CardCollection.CardSetList.IndexOf(ExportManager.CurrentExportRequest.CardSet) + 1;
            }
            else
            {
                cardSetDropdown.currentlySelected = 0;
            }
        }

        // Callbacks


        /// <summary>
        /// Callback regarding the card sides toggle
        /// </summary>
        /// <param name="value"></param>
        private void OnChangeCardSideToggle(bool value)
        {
            controller.SetPrintSides(value ? PrintType.Back : PrintType.Front);
        }

        /// <summary>
        /// Callback regarding the print faces dropdown
        /// </summary>
        /// <param name="value"></param>
        private void OnChangePrintFaceDropdown(int value)
        {
            // The dropdown index is cast straight to PrintType, so the option order must follow
            // that enum.
            controller.SetPrintFaces((PrintType) value);
        }

    }

}
