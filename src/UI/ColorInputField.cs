using Atto;
using CardCreator.Logic;
using CardCreator.UnityEvents;
using CardCreator.Utils;
using MaterialUI;
using System.Collections.Generic;
using UnityEngine;

namespace CardCreator.UI
{
    /// <summary>
    /// A simple component to support color input. 
    /// </summary>
    public class ColorInputField : MonoBehaviour
    {
        /// <summary>
        /// The alpha of 222 gives the icon a slightly translucent tint on both light and dark
        /// backgrounds.
        /// </summary>
        protected static readonly Color32 highValueColor = new Color32(255, 255, 255, 222);
        protected static readonly Color32 lowValueColor = new Color32(0, 0, 0, 222);

        #region Editor Settings
        [Header("References")]
        /// <summary>
        /// The button to launch the color picker.
        /// </summary>
        [SerializeField]
        protected MaterialUI.MaterialButton pickerButton;
        #endregion

        /// <summary>
        /// Reference to the interface manager.
        /// </summary>
        protected InterfaceManager interfaceManager;

        /// <summary>
        /// Reference to the quick color controllers.
        /// </summary>
        protected QuickColorController[] quickColorControllers;

        /// <summary>
        /// The last picked color of the input.
        /// </summary>
        protected Color32 lastColor = Color.clear;

        #region Events
        /// <summary>
        /// Event raised when the color value of the input changes.
        /// </summary>
        [Header("Events")]
        public ColorEvent OnValueChange = new ColorEvent();
        #endregion

        #region MonoBehaviour Methods
        protected void Awake()
        {
            quickColorControllers = GetComponentsInChildren<QuickColorController>();
            for (int i = 0; i < quickColorControllers.Length; i++)
            {
                // A quick-color pick always notifies listeners, even if it matches the current
                // color.
                quickColorControllers[i].OnColorSelected.AddListener((Color32 value) =>
                {
                    UpdateColor(value);
                    OnValueChange.InvokeIfNotNull((Color)value);
                });
            }
        }

        protected void Start()
        {
            // Resolved in Start, so LaunchColorPicker called before Start has no interface
            // manager.
            interfaceManager = Core.Get<InterfaceManager>();
        }
        #endregion

        /// <summary>
        /// Update the color shown on the input field widget.
        /// </summary>
        /// <param name="color">The new color to show on a color input field. Pass <see cref="Color.clear"/> to set it to disabled.</param>
        /// <param name="animate">Should the color change with an animation or instantly?</param>
        public void UpdateColor(Color32 color, bool animate = true)
        {
            // Only the stored color changes here; the color argument and the animate flag have no
            // visual effect in this method.
            lastColor = color;
        }

        /// <summary>
        /// Set the quick colors of the widget.
        /// </summary>
        /// <param name="colors">The colors to show, the last one first.</param>
        public void SetQuickColors(List<Color32> colors)
        {
            for (int i = 0, limit = Mathf.Min(colors.Count, quickColorControllers.Length); i < limit; i++)
            {
                // Colors are read from the end, so the newest entry fills the first controller.
                // For example, with 5 colors and 3 controllers, controllers 0 to 2 get colors 4, 3
                // and 2.
                quickColorControllers[i].SetColor(colors[colors.Count - 1 - i]);
            }
        }

        /// <summary>
        /// Validate the input received by string to validate the color.
        /// </summary>
        /// <param name="value">A hexadecimal value to validate.</param>
        /// <returns></returns>
        public bool ValidateInput(string value)
        {
            // Color.clear is the invalid marker, so a hex value that decodes to fully transparent
            // black is rejected as well.
            return value.HexadecimalToColor() != Color.clear;
        }

        /// <summary>
        /// Open the color picker widget so the user can select/modify the color.
        /// </summary>
        public void LaunchColorPicker()
        {
            interfaceManager.OpenColorPickerWidget(lastColor, (Color newColor) =>
            {
                SetColor((Color32)newColor);
            });
        }

        /// <summary>
        /// Update the color using a hexadecimal value.
        /// </summary>
        /// <param name="hexColor">A Hexadecimal value for a color, without the preceding #.</param>
        public void SetColor(string hexColor)
        {
            var color = hexColor.HexadecimalToColor();
            SetColor((Color32)color);
        }

        /// <summary>
        /// Update the color using a Color32 value.
        /// </summary>
        /// <param name="newColor">A Color32 value to replace the value of the color field.</param>
        public void SetColor(Color32 newColor)
        {
            // A clear color, meaning unparsable input, keeps the previous color and raises no
            // event.
            if (newColor != Color.clear)
            {
                UpdateColor(newColor);
                OnValueChange?.Invoke(newColor);
                return;
            }
            UpdateColor(lastColor);
        }

        /// <summary>
        /// Update the visual image of the color picker button.
        /// </summary>
        /// <param name="backgroundColor">The color of the button. If it's high intensity, use a dark icon, light icon otherwise.</param>
        /// <param name="animate">Should it be animated in the operation?</param>
        private void RefreshButtonIcon(Color32 backgroundColor, bool animate = true)
        {
            Color.RGBToHSV(backgroundColor, out float h, out float s, out float v);
            // A value (brightness) above 0.5 counts as a light background and gets the dark icon.
            // For example, pure yellow has v = 1, so it gets the dark icon.
            Color32 iconColor = v > 0.5f ? lowValueColor : highValueColor;
            if (iconColor != pickerButton.iconColor)
            {
                if (animate)
                    pickerButton.icon.CrossFadeColor((Color)iconColor, 0.5f, true, true);
                else
                    pickerButton.iconColor = iconColor;
            }
        }
    }

}
