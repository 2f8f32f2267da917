using I2.Loc;
using MaterialUI;
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using CardCreator.UnityEvents;
using System;

namespace CardCreator.UI
{
    /// <summary>
    /// Serializable so the screen's settings can be edited in the inspector as part of
    /// ScreenController.
    /// </summary>
    [Serializable]
    /// <summary>
    /// Contains the settings that will be applied to the ScreenController when showing it
    /// </summary>
    public class ScreenSettings
    {
        // Properties

        // Action bar settings
        public ScreenType ScreenType { get { return screenType; } set { screenType = value; } }
        public UnityEvent NavButtonAction { get { return navButtonAction; } set { navButtonAction = value; } }
        public List<MaterialButton> ActionButtonPrefabs { get { return actionButtonPrefabs; } set { actionButtonPrefabs = value; } }

        // "More" options settings
        public OptionDataList MoreOptions { get { return moreOptions; } set { moreOptions = value; RefreshOptions(); } }
        public List<LocalizedString> LocalizedOptions { get { return localizedOptions; } set { localizedOptions = value; RefreshOptions(); } }
        public IntEvent OnOptionSelected { get { return onOptionSelected; } set { onOptionSelected = value; } }

        // Fields

        #region Action bar settings
        [SerializeField]
        private ScreenType screenType;
        [SerializeField]
        private UnityEvent navButtonAction;
        [SerializeField]
        private List<MaterialButton> actionButtonPrefabs;
        #endregion

        #region More button settings
        [Header("More Options Button")]

        [SerializeField]
        private OptionDataList moreOptions;
        
        [SerializeField]
        private List<LocalizedString> localizedOptions;
        
        [SerializeField]
        private IntEvent onOptionSelected;
        #endregion


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="screenType"></param>
        /// <param name="navButtonAction"></param>
        /// <param name="actionButtonPrefabs"></param>
        /// <param name="moreOptions"></param>
        /// <param name="localizedOptions"></param>
        /// <param name="onOptionSelected"></param>
        public ScreenSettings(ScreenType screenType, UnityEvent navButtonAction, List<MaterialButton> actionButtonPrefabs, 
            OptionDataList moreOptions, List<LocalizedString> localizedOptions, IntEvent onOptionSelected)
        {
            this.screenType = screenType;
            this.navButtonAction = navButtonAction;
            this.actionButtonPrefabs = actionButtonPrefabs;
            this.moreOptions = moreOptions;
            this.localizedOptions = localizedOptions;
            this.onOptionSelected = onOptionSelected;

            // Labels are applied at construction, so new settings show localized option text right
            // away.
            RefreshOptions();
        }

        // Public methods
        /// <summary>
        /// Refreshes the options in the moreOption options list based on the localizedOptions list.
        /// Call this method whenever you change either one of them.
        /// </summary>
        public void RefreshOptions()
        {
            // When either list is null the option texts are left unchanged.
            if (localizedOptions != null && moreOptions != null)
            {
                // Only the shorter length is paired: with 3 labels and 5 options, options 3 and 4
                // keep their old text.
                for (int i = 0; i < Mathf.Min(localizedOptions.Count, moreOptions.options.Count); i++)
                {
                    // Assigns a LocalizedString to a string field, so the text is taken in the
                    // current language and does not follow later language changes.
                    moreOptions.options[i].text = localizedOptions[i];
                }
            }

        }


    }


}
