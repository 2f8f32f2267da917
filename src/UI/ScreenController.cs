/*
 * Wraps the MaterialScreen on the same GameObject and exposes its app bar name, colors and
 * ScreenSettings (screen type, nav action, action buttons, "More" options) as read-only
 * properties. Setup runs lazily and only once per initialized state: Awake triggers it, and the
 * Screen getter does too, so code that reads Screen before Awake still gets a resolved
 * MaterialScreen and localized option labels.
 */
using UnityEngine;
using MaterialUI;
using I2.Loc;
using System.Collections.Generic;
using Atto;
using UnityEngine.Events;

namespace CardCreator.UI
{

    [RequireComponent(typeof(MaterialScreen))]
    public class ScreenController : MonoBehaviour, IOptionDataListContainer
    {
        #region Properties
        // App bar related properties
        public MaterialScreen Screen
        {
            get
            {
                // Initializing here keeps screen from being null when Awake has not run yet.
                Initialize();
                return screen;
            }
        }
        public ScreenType ScreenType { get { return settings.ScreenType; } }
        public string ScreenName { get { return screenName; } }
        public Color PanelColor { get { return panelColor; } }
        public Color IconsColor { get { return iconsColor; } }
        public Color TitleTextColor { get { return titleTextColor; } }
        public Color BackgroundColor { get { return backgroundColor; } }
        public UnityEvent NavButtonAction { get { return settings.NavButtonAction; } }
        public List<MaterialButton> IncludedActionButtons { get { return settings.ActionButtonPrefabs; } }
        public ScreenSettings Settings { get { return settings; } }
        // "More" options
        public OptionDataList optionDataList { get { return settings.MoreOptions; } set { settings.MoreOptions = value; } }
        #endregion

        private MaterialScreen screen;
        /// <summary>
        /// Guards Initialize so GetComponent and RefreshOptions run only until the flag is set.
        /// </summary>
        private bool initialized;

        #region Inspector Fields

        [Header("App Bar Style Settings")]
        [SerializeField] private LocalizedString screenName;
        [SerializeField] private Color panelColor;
        [SerializeField] private Color iconsColor;
        [SerializeField] private Color titleTextColor;
        [SerializeField] private Color backgroundColor;

        [Header("App Bar Action Settings")]
        [SerializeField] private ScreenSettings settings;

        #endregion


        /// <summary>
        /// Called on scene load
        /// </summary>
        void Awake()
        {
            // Clearing the flag makes Awake redo setup even if the Screen getter already
            // initialized the component.
            initialized = false;
            Initialize();
        }

        // Public methods

        /// <summary>
        /// Ensures the component is properly initialized
        /// </summary>
        public void Initialize()
        {
            if (initialized) return;

            screen = GetComponent<MaterialScreen>();
            // Copies the localized strings onto the More option texts, index by index, up to the
            // shorter list's length.
            settings.RefreshOptions();

            initialized = true;
        }

    }
}
