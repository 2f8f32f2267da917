/*
 * Dialog listing the system's font names, filtered live by a search box, that returns the chosen
 * name to a callback. Initialize stores the callbacks, creates one FontEntryController per font,
 * restores the size captured in Awake and focuses the search box once the show animation ends.
 * Selecting an entry or dismissing runs the matching callback and hides the dialog.
 */
using System;
using System.Collections.Generic;
using Atto;
using CardCreator.Logic;
using MaterialUI;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace CardCreator.UI
{
    public class FontPicker : MaterialDialog
    {
        [Header("Prefabs")]
        [SerializeField] private FontEntryController entryPrefab;

        [Header("References")]
        [SerializeField] private MaterialInputField searchField;
        [SerializeField] private RectTransform fontsContainer;
        [SerializeField] private ScrollRect scrollRect;
        [SerializeField] private MaterialButton dismissiveButton;

        /// <summary>
        /// Size captured in Awake, put back on each Initialize.
        /// </summary>
        private Vector2 initialSize;
        private List<FontEntryController> entries;

        private Action<string> onAffirmativeClicked;
        private Action onDismissiveClicked;

        private void Awake()
        {
            initialSize = rectTransform.sizeDelta;
            entries = new List<FontEntryController>();

            searchField.inputField.onValueChanged.AddListener(OnSearchChange);
        }

        public void Initialize(Action<string> onAffirmativeClicked, Action onDismissiveClicked)
        {
            this.onAffirmativeClicked = onAffirmativeClicked;
            this.onDismissiveClicked = onDismissiveClicked;
            
            dismissiveButton.buttonObject.onClick.AddListener(OnDismissiveClicked);
            
            InitializeFontEntries();
            rectTransform.sizeDelta = initialSize;
            callbackShowAnimationOver = () =>
            {
                searchField.inputField.Select();
            };
        }

        private void OnSearchChange(string value)
        {
            // Enable or disable each Font entry, then keep the scroll position in range

            for (var i = 0; i < entries.Count; i++)
            {
                // An empty search shows every entry; otherwise an entry stays if its name matches
                // through CaseInsensitiveContains.
                bool enable = string.IsNullOrEmpty(value) ||
                              entries[i].CurrentFont.CaseInsensitiveContains(value);
                entries[i].gameObject.SetActive(enable);
            }

            // Rebuilds the layout now, so the content size already reflects the hidden entries
            // when the scroll position is clamped.
            Canvas.ForceUpdateCanvases();
            
            // Keeps the normalized position within 0 to 1 after the content shrinks.
            scrollRect.verticalNormalizedPosition = Mathf.Clamp01(scrollRect.verticalNormalizedPosition);
        }

        private void OnFontSelected(string font)
        {
            onAffirmativeClicked.InvokeIfNotNull(font);
            Hide();
        }
        
        private void OnDismissiveClicked()
        {
            onDismissiveClicked.InvokeIfNotNull();
            Hide();
        }

        private void InitializeFontEntries()
        {
            entries.Clear();
            
            string[] fontNames = Core.Get<FontManager>().GetSystemFontNames().ToArray();
            foreach (string font in fontNames)
            {
                FontEntryController entry = Instantiate(entryPrefab, fontsContainer, false);
                entry.SetFont(font);
                // Each entry reports its own font name, which goes straight to OnFontSelected.
                entry.OnFontSelected.AddListener(OnFontSelected);
                entries.Add(entry);
            }
        }
    }
}
