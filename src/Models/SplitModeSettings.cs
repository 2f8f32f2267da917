/*
 * Holds one mutable panel spacing value and nothing else.
 */
using UnityEngine;

namespace CardCreator.Models
{
    public class SplitModeSettings
    {
        public float PanelSpacing { get; set; }
    }
}
