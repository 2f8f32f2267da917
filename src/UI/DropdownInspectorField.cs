using I2.Loc;
using MaterialUI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace CardCreator.UI
{
    /// <summary>
    /// Field for an inspector with generic data.
    /// </summary>
    public class DropdownInspectorField : InspectorField
    {

        /// <summary>
        /// Event to execute when an option is selected from the dropdown.
        /// </summary>
        public UnityEvents.IntEvent OnOptionSelected = new UnityEvents.IntEvent();
        /// <summary>
        /// Event to execute when the dropdown widget is opened.
        /// </summary>
        public UnityEvent OnDropdownDeployed = new UnityEvent();
        /// <summary>
        /// Event to execute when the clear button is pressed.
        /// </summary>
        public UnityEvent OnClearPressed = new UnityEvent();

        /// <summary>
        /// The dropdown's own click button is used to detect deployment, so the dropdown needs a
        /// Button component.
        /// </summary>
        [SerializeField]
        private MaterialUI.MaterialDropdown dropdown;
        /// <summary>
        /// The button that triggers the reset of the selection.
        /// </summary>
        [SerializeField]
        private MaterialUI.MaterialButton clearButton;

        #region Properties
        /// <summary>
        /// Field type of this widget.
        /// </summary>
        public override InspectorFieldType FieldType => InspectorFieldType.Dropdown;

        /// <summary>
        /// Use this method to show or hide the clear button.
        /// </summary>
        public bool ShowClearButton { get => clearButton.gameObject.activeSelf; set => clearButton.gameObject.SetActive(value); }
        #endregion

        #region MonoBehaviour Methods
        void Awake()
        {
            // Subscribe to the OnItemSelected event.
            dropdown.onItemSelected.AddListener(OnItemSelected);

            // Subscribe to the OnClick event
            dropdown.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(OnButtonClicked);

            if (clearButton != null)
            {
                // The clear button is optional here, but ShowClearButton assumes it is assigned.
                clearButton.buttonObject.onClick.AddListener(() => OnClearPressed.InvokeIfNotNull());
            }
        }
        #endregion

        #region Core Methods
        /// <summary>
        /// Initialize the dropdown with the given information.
        /// </summary>
        /// <param name="options">The options for the dropdown.</param>
        /// <param name="selectedOption">The index of the first option to select. If no option should be selected use -1.</param>
        public void Initialize(List<string> options, int selectedOption)
        {
            GenerateDropdownItems(options);
            // The false argument is passed to Select, which is meant to avoid raising
            // OnOptionSelected on initialization. An index of -1 means no selection.
            dropdown.Select(selectedOption, false);
        }

        /// <summary>
        /// Use this method to update the dropdown item to be selected.
        /// </summary>
        /// <param name="option">The option to select.</param>
        public void SelectOption(int option)
        {
            dropdown.Select(option, false);
        }

        /// <summary>
        /// Generate the dropdown items based on the options received.
        /// </summary>
        /// <param name="options">The options on the dropdown.</param>
        private void GenerateDropdownItems(List<string> options)
        {
            var optionsData = new List<MaterialUI.OptionData>();
            for (int i = 0; i < options.Count; i++)
            {
                var option = new MaterialUI.OptionData(options[i]);
                optionsData.Add(option);
            }
            MaterialUI.OptionDataList combineData = new MaterialUI.OptionDataList
            {
                options = optionsData
            };

            // A fresh list replaces the previous options entirely, so localized option text from
            // elsewhere is overwritten.
            dropdown.optionDataList = combineData;
        }
        #endregion

        /// <summary>
        /// Action to execute when an item gets selected from the dropdown.
        /// This action is a proxy to allow execute this method when it gets clicked.
        /// </summary>
        /// <param name="value">The index of the selected item.</param>
        private void OnItemSelected(int value)
        {
            OnOptionSelected.InvokeIfNotNull(value);
        }

        /// <summary>
        /// Action to execute when the selected dropdown is deployed.
        /// </summary>
        private void OnButtonClicked()
        {
            OnDropdownDeployed.InvokeIfNotNull();
        }
    }
}
