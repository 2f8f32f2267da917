/*
 * Copies localized strings onto the option texts of the MaterialDropdown on the same object,
 * matched by index. It refreshes when a localization event fires, when the component is enabled,
 * and once in Start, and it stops listening in OnDestroy. OnLocalize skips all work while the
 * component is disabled or inactive, or before a current language is set.
 */
using I2.Loc;
using System.Collections.Generic;
using UnityEngine;

namespace CardCreator.UI
{
    /// <summary>
    /// A script that localizes the values of a MaterialUI dropdown.
    /// </summary>
    [RequireComponent(typeof(MaterialUI.MaterialDropdown))]
    public class DropdownLocalizer : MonoBehaviour
    {

        /// <summary>
        /// Entry i supplies the text for dropdown option i.
        /// </summary>
        [SerializeField]
        private List<LocalizedString> options;

        public void Start()
        {
            LocalizationManager.OnLocalizeEvent += OnLocalize;
            // Applied at once so the texts are set without waiting for a language change.
            OnLocalize();
        }

        public void OnDestroy()
        {
            LocalizationManager.OnLocalizeEvent -= OnLocalize;
        }

        public void OnEnable()
        {
            OnLocalize();
        }

        public void OnLocalize()
        {
            // Inactive or disabled dropdowns are skipped here and are refreshed when they are
            // enabled again.
            if (!enabled || gameObject == null || !gameObject.activeInHierarchy)
            {
                return;
            }
            if (string.IsNullOrEmpty(LocalizationManager.CurrentLanguage))
            {
                return;
            }
            UpdateLocalization();
        }

        public void UpdateLocalization()
        {
            MaterialUI.MaterialDropdown dropdown = GetComponent<MaterialUI.MaterialDropdown>();
            LocalizeDropdown(dropdown);
        }

        public void LocalizeDropdown(MaterialUI.MaterialDropdown dropdown)
        {
            // Only the shorter list's count is used: 3 strings and 5 options update just the first
            // 3 options, and extra strings are ignored.
            for (int i = 0; i < Mathf.Min(options.Count, dropdown.optionDataList.options.Count); i++)
            {
                dropdown.optionDataList.options[i].text = options[i];
            }
        }

    }
}
