/*
 * Shows a rich-text options popup over an InputField when the user finishes selecting text, and
 * hides it on further interaction. Awake creates the popup from a Resources prefab as a child,
 * links its controller back to this component and hides it. Pointer-up records the selection range
 * and shows the popup at the pointer. Pointer-down, drag start, text changes and deselection hide
 * it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class RichTextInputField : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDeselectHandler,
                                                                            IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [HideInInspector]
    public InputField inputField;
    [HideInInspector]
    public bool isTextSelected;
    [HideInInspector]
    public int selectionLength;
    [HideInInspector]
    public int selectionStart;
    [HideInInspector]
    public string selectedString;

    private CanvasGroup popupGroup;
    private RichTextOptionsController richTextOptions;
    /// <summary>
    /// Visibility is tracked through the CanvasGroup interactable flag that Show and Hide set.
    /// </summary>
    private bool displayed
    {
        get
        {
            return popupGroup.interactable;
        }
    }

    private void Awake()
    {
        inputField = GetComponent<InputField>();

        GameObject richTextPopupObject = Instantiate(Resources.Load<GameObject>("Prefabs/RichTextOptionsPopup"), transform.position, Quaternion.identity, transform);
        popupGroup = richTextPopupObject.GetComponent<CanvasGroup>();
        richTextOptions = richTextPopupObject.GetComponent<RichTextOptionsController>();
        richTextOptions.popupSelectionController = this;

        // Override sorting lets the popup canvas use its own sort order instead of the parent's.
        richTextOptions.GetComponent<Canvas>().overrideSorting = true;

        inputField.onValueChanged.AddListener((string text) =>
        {
            Hide();
        });

        Hide();
    }

    private void OnDestroy()
    {
        Destroy(richTextOptions.gameObject);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        Hide();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Anchor and focus can be in either order: anchor 7 and focus 3 give start 3 and length 4.
        selectionStart = Mathf.Min(inputField.selectionAnchorPosition, inputField.selectionFocusPosition);
        selectionLength = Mathf.Abs(inputField.selectionAnchorPosition - inputField.selectionFocusPosition);
        selectedString = inputField.text.Substring(selectionStart, selectionLength);
        isTextSelected = (selectionLength > 0);

        if (!displayed && isTextSelected && selectionLength > 0)
        {
            Show(eventData.position);
        }
    }

    public void Hide()
    {
        richTextOptions.gameObject.SetActive(false);
        popupGroup.interactable = false;
        popupGroup.alpha = 0;
    }

    private void Show(Vector3 position)
    {
        popupGroup.transform.position = position;
        richTextOptions.gameObject.SetActive(true);
        popupGroup.interactable = true;
        popupGroup.alpha = 1;
    }

    public void OnDeselect(BaseEventData eventData)
    {
        // Hide is called by name 0.3 s later, so the popup briefly stays up after focus leaves the
        // field.
        Invoke("Hide", 0.3f);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        Hide();
        // The popup is moved to the drag start point while it is hidden.
        popupGroup.transform.position = eventData.position;
    }

    public void OnDrag(PointerEventData eventData)
    {
    }

    public void OnEndDrag(PointerEventData eventData)
    {
    }
}
