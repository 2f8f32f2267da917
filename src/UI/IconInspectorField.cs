/*
 * Shows an icon's image over a background color and opens the icon picker to change it. Whichever
 * of the preview and edit buttons is visible opens the picker, seeded with the current image and
 * both colors, and the picked icon is passed to OnIconPicked. SetIcon loads the image, the colors
 * and the button visibility together, while the Icon and color properties each change one part.
 * SetupElements shows the preview button when image data is present and the edit button otherwise,
 * and runs again on enable.
 */
using CardCreator.Logic;
using MaterialUI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace CardCreator.UI
{
    using UnityEvents;

    public class IconInspectorField : InspectorField
    {
        [SerializeField]
        private Image backgroundColor = null;
        [SerializeField]
        private Image iconPreview = null;
        [SerializeField]
        private MaterialButton previewButton = null;
        [SerializeField]
        private MaterialButton editButton = null;
        [SerializeField]
        private MaterialButton clearButton = null;

        [HideInInspector]
        public UnityEvent OnClearPressed = new UnityEvent();

        private InterfaceManager interfaceManager = null;

        /// <summary>
        /// Stored even when no sprite can be found for it, so the picker reopens with the same
        /// data.
        /// </summary>
        private IconImageData iconImageData = null;

        public override InspectorFieldType FieldType
        {
            get { return InspectorFieldType.Icon; }
        }

        /// <summary>
        /// Setting this updates the stored data and the sprite only; the colors and the visible
        /// button are left as they are.
        /// </summary>
        public IconImageData Icon
        {
            get { return iconImageData; }
            set { SetIconImageData(value); }
        }

        public Color PrimaryColor
        {
            get { return iconPreview.color; }
            set { iconPreview.color = value; }
        }

        public Color SecondaryColor
        {
            get { return backgroundColor.color; }
            set { backgroundColor.color = value; }
        }

        public IconEvent OnIconPicked
        {
            get { return onIconPicked; }
        }

        public bool ShowClearButton
        {
            get { return clearButton.gameObject.activeSelf; }
            set { clearButton.gameObject.SetActive(value); }
        }

        private IconEvent onIconPicked = new IconEvent();

        private void Awake()
        {
            interfaceManager = Atto.Core.Get<InterfaceManager>();

            previewButton.buttonObject.onClick.AddListener(LaunchIconPicker);
            editButton.buttonObject.onClick.AddListener(LaunchIconPicker);

            // The clear button is optional here, though ShowClearButton expects it to be assigned.
            if (clearButton != null)
            {
                clearButton.buttonObject.onClick.AddListener(() => OnClearPressed.InvokeIfNotNull());
            }
        }

        private void OnEnable()
        {
            SetupElements();
        }

        /// <summary>
        /// Returns whether a sprite was found; either way, the preview receives whatever sprite the
        /// lookup hands back.
        /// </summary>
        private bool SetIconImageData(IconImageData iconImageData)
        {
            Sprite iconSprite = null;
            this.iconImageData = iconImageData;
            var result = IconImageManager.TryGetIconSprite(iconImageData, out iconSprite);

            iconPreview.sprite = iconSprite;
            return result;
        }

        public void SetIcon(Icon icon)
        {
            // Without a sprite, the preview falls back to white instead of the icon's primary
            // color.
            if (SetIconImageData(icon.Image))
            {
                iconPreview.color = icon.PrimaryColor;
            }
            else
            {
                iconPreview.color = Color.white;
            }

            backgroundColor.color = icon.SecondaryColor;
            // The preview image is hidden when the data holds nothing, whether or not a sprite was
            // found.
            iconPreview.gameObject.SetActive(iconImageData.ContainsData());

            SetupElements();
        }

        public override void Select()
        {
            // The method is found by name, so renaming DelayedSelect breaks this call; the 0.01
            // second delay runs the click slightly later.
            Invoke("DelayedSelect", 0.01f);
        }

        private void SetupElements()
        {
            if (iconImageData != null && iconImageData.ContainsData())
            {
                previewButton.gameObject.SetActive(true);
                editButton.gameObject.SetActive(false);
            }
            else
            {
                previewButton.gameObject.SetActive(false);
                editButton.gameObject.SetActive(true);
            }
        }

        private void LaunchIconPicker()
        {
            var icon = new Icon(iconImageData, iconPreview.color, backgroundColor.color);
            interfaceManager.OpenIconPickerDialog(icon, onIconPicked.Invoke, true, true);
        }

        private void DelayedSelect()
        {
            // Invoking the edit button's click opens the icon picker, even while that button is
            // hidden.
            editButton.buttonObject.onClick.Invoke();
        }
    }
}
