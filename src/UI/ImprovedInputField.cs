using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CardCreator.UI
{

    /// <summary>
    /// Custom input field to allow some extra functionality, specially when switching between fields.
    /// </summary>
    public class ImprovedInputField : InputField
    {
        #region InputField Methods
        /// <summary>
        /// Override of the base OnUpdateSelected function. Check https://forum.unity.com/threads/is-it-possible-to-properly-navigate-text-fields-with-the-arrow-keys.1103686/
        /// </summary>
        /// <param name="eventData">The selection event reference.</param>
        public override void OnUpdateSelected(BaseEventData eventData)
        {
            base.OnUpdateSelected(eventData);

            // Arrow keys leave the field only from its edges: up or down always leave, left only
            // at caret 0, right only at the end of the text. This lets navigation move on to the
            // next selectable element.
            if (this.isFocused)
            {
                if (Input.GetKeyDown(KeyCode.UpArrow) ||
                    Input.GetKeyDown(KeyCode.DownArrow) ||
                    (this.caretPosition == 0 && Input.GetKeyDown(KeyCode.LeftArrow)) ||
                    (this.caretPosition == this.text.Length && Input.GetKeyDown(KeyCode.RightArrow)))
                {
                    this.DeactivateInputField();
                }
            }
        }
        #endregion
    }
}
