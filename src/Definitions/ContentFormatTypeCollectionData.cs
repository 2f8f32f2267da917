/*
 * Asset that maps each PanelType to an icon and a localized name through a list of entry assets
 * filled in the Unity inspector. Both lookups scan the list in order and use the first entry whose
 * PanelType matches, so a later entry with the same panel type is never reached.
 */
using System.Collections.Generic;
using CardCreator.Models;
using MaterialUI;
using UnityEngine;

namespace CardCreator.Definitions
{
    [CreateAssetMenu(menuName = "CardCreator/Definitions/ContentFormatTypeCollectionData", order = 1000)]
    public class ContentFormatTypeCollectionData : ScriptableObject
    {
        [SerializeField]
        private List<ContentFormatTypeEntryData> entries;

        public List<ContentFormatTypeEntryData> Entries => entries;

        /// <summary>
        /// Returns null when no entry matches the panel type.
        /// </summary>
        public VectorImageData GetIcon(PanelType panelType)
        {
            VectorImageData icon = null;
            var entry = entries.Find(x => x.PanelType == panelType);
            if (entry != null)
            {
                icon = entry.Icon;
            }
            return icon;
        }

        /// <summary>
        /// Returns string.Empty rather than null when nothing matches, so callers can display the
        /// result directly.
        /// </summary>
        public string GetName(PanelType panelType)
        {
            var name = string.Empty;
            var entry = entries.Find(x => x.PanelType == panelType);
            if (entry != null)
            {
                name = entry.ContentName;
            }
            return name;
        }
    }
}
