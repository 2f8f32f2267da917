/*
 * Opens a four-entry context menu for one layer row at the pointer and routes the chosen entry to
 * that row's layer toggle. A click moves the dropdown to the click point and shows it. It then
 * greys out and disables entries that cannot apply, judged by the layer count of the row's card
 * side and the row's index. OnItemSelected maps the selected index to duplicate, move up, move
 * down or delete.
 */
using System.Collections.Generic;
using CardCreator.Logic;
using CardCreator.UI;
using MaterialUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Derives from Graphic so the object can be hit by the UI raycaster and receive pointer clicks.
/// </summary>
public class LayerEntryContextMenu : Graphic, IPointerClickHandler
{
    [Header("References")]
    [SerializeField]
    private FormatLayerToggle layerToggle;
    [SerializeField]
    private MaterialDropdown dropdown;

    private FormatManager formatManager;

    private RectTransform dropdownTransform;

    protected override void Start()
    {
        base.Start();

        formatManager = Atto.Core.Get<FormatManager>();

        dropdown.onItemSelected.AddListener(OnItemSelected);

        dropdownTransform = dropdown.GetComponent<RectTransform>();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Scale is reset to one before positioning, and the dropdown is placed at the screen
        // position of the click.
        dropdownTransform.localScale = Vector3.one;
        dropdownTransform.position = eventData.position;

        dropdown.Show();

        List<CardCreator.Models.FormatLayer> currentCardLayers = formatManager.CardFormat.GetLayers(layerToggle.CardSide);

        // Option 01
        bool maxLayersReached = (currentCardLayers.Count < FormatManager.MaxLayerCount);
        // Entry 0 (duplicate) stays enabled only while the side has fewer layers than
        // FormatManager.MaxLayerCount.
        SetDropdownEntryInteractable(dropdown.listItems[0], maxLayersReached);

        // Option 02
        bool isNotLast = (layerToggle.Index < currentCardLayers.Count - 1);
        // Move up targets a higher index: with three layers, index 2 disables entry 1 while index
        // 0 keeps it enabled.
        SetDropdownEntryInteractable(dropdown.listItems[1], isNotLast);

        // Option 03
        bool isNotFirst = (layerToggle.Index > 0);
        SetDropdownEntryInteractable(dropdown.listItems[2], isNotFirst);

        // Option 04
        bool moreThanOneLayer = (currentCardLayers.Count > 1);
        // Deleting needs at least two layers, so the last remaining layer cannot be removed from
        // this menu.
        SetDropdownEntryInteractable(dropdown.listItems[3], moreThanOneLayer);
    }

    private void RequestDuplicate()
    {
        layerToggle.RequestDuplicateLayer();
    }

    private void RequestMoveUp()
    {
        layerToggle.RequestMoveUpLayer();
    }

    private void RequestMoveDown()
    {
        layerToggle.RequestMoveDownLayer();
    }

    private void RequestDeleteLayer()
    {
        layerToggle.RequestRemoveLayer();
    }

    private void OnItemSelected(int option)
    {
        // These indices must stay aligned with the listItems indices checked in OnPointerClick.
        switch (option)
        {
            case 0:
                RequestDuplicate();
                break;
            case 1:
                RequestMoveUp();
                break;
            case 2:
                RequestMoveDown();
                break;
            case 3:
                RequestDeleteLayer();
                break;
        }
    }

    private void SetDropdownEntryInteractable(MaterialDropdown.DropdownListItem item, bool interactable)
    {
        if (interactable)
        {
            item.text.color = MaterialColor.textDark;
            item.image.color = MaterialColor.iconDark;
            item.canvasGroup.interactable = true;
        }
        else
        {
            // Disabled entries use the hint colour for both text and icon and block interaction
            // through their CanvasGroup.
            item.text.color = MaterialColor.textHintDark;
            item.image.color = MaterialColor.textHintDark;
            item.canvasGroup.interactable = false;
        }
    }
}
