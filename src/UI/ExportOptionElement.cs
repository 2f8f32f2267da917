/*
 * Binds one toggle to one export option flag, so listeners receive the toggle's new state together
 * with that option.
 */
namespace CardCreator.UI {
    using CardCreator.Models;
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    [RequireComponent(typeof(Toggle))]
    public class ExportOptionElement : MonoBehaviour {

        #region Inspector

        [SerializeField]
        ExportOptions exportOption;

        #endregion

        private Toggle checkbox;

        /// <summary>
        /// Each assignment appends a listener and does not replace earlier ones. The toggle is
        /// cached first because this can run before Awake.
        /// </summary>
        public Action<bool, ExportOptions> OnValueChanged {
            set {
                TryCacheComponents();
                checkbox.onValueChanged.AddListener((bool check) => value(check, exportOption));
            }
        }

        private void Awake() {
            TryCacheComponents();
        }

        public void SetState(bool isOn) {
            TryCacheComponents();
            // On a Unity Toggle, setting isOn to a different value invokes onValueChanged, so
            // listeners fire.
            checkbox.isOn = isOn;
        }

        public ExportOptions GetExportType() {
            return this.exportOption;
        }

        public void RemoveListeners() {
            checkbox.onValueChanged.RemoveAllListeners();
        }

        private void TryCacheComponents() {
            if(checkbox == null) {
                checkbox = GetComponent<Toggle>();
            }
        }
    }
}
