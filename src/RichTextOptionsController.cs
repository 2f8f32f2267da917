using UnityEngine;

/// <summary>
/// The rich-text options popup of a RichTextInputField, which hands itself over when it creates
/// the popup.
/// </summary>
public class RichTextOptionsController : MonoBehaviour
{
    [HideInInspector]
    public RichTextInputField popupSelectionController;
}
