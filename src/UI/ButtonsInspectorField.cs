using MaterialUI;
using UnityEngine;

namespace CardCreator.UI
{
    /// <summary>
    /// Field for an inspector with generic data.
    /// </summary>
    public class ButtonsInspectorField : InspectorField
    {

        /// <summary>
        /// Event to execute when a button is pressed in the widget. With the button index.
        /// </summary>
        private CardCreator.UnityEvents.IntEvent onButtonClicked = new CardCreator.UnityEvents.IntEvent();

        /// <summary>
        /// The buttons of this field.
        /// </summary>
        [SerializeField]
        private System.Collections.Generic.List<MaterialUI.MaterialButton> buttons = new System.Collections.Generic.List<MaterialUI.MaterialButton>();

        /// <summary>
        /// Field type of this widget.
        /// </summary>
        public override InspectorFieldType FieldType => InspectorFieldType.Buttons;

        /// <summary>
        /// The event to handle a button click.
        /// </summary>
        public CardCreator.UnityEvents.IntEvent OnButtonClicked => onButtonClicked;

        #region MonoBehaviour Methods
        void Awake()
        {
            for (int i = 0; i < buttons.Count; i++)
            {
                var button = this.buttons[i];
                // The button is copied into a local so each lambda captures its own button rather
                // than the loop variable.
                button.buttonObject.onClick.AddListener(() => ButtonClicked(button));
            }
        }
        #endregion

        /// <summary>
        /// Action taken when the button is clicked.
        /// </summary>
        /// <param name="button">The sending button.</param>
        private void ButtonClicked(MaterialUI.MaterialButton button)
        {
            // The index is looked up on click, so it reflects the list order at that time; a
            // button no longer in the list reports -1.
            int index = this.buttons.IndexOf(button);
            onButtonClicked.InvokeIfNotNull(index);
        }
    }

}
