/*
 * A text box that follows the mouse every frame, offset from the cursor and kept inside its
 * parent's rect.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CardCreator.UI
{
    public class Tooltip : MonoBehaviour
    {
        [SerializeField] private Text text;
        [SerializeField] private Vector2 cursorOffset;

        private RectTransform rectTransform { get { return transform as RectTransform; } }

        /// <summary>
        /// Reads the mouse position from the current input module, so an EventSystem must exist.
        /// </summary>
        private void Update()
        {
            SetPosition(UnityEngine.EventSystems.EventSystem.current.currentInputModule.input.mousePosition);
        }

        public void SetText(string value)
        {
            text.text = value;
        }

        public void SetPosition(Vector2 position)
        {
            transform.position = position + cursorOffset;
            ClampToWindow();
        }

        /// <summary>
        /// Keeps this rect inside the parent's rect. Subtracting this rect's min and max accounts
        /// for its pivot. For example, with a parent from -400 to 400 and a 100-wide tooltip
        /// pivoted at its left edge, x is clamped between -400 and 300.
        /// </summary>
        private void ClampToWindow()
        {
            RectTransform canvasRect = transform.parent.GetComponent<RectTransform>();

            Vector3 pos = rectTransform.localPosition;
            Vector3 minPosition = canvasRect.rect.min - rectTransform.rect.min;
            Vector3 maxPosition = canvasRect.rect.max - rectTransform.rect.max;

            pos.x = Mathf.Clamp(rectTransform.localPosition.x, minPosition.x, maxPosition.x);
            pos.y = Mathf.Clamp(rectTransform.localPosition.y, minPosition.y, maxPosition.y);

            rectTransform.localPosition = pos;
        }
    }
}
