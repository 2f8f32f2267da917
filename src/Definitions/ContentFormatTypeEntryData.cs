/*
 * One inspector-edited record pairing a PanelType with an icon and a localized name, looked up by
 * panel type from ContentFormatTypeCollectionData.
 */
using CardCreator.Models;
using I2.Loc;
using UnityEngine;
using MaterialUI;

namespace CardCreator.Definitions
{
    [CreateAssetMenu(menuName = "CardCreator/Definitions/ContentFormatTypeEntryData", order = 1000)]
    public class ContentFormatTypeEntryData : ScriptableObject
    {
        [SerializeField]
        private PanelType panelType;
        [SerializeField]
        private VectorImageData icon;
        [SerializeField]
        private LocalizedString contentName;

        public PanelType PanelType => panelType;
        public VectorImageData Icon => icon;
        /// <summary>
        /// Converted through LocalizedString's implicit string conversion on every read; nothing is
        /// cached here.
        /// </summary>
        public string ContentName => contentName;
    }
}
