/*
 * Represents one row in the blueprint list: it shows a format's name, description and a rendered
 * front-side preview, and turns mouse input into requests. A left click raises OnClick with the
 * format. The right-click menu either raises OnRequestDuplicateBlueprint or tries to remove the
 * format. Removal is refused with a toast while any card set uses the format; otherwise it is
 * enqueued as a command through the history manager.
 */
using Atto;
using CardCreator.Logic;
using CardCreator.Models;
using CardCreator.UnityEvents;
using I2.Loc;
using MaterialUI;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CardCreator.UI
{
    public class BlueprintPickerFormatEntry : MonoBehaviour
    {
        [Header("References")]
        [SerializeField] private RectTransform cardPreview = null;
        [SerializeField] private RawImage imagePreview = null;
        [SerializeField] private Text nameLabel = null;
        [SerializeField] private Text descriptionLabel = null;
        [SerializeField] private PanelMouseController mouseController = null;

        [Header("Settings")]
        [SerializeField] private float maxSideSize = 180;

        [HideInInspector]
        public CardFormatEvent OnClick = new CardFormatEvent();

        [HideInInspector]
        public CardFormatEvent OnRequestDuplicateBlueprint = new CardFormatEvent();

        private CardPreviewManager previewManager = null;
        private CollectionManager collectionManager = null;
        private HistoryManager historyManager = null;
        private InterfaceManager interfaceManager = null;

        /// <summary>
        /// Set only by Initialize, which must run before RefreshView or the menu actions, since
        /// they all read it.
        /// </summary>
        public CardFormat Format { get; private set; }

        private void Awake()
        {
            previewManager = Core.Get<CardPreviewManager>();
            collectionManager = Core.Get<CollectionManager>();
            historyManager = Core.Get<HistoryManager>();
            interfaceManager = Core.Get<InterfaceManager>();
            mouseController.OnLeftClick.AddListener(FormatSelected);
            mouseController.OnItemSelected.AddListener(OnDropdownItemSelected);
    }

    public void Initialize(CardFormat format)
        {
            Format = format;
            RefreshView();
        }

        public void RequestDuplicateBlueprint()
        {
            OnRequestDuplicateBlueprint.InvokeIfNotNull(Format);
        }

        /// <summary>
        /// Looks for a card set whose BlueprintId equals this format's Id. Finding one shows a
        /// toast and stops before any command is enqueued.
        /// </summary>
        public void RequestRemoveBlueprint()
        {
            var set = collectionManager.CardCollection.FindCardSet(x => x.BlueprintId == Format.Id);

            if (set != null)
            {
                interfaceManager.ShowToast(I2.Loc.ScriptLocalization.Blueprint.CantDeleteBlueprint);
                return;
            }

            historyManager.EnqueueAction(CommandCatalog.RemoveFormat(Format.Id), false);
        }

        public void RefreshView()
        {
            nameLabel.text = Format.Name;
            descriptionLabel.text = Format.Description;
            SetupFormatPreview(Format);
        }

        private void FormatSelected()
        {
            OnClick.InvokeIfNotNull(Format);
        }

        /// <summary>
        /// Sizes the preview frame the same way as the picker does, then renders a temporary card
        /// with a new id built from this format so the texture reflects its layout. The frame's
        /// longer side is passed as the render size, and the texture is assigned when the request
        /// completes.
        /// </summary>
        private void SetupFormatPreview(CardFormat format)
        {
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

            CardInfo card = new CardInfo(Guid.NewGuid(), format.Id);
            Utils.CollectionManagerUtils.InitializeCard(card);

            previewManager
                .RequestPreview(this, card, CardSide.Front, Mathf.Max(newSize.x, newSize.y), false, true)
                .Done(texture => imagePreview.texture = texture);
        }

        /// <summary>
        /// Menu option 0 duplicates and option 1 removes; any other index is ignored.
        /// </summary>
        private void OnDropdownItemSelected(int option)
        {
            switch (option)
            {
                case 0:
                    RequestDuplicateBlueprint();
                    break;
                case 1:
                    RequestRemoveBlueprint();
                    break;
            }
        }
    }
}
