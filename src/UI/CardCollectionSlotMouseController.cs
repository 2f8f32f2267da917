/*
 * Routes pointer input on a slot's raycast graphic to its CardCollectionSlotController. Hovering
 * toggles the slot highlight, a left click publishes a preview click, and a right click opens a
 * context dropdown at the pointer. Dropdown items 0 to 3 map to duplicate, copy, paste and remove.
 * The paste item is greyed out and disabled unless the clipboard holds a CardInfo of the slot
 * card's format. The dropdown listener is added in Start and removed in OnDestroy.
 */
using System;
using Atto;
using DG.Tweening;
using Newtonsoft.Json;
using CardCreator.Events;
using CardCreator.Logic;
using CardCreator.Models;
using CardCreator.Services;
using CardCreator.Utils;
using MaterialUI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace CardCreator.UI
{
    public class CardCollectionSlotMouseController : Graphic, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [Header("References")]
        [SerializeField] private CardCollectionSlotController slotController;
        [SerializeField] private MaterialDropdown dropdown;
        [SerializeField] private RectTransform slotDropdownRect;

        /// <summary>
        /// While this is true, clicks neither open the dropdown nor trigger the preview click.
        /// </summary>
        public bool IsDragging { get; private set; }

        private Clipboard clipboard;
        
        protected override void Awake()
        {
            base.Awake();

            clipboard = Core.Get<Clipboard>();
        }

        protected override void Start()
        {
            SubscribeEvents();
        }

        protected override void OnDestroy()
        {
            UnsubscribeEvents();
        }

        private void SubscribeEvents()
        {
            dropdown.onItemSelected.AddListener(OnItemSelected);
        }
        
        private void UnsubscribeEvents()
        {
            dropdown.onItemSelected.RemoveListener(OnItemSelected);
        }
        
        private void OnPointerClickRight(PointerEventData eventData)
        {
            if (!IsDragging)
            {
                // The dropdown root is reset to unit scale and placed at the pointer's screen
                // position before it is shown.
                slotDropdownRect.localScale = Vector3.one;
                slotDropdownRect.position = eventData.position;
                ShowDropdown();
            }
        }
        
        private void OnPointerClickLeft(PointerEventData eventData)    
        {
            if (!IsDragging)
            {
                slotController.ClickOnCardPreview();
            }
        }
        
        private void RequestDuplicate()
        {
            slotController.RequestDuplicateCard();
        }
        
        private void RequestCopy()
        {
            slotController.RequestCopyCard();
        }
        
        private void RequestPaste()
        {
            slotController.RequestPasteCard();
        }

        private void RequestRemoveCard()
        {
            slotController.RequestRemoveCard();
        }
        
        private void ShowDropdown()
        {
            dropdown.currentlySelected = -1;
            dropdown.Show();

            // This uses the same format check as RequestPasteCard, so the paste item is enabled
            // exactly when choosing it would queue a paste.
            if (clipboard.Contains<CardInfo>() && slotController.Card.FormatId == clipboard.Paste<CardInfo>().FormatId)
            {
                // Item 2 is the paste entry, matching case 2 in OnItemSelected.
                dropdown.listItems[2].text.color = MaterialColor.textDark;
                dropdown.listItems[2].image.color = MaterialColor.iconDark;
                dropdown.listItems[2].canvasGroup.interactable = true;
            }
            else
            {
                dropdown.listItems[2].text.color = MaterialColor.textHintDark;
                dropdown.listItems[2].image.color = MaterialColor.textHintDark;
                dropdown.listItems[2].canvasGroup.interactable = false;
            }
        }
        
        private void OnItemSelected(int value)
        {
            // Indices outside 0..3 are ignored.
            switch (value)
            {
                case 0:
                    RequestDuplicate();
                    break;
                case 1:
                    RequestCopy();
                    break;
                case 2:
                    RequestPaste();
                    break;
                case 3:
                    RequestRemoveCard();
                    break;
            }
        }
        
        public void OnPointerClick(PointerEventData eventData)
        {
            // Unity's input module gives the right mouse button pointer id -2; every other id,
            // including the left and middle buttons and touches, is treated as a left click.
            if (eventData.pointerId == -2)
            {
                OnPointerClickRight(eventData);
            }
            else
            {
                OnPointerClickLeft(eventData);
            }
        }
        
        public void OnPointerEnter(PointerEventData eventData)
        {
            // Hover only scales the preview, and the drag state is not checked here.
            slotController.ShowHighlight();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            slotController.HideHighlight();
        }
    }
}
