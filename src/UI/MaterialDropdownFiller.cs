/*
 * Fills a MaterialUI dropdown with one option per member of the enum named by enumType, all with
 * the same icon, and preselects defaultValue. It runs on Start, in edit mode as well, and from the
 * component's context menu.
 */
using MaterialUI;
using System;
using UnityEngine;

namespace CardCreator.UI
{
    [ExecuteInEditMode]
    public class MaterialDropdownFiller : MonoBehaviour
    {
        [Header("References")]
        [SerializeField]
        private MaterialDropdown dropdown;
        [SerializeField]
        private int defaultValue;
        [SerializeField]
        private ImageData defaultIcon;
        public string enumType = "CardCreator.Services.PaperFormat";

        private void Start()
        {
            SetupDropdown();
        }

        [ContextMenu("Setup dropdown")]
        private void SetupDropdown()
        {
            // Unless the name is assembly-qualified, Type.GetType searches only the calling
            // assembly and mscorlib. If the type is not found, a warning is logged and the
            // dropdown is left as it was.
            Type t = Type.GetType(enumType);
            if (t == null)
            {
                Debug.LogWarning(string.Format("{0} doesn't exits!", enumType));
            }
            else
            {
                OptionDataList data = new OptionDataList();

                Array values = Enum.GetValues(t);
                foreach (object val in values)
                {
                    data.options.Add(new OptionData(val.ToString(), defaultIcon, null));
                }

                dropdown.optionDataList = data;
                dropdown.currentlySelected = defaultValue;
            }
        }
    }
}
