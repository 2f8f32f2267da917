/*
 * Catches clicks on a UI panel: a left click raises OnLeftClick, a right click opens a context
 * dropdown at the pointer, and other buttons are ignored. Several panels can reference the same
 * dropdown, so a static map records which panel opened it last, and only that panel forwards the
 * chosen item as OnItemSelected.
 */
using System.Collections.Generic;
using CardCreator.UnityEvents;
using MaterialUI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CardCreator.UI
{
    public class PanelMouseController : Graphic, IPointerClickHandler
    {
        [Header("References")]
        [SerializeField] private MaterialDropdown dropdown = null;

        [HideInInspector] public UnityEvent OnLeftClick = new UnityEvent();
        [HideInInspector] public IntEvent OnItemSelected = new IntEvent();

        private RectTransform dropdownTransform = null;

        // The panel that last opened each shared dropdown.
        private static readonly Dictionary<MaterialDropdown, PanelMouseController> dropdownOwners =
            new Dictionary<MaterialDropdown, PanelMouseController>();


        protected override void Awake()
        {
            // Graphic components can run Awake in edit mode; wiring the dropdown only while
            // playing keeps its listeners out of the editor.
            if (Application.isPlaying)
            {
                dropdownTransform = dropdown.GetComponent<RectTransform>();
                dropdown.onItemSelected.AddListener(OnItemSelectedHandler);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            switch (eventData.button)
            {
                case PointerEventData.InputButton.Left:
                    HandleLeftClick(eventData);
                    break;
                case PointerEventData.InputButton.Right:
                    HandleRightClick(eventData);
                    break;
            }
        }

        private void HandleLeftClick(PointerEventData eventData)
        {
            OnLeftClick?.Invoke();
        }

        private void HandleRightClick(PointerEventData eventData)
        {
            ShowDropdown(eventData.position);
        }

        /// <summary>
        /// Ownership is recorded before Show so that a later selection is matched to this panel.
        /// The selection is reset to -1 so no item from an earlier opening appears chosen.
        /// </summary>
        private void ShowDropdown(Vector3 position)
        {
            dropdownTransform.localScale = Vector3.one;
            dropdownTransform.position = position;
            dropdown.currentlySelected = -1;
            dropdownOwners[dropdown] = this;
            dropdown.Show();
        }

        /// <summary>
        /// Every panel that shares the dropdown receives this call, but only the recorded owner
        /// passes it on; the others drop it.
        /// </summary>
        private void OnItemSelectedHandler(int option)
        {
            PanelMouseController owner;
            if (dropdownOwners.TryGetValue(dropdown, out owner) && owner == this)
                OnItemSelected?.Invoke(option);
        }
    }
}
