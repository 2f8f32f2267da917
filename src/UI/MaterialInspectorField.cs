/*
 * Edits a panel material through three child fields: a dropdown naming the material, a slider
 * choosing an image within its range, and a color field for its tint. InitializeAsAwake runs once,
 * from Awake or from the first SelectMaterial call, loading the materials and wiring the child
 * listeners. SelectMaterial writes a given state into the children and guards the slider so its
 * change is not reported. Each user change goes through RegisterAndNotifySelection, which clamps
 * the image, resolves the tint and raises OnMaterialSelected with a flag telling whether the
 * change is final.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace CardCreator.UI
{
    using Logic;
    using Models;
    using Utils;

    public class MaterialInspectorField : InspectorField
    {
        [SerializeField]
        private DropdownInspectorField dropdownField = null;
        [SerializeField]
        private SliderInspectorField sliderField = null;
        [SerializeField]
        private ColorInspectorField colorField = null;

        private PanelMaterialManager materialManager = null;
        /// <summary>
        /// Kept in the same order as the dropdown options, so an option index is also an index into
        /// this list.
        /// </summary>
        private List<PanelMaterial> materialList;

        private int selectedMaterial = 0;
        private int selectedImage = 0;
        private Color selectedColor;
        /// <summary>
        /// Set while SelectMaterial writes the slider, so the value change it causes is not
        /// reported as a user choice.
        /// </summary>
        private bool isUpdatingSlider = false;

        /// <summary>
        /// Lets SelectMaterial run before Awake without loading or subscribing twice.
        /// </summary>
        private bool isInitializedAsAwake = false;

        public override InspectorFieldType FieldType
        {
            get { return InspectorFieldType.PanelMaterial; }
        }

        public DropdownInspectorField DropdownField
        {
            get { return dropdownField; }
        }

        public SliderInspectorField SliderField
        {
            get { return sliderField; }
        }

        public ColorInspectorField ColorField
        {
            get { return colorField; }
        }

        public EventX<PanelMaterialDefinition, bool> OnMaterialSelected = new EventX<PanelMaterialDefinition, bool>("event");

        private void Awake()
        {
            InitializeAsAwake();
        }

        public void SelectMaterial(string materialName, int selection, Color color)
        {
            InitializeAsAwake();

            // The name must exist in the list; an unknown name gives index -1, and the list lookup
            // below throws.
            selectedMaterial = materialList.FindIndex(x => x.Name == materialName);
            dropdownField.SelectOption(selectedMaterial);

            PanelMaterial panelMaterial = materialList[selectedMaterial];

            // For a range of 1 to 5, a selection of 8 becomes 5 and a selection of 0 becomes 1.
            selectedImage = Mathf.Clamp(selection, panelMaterial.MinRange, panelMaterial.MaxRange);
            // The slider appears only when the material has images.
            if (panelMaterial.Images.Count > 0)
            {
                sliderField.gameObject.SetActive(true);
                sliderField.Label = panelMaterial.Selector;
                isUpdatingSlider = true;
                sliderField.MaterialSlider.slider.maxValue = panelMaterial.MaxRange;
                sliderField.MaterialSlider.slider.minValue = panelMaterial.MinRange;
                sliderField.MaterialSlider.slider.value = selectedImage;
                isUpdatingSlider = false;
            }
            else
            {
                sliderField.gameObject.SetActive(false);
            }

            selectedColor = color;
            // selectedColor is updated only here; the change handlers send their colors without
            // storing them. The color editor appears only when the tint is editable.
            if (panelMaterial.IsTintEditable)
            {
                colorField.gameObject.SetActive(true);
                colorField.Color = selectedColor;
            }
            else
            {
                colorField.gameObject.SetActive(false);
            }
        }

        private void OnOptionSelected(int option)
        {
            // Switching material keeps the current image, which is later clamped to the new range,
            // and takes the new material's default tint; reselecting the same material does
            // nothing.
            if (option != -1 && selectedMaterial != option && OnMaterialSelected != null)
            {
                PanelMaterial panelMaterial = materialList[option];

                RegisterAndNotifySelection(option, selectedImage, panelMaterial.Tint, true);
            }
        }

        private void OnImageSelected(float imageKey)
        {
            // Fires during dragging with isDefinitive false. The float key is compared to the
            // stored int, so a slider at 3.0 over image 3 is not reported.
            if (!isUpdatingSlider && imageKey != selectedImage && OnMaterialSelected != null)
            {
                RegisterAndNotifySelection(selectedMaterial, Mathf.FloorToInt(imageKey), selectedColor, false);
            }
        }

        /// <summary>
        /// Raised when sliding ends, with isDefinitive true and without comparing to the last
        /// value, so the final position is always reported.
        /// </summary>
        private void OnImageSelectedForReal(float imageKey)
        {
            RegisterAndNotifySelection(selectedMaterial, Mathf.FloorToInt(imageKey), selectedColor, true);
        }

        private void OnColorSelected(Color color)
        {
            if (color != selectedColor && OnMaterialSelected != null)
            {
                RegisterAndNotifySelection(selectedMaterial, selectedImage, color, true);
            }
        }

        /// <summary>
        /// Updates the selected material and image before raising the event, so the next handler
        /// compares against this choice. A non-editable material always sends its own tint,
        /// whatever color is passed.
        /// </summary>
        private void RegisterAndNotifySelection(int materialIndex, int imageKey, Color color, bool isDefinitive)
        {
            PanelMaterial panelMaterial = materialList[materialIndex];

            selectedMaterial = materialIndex;
            selectedImage = Mathf.Clamp(imageKey, panelMaterial.MinRange, panelMaterial.MaxRange);

            Color materialTint = panelMaterial.IsTintEditable ? color : panelMaterial.Tint;
            var materialDefinition = new PanelMaterialDefinition(panelMaterial.Name, selectedImage, materialTint);
            OnMaterialSelected.Invoke(materialDefinition, isDefinitive);
        }

        private void LoadDefaultData()
        {
            materialList = materialManager.GetAll();

            var materialNames = new List<string>();
            for (int i = 0; i < materialList.Count; ++i)
            {
                materialNames.Add(materialList[i].Name);
            }

            // Starts the dropdown on the first material; SelectMaterial later moves it to the
            // requested one.
            dropdownField.Initialize(materialNames, 0);
        }

        private void InitializeAsAwake()
        {
            if (!isInitializedAsAwake)
            {
                materialManager = Atto.Core.Get<PanelMaterialManager>();

                LoadDefaultData();

                dropdownField.OnOptionSelected.AddListener(OnOptionSelected);
                sliderField.WholeNumbers = true;
                sliderField.OnValueChanged.AddListener(OnImageSelected);
                sliderField.OnEndEdit.AddListener(OnImageSelectedForReal);
                colorField.OnColorPicked.AddListener(OnColorSelected);

                isInitializedAsAwake = true;
            }
        }
    }
}
