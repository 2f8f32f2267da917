using CardCreator.Logic;
using CardCreator.UnityEvents;
using MaterialUI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CardCreator.UI
{
    /// <summary>
    /// Field for an inspector with generic data.
    /// </summary>
    public class ColorInspectorField : InspectorField
    {
        /// <summary>
        /// The image that shows the current color.
        /// </summary>
        [SerializeField]
        private Image colorImage;
        /// <summary>
        /// The button that triggers the color picker if not handled by external delegates.
        /// </summary>
        [SerializeField]
        private MaterialUI.MaterialButton pickButton;
        /// <summary>
        /// The button that triggers the reset of the color to default.
        /// </summary>
        [SerializeField]
        private MaterialUI.MaterialButton clearButton;

        /// <summary>
        /// Reference to the interface manager.
        /// </summary>
        private InterfaceManager interfaceManager;

        /// <summary>
        /// A reference to the method called if an external handler is referenced.
        /// </summary>
        private UnityAction openColorPickerHandler;
        /// <summary>
        /// The current color of the inspector field.
        /// </summary>
        private Color color;
        /// <summary>
        /// The event to invoke when the color picker is shown.
        /// </summary>
        [HideInInspector]
        public UnityEvent OnColorPickerShown = new UnityEvent();
        /// <summary>
        /// The event to invoke when the color picker is hidden.
        /// </summary>
        [HideInInspector]
        public UnityEvent OnColorPickerHidden = new UnityEvent();
        /// <summary>
        /// Event to execute when the clear button is pressed.
        /// </summary>
        [HideInInspector]
        public UnityEvent OnClearPressed = new UnityEvent();

        /// <summary>
        /// Event to execute when a color is picked.
        /// </summary>
        private ColorEvent onColorPicked = new ColorEvent();

        #region Properties
        /// <summary>
        /// Field type of this widget.
        /// </summary>
        public override InspectorFieldType FieldType => InspectorFieldType.Color;
        /// <summary>
        /// The currently shown color.
        /// </summary>
        public Color Color
        {
            get { return color; }
            set
            {
                color = value;
                // Setting Color only updates the swatch and raises no event; picks are reported
                // through OnColorPicked.
                colorImage.color = value;
            }
        }
        /// <summary>
        /// A reference to the method of an external handler for the open color picker button method.
        /// </summary>
        public UnityAction RequestOpenColorPickerHandler { get => openColorPickerHandler; set => openColorPickerHandler = value; }
        /// <summary>
        /// Use this method to show or hide the clear button.
        /// </summary>
        public bool ShowClearButton { get => clearButton.gameObject.activeSelf; set => clearButton.gameObject.SetActive(value); }
        /// <summary>
        /// The event to subscribe when a color is picked.
        /// </summary>
        [HideInInspector]
        public ColorEvent OnColorPicked => onColorPicked; 
        #endregion

        #region MonoBehaviour Methods
        void Awake()
        {
            interfaceManager = Atto.Core.Get<InterfaceManager>();

            // The lambda defers the handler lookup, so RequestOpenColorPickerHandler can be
            // assigned after Awake.
            pickButton.buttonObject.onClick.AddListener(() => HandlePickColorAction());

            if (clearButton != null)
            {
                // The clear button is optional, but ShowClearButton assumes it is assigned.
                clearButton.buttonObject.onClick.AddListener(() => OnClearPressed.InvokeIfNotNull());
            }
        }
        #endregion

        #region InspectorField Methods
        /// <summary>
        /// Select the components of the inspector field.
        /// </summary>
        public override void Select()
        {
            pickButton.buttonObject.Select();
        }
        #endregion

        /// <summary>
        /// Handler to the open color picker event.
        /// </summary>
        private void HandlePickColorAction()
        {
            // An external handler fully replaces the built-in picker; the shown and hidden events
            // are then not raised.
            if (openColorPickerHandler != null)
            {
                openColorPickerHandler.Invoke();
                return;
            }
            // The picker's callback only raises OnColorPicked; the field's own Color is left for
            // listeners to update.
            var widget = interfaceManager.OpenColorPickerWidget(color, newColor => onColorPicked.Invoke(newColor));
            widget.callbackHideAnimationOver = () => OnColorPickerHidden?.Invoke();
            OnColorPickerShown?.Invoke();
        }
    }
}
