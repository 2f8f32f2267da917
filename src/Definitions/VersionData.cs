/*
 * Inspector-edited asset exposing version numbers through read-only properties, and nothing here
 * changes them at runtime. The values fall into two separate groups: six floats and seven ints
 * whose names start with old. No code here converts between the two groups.
 */
using UnityEngine;

namespace CardCreator.Definitions
{
    [CreateAssetMenu(menuName = "CardCreator/Definitions/VersionData", order = 1000)]
    public class VersionData : ScriptableObject
    {
        /// <summary>
        /// Float versions allow fractional steps. A value like 1.1 is stored as the nearest binary
        /// float, so exact equality only holds against a value rounded the same way.
        /// </summary>
        [SerializeField]
        private float projectVersion;
        [SerializeField]
        private float blueprintVersion;
        [SerializeField]
        private float cardSetVersion;
        [SerializeField]
        private float variablesVersion;
        [SerializeField]
        private float exportSettingsVersion;
        [SerializeField]
        private float workspaceSettingsVersion;
        
        /// <summary>
        /// These int versions are a separate group from the floats above, and an int and a float of
        /// similar name are not linked here.
        /// </summary>
        [SerializeField]
        private int oldProjectVersion;
        [SerializeField]
        private int oldFormatVersion;
        [SerializeField]
        private int oldCollectionVersion;
        [SerializeField]
        private int oldVariablesVersion;
        [SerializeField]
        private int oldCodeReplacementVersion;
        [SerializeField]
        private int oldInlineGraphicsVersion;
        [SerializeField]
        private int oldPanelMaterialVersion;

        public float ProjectVersion => projectVersion;
        public float BlueprintVersion => blueprintVersion;
        public float CardSetVersion => cardSetVersion;
        public float VariablesVersion => variablesVersion;
        public float ExportSettingsVersion => exportSettingsVersion;
        public float WorkspaceSettingsVersion => workspaceSettingsVersion;

        public int OldProjectVersion => oldProjectVersion;
        public int OldFormatVersion => oldFormatVersion;
        public int OldCollectionVersion => oldCollectionVersion;
        public int OldVariablesVersion => oldVariablesVersion;
        public int OldCodeReplacementVersion => oldCodeReplacementVersion;
        public int OldInlineGraphicsVersion => oldInlineGraphicsVersion;
        public int OldPanelMaterialVersion => oldPanelMaterialVersion;

    }
}
