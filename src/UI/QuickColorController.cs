using CardCreator.Utils;
using UnityEngine;

namespace CardCreator.UI
{
    /// <summary>
    /// Controller with aux method to manage quick color access buttons.
    /// </summary>
    [RequireComponent(typeof(MaterialUI.MaterialButton))]
    public class QuickColorController : MonoBehaviour
    {
        /// <summary>
        /// The button that triggers the update action.
        /// </summary>
        [SerializeField]
        protected MaterialUI.MaterialButton button;

        /// <summary>
        /// The current color of this button.
        /// </summary>
        private Color32 quickColor;

        /// <summary>
        /// Event to trigger when this button color is selected.
        /// </summary>
        public EventX<Color32> OnColorSelected = new EventX<Color32>();

        protected void Reset()
        {
            button = GetComponent<MaterialUI.MaterialButton>();
        }

        protected void Awake()
        {
            // The color set in the editor acts as the initial quick color until SetColor is
            // called.
            quickColor = button.backgroundColor;
            button.buttonObject.onClick.AddListener(OnButtonClick);
        }

        /// <summary>
        /// Set the color of this quick access button.
        /// </summary>
        /// <param name="color">The new color.</param>
        public void SetColor(Color32 color)
        {
            button.backgroundColor = color;
            quickColor = color;
        }

        /// <summary>
        /// Action taken when the button is pressed.
        /// </summary>
        protected void OnButtonClick()
        {
            // The cached quickColor is sent, not the button's current background, so the two stay
            // in step only through SetColor.
            OnColorSelected.Invoke(quickColor);
        }
    }
}
