// Stand-in for the MaterialUI asset: MaterialDropdown, a button that opens a list of options.
// Show builds one list item per option (label, icon, CanvasGroup); Select picks an option as a
// click on its item does: it closes the list, shows the option's text on the button, and runs
// the option's action and onItemSelected.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace MaterialUI
{
    public class MaterialDropdown : MonoBehaviour
    {
        /// <summary>One item of the open list.</summary>
        [Serializable]
        public class DropdownListItem
        {
            public RectTransform rectTransform;
            public CanvasGroup canvasGroup;
            public Text text;
            public Graphic image;
        }

        [SerializeField]
        private OptionDataList m_OptionDataList = new OptionDataList();

        [SerializeField]
        private int m_CurrentlySelected = -1;

        [SerializeField]
        private Text m_ButtonTextContent;

        [SerializeField]
        private UnityEvent<int> m_OnItemSelected = new UnityEvent<int>();

        private readonly List<DropdownListItem> m_ListItems = new List<DropdownListItem>();
        private GameObject m_List;

        public OptionDataList optionDataList
        {
            get { return m_OptionDataList; }
            set
            {
                m_OptionDataList = value ?? new OptionDataList();
                if (m_CurrentlySelected >= m_OptionDataList.options.Count)
                {
                    m_CurrentlySelected = m_OptionDataList.options.Count - 1;
                }
            }
        }

        /// <summary>The index of the selected option, -1 for none.</summary>
        public int currentlySelected
        {
            get { return m_CurrentlySelected; }
            set
            {
                m_CurrentlySelected = Mathf.Clamp(value, -1, m_OptionDataList.options.Count - 1);
                if (m_CurrentlySelected >= 0)
                {
                    buttonTextContent.text = m_OptionDataList.options[m_CurrentlySelected].text;
                }
            }
        }

        /// <summary>The items of the open list, in option order; empty while the list is closed.</summary>
        public List<DropdownListItem> listItems
        {
            get { return m_ListItems; }
        }

        /// <summary>The button's label, showing the selected option.</summary>
        public Text buttonTextContent
        {
            get
            {
                if (m_ButtonTextContent == null)
                {
                    m_ButtonTextContent = UIFactory.CreateChild<Text>("Text", transform);
                }

                return m_ButtonTextContent;
            }
        }

        public UnityEvent<int> onItemSelected
        {
            get { return m_OnItemSelected; }
        }

        public void AddData(OptionData data)
        {
            m_OptionDataList.options.Add(data);
        }

        public void ClearData()
        {
            m_OptionDataList.options.Clear();
            m_CurrentlySelected = -1;
        }

        /// <summary>Opens the list: one item per option.</summary>
        public void Show()
        {
            CloseList();
            m_List = UIFactory.CreateObject("List", transform);
            for (int i = 0; i < m_OptionDataList.options.Count; i++)
            {
                OptionData option = m_OptionDataList.options[i];
                GameObject itemObject = UIFactory.CreateObject("Item " + i, m_List.transform);
                DropdownListItem item = new DropdownListItem();
                item.rectTransform = itemObject.GetComponent<RectTransform>();
                item.canvasGroup = itemObject.AddComponent<CanvasGroup>();
                item.text = UIFactory.CreateChild<Text>("Text", itemObject.transform);
                item.text.text = option.text;
                VectorImage icon = UIFactory.CreateChild<VectorImage>("Icon", itemObject.transform);
                icon.vectorImageData = option.imageData != null ? option.imageData.VectorImageData : null;
                item.image = icon;
                m_ListItems.Add(item);
            }
        }

        /// <summary>
        /// Selects the option, closing the list; with submitItemAction the option's action and
        /// onItemSelected run, as when the item is clicked.
        /// </summary>
        public void Select(int selectedItemIndex, bool submitItemAction = true)
        {
            if (selectedItemIndex < 0 || selectedItemIndex >= m_OptionDataList.options.Count)
            {
                return;
            }

            CloseList();
            currentlySelected = selectedItemIndex;
            if (submitItemAction)
            {
                m_OptionDataList.options[selectedItemIndex].onOptionSelected.InvokeIfNotNull();
                m_OnItemSelected.Invoke(selectedItemIndex);
            }
        }

        private void CloseList()
        {
            m_ListItems.Clear();
            if (m_List != null)
            {
                m_List.SetActive(false);
                Destroy(m_List);
                m_List = null;
            }
        }
    }
}
