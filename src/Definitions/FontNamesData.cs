/*
 * Asset holding a list of font name strings together with a directory string, both edited in the
 * inspector.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CardCreator.Definitions
{
    [CreateAssetMenu(menuName = "CardCreator/Definitions/FontNamesData", order = 1000)]
    public class FontNamesData : ScriptableObject
    {
        private static readonly string DefaultFontsDirectory = "/Fonts/";

        [SerializeField]
        private List<string> names;
        [SerializeField]
        private string fontsDirectory;

        public List<string> Names => names;
        public string FontsDirectory => fontsDirectory;

        /// <summary>
        /// Unity calls Reset in the editor when the asset is created or reset from the inspector,
        /// so new assets start with the default directory while the names list is left alone.
        /// </summary>
        private void Reset()
        {
            this.fontsDirectory = DefaultFontsDirectory;
        }
    }
}
