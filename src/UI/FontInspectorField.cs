/*
 * Presents a font dropdown that lists the fonts reported as used first and the built-in fonts
 * after them, and reports the picked name through OnFontSelected. Awake fetches the interface and
 * font managers and wires the add button. Start fills the dropdown and only then applies a
 * selection requested earlier, so SelectFont may be called before Start. Adding a font goes
 * through the font dialog, registers the font, rebuilds the list and raises the selection event.
 * When the list opens, entries are drawn in the fonts they name, and a divider separates the two
 * groups.
 */
using System.Collections.Generic;
using MaterialUI;
using UnityEngine;
using UnityEngine.Events;

namespace CardCreator.UI
{
    using Logic;
    using UnityEvents;

    public class FontInspectorField : InspectorField
    {
        [SerializeField]
        private MaterialDropdown dropdown = null;
        [SerializeField]
        private MaterialButton addFontButton = null;

        private InterfaceManager interfaceManager = null;
        private FontManager fontManager = null;

        /// <summary>
        /// Stays false until the dropdown has been filled; while false, SelectFont only records the
        /// name.
        /// </summary>
        private bool initialized = false;
        /// <summary>
        /// Holds the last name passed to SelectFont before Start; earlier names are overwritten,
        /// and it is cleared once applied.
        /// </summary>
        private string pendingSelection = null;

        public override InspectorFieldType FieldType
        {
            get { return InspectorFieldType.Font; }
        }

        public StringEvent OnFontSelected = new StringEvent();

        private void Awake()
        {
            interfaceManager = Atto.Core.Get<InterfaceManager>();
            fontManager = Atto.Core.Get<FontManager>();
            addFontButton.buttonObject.onClick.AddListener(RequestAddFont);
            initialized = false;
            pendingSelection = null;
        }

        private void Start()
        {
            LoadDefaultData();
            initialized = true;

            if (pendingSelection != null)
            {
                SelectFont(pendingSelection);
                pendingSelection = null;
            }
        }

        /// <summary>
        /// Selects the option whose text equals the name exactly; a null or empty name is ignored,
        /// and an unknown name leaves the selection unchanged.
        /// </summary>
        public void SelectFont(string fontName)
        {
            if (string.IsNullOrEmpty(fontName))
            {
                return;
            }

            if (initialized)
            {
                int index = dropdown.optionDataList.options.FindIndex(x => x.text == fontName);
                if (index != -1)
                {
                    dropdown.Select(index, false);
                }
            }
            else
            {
                pendingSelection = fontName;
            }
        }

        public void OnFontDropdownShown()
        {
            // Used fonts fill the first entries, so their count is the index where the built-in
            // group starts. With 3 used fonts, the divider is added on reaching item 3 and placed
            // at sibling index 4. No divider is added when there are no used fonts.
            int usedFontCount = fontManager.GetUsedSystemFontNames().Count;

            List<MaterialDropdown.DropdownListItem> listItems = dropdown.listItems;
            for (int i = 0; i < listItems.Count; i++)
            {
                if (usedFontCount != 0 && i == usedFontCount)
                {
                    AddDivider(listItems[i].rectTransform.parent as RectTransform, usedFontCount + 1);
                }

                // Each entry's label is rendered in the font it names, keeping the default font
                // when the load returns null.
                Font font = fontManager.LoadFont(listItems[i].text.text);
                if (font != null)
                {
                    listItems[i].text.font = font;
                }
            }
        }

        private void RequestAddFont()
        {
            interfaceManager.OpenFontDialog(InsertNewFont, null);
        }

        private void InsertNewFont(string font)
        {
            fontManager.AddFont(font);
            RefreshDropdown();

            OnRequestSetFont(font);
        }

        private void LoadDefaultData()
        {
            RefreshDropdown();

            initialized = true;
        }

        private void RefreshDropdown()
        {
            dropdown.ClearData();

            // A copy is made so that appending the built-in names does not alter the list the
            // manager returned.
            List<string> fontNames = new List<string>(fontManager.GetUsedSystemFontNames());
            fontNames.AddRange(fontManager.GetBuiltinFontNames());

            for (int i = 0; i < fontNames.Count; ++i)
            {
                string fontName = fontNames[i];
                // fontName is declared inside the loop so each closure captures its own name;
                // capturing a variable shared across iterations would make every option report the
                // same font.
                OptionData optionData = new OptionData(fontName, null, () => OnRequestSetFont(fontName));
                dropdown.AddData(optionData);
            }
        }

        private void OnRequestSetFont(string value)
        {
            OnFontSelected.InvokeIfNotNull(value);
        }

        private void AddDivider(RectTransform rectTransform, int index)
        {
            var go = new GameObject("divider");
            go.transform.SetParent(rectTransform);
            go.transform.SetSiblingIndex(index);

            var t = go.AddComponent<RectTransform>();
            t.anchorMin = new Vector2(0.0f, 0.5f);
            t.anchorMax = new Vector2(1.0f, 0.5f);
            t.sizeDelta = new Vector2(0.0f, 1.0f);

            var m = go.AddComponent<UnityEngine.UI.Image>();
            // Black at alpha 31 of 255 gives a faint line, and the one-unit height and minimum
            // layout height keep it one unit tall.
            m.color = new Color32(0, 0, 0, 31);

            var e = go.AddComponent<UnityEngine.UI.LayoutElement>();
            e.minHeight = 1.0f;
        }
    }
}
