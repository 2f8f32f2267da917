/*
 * Keeps a flag set of export options in step with a group of toggles, and raises onOptionChanged
 * with the whole set whenever one toggle changes. Each toggle reports its own option: checking it
 * adds the flag and unchecking removes it.
 */
namespace CardCreator.UI {
    using CardCreator.Models;
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    public class ExportOptionsController : MonoBehaviour {

        public event Action<ExportOptions> onOptionChanged;

        #region Inspector

        [SerializeField]
        ExportOptionElement[] optionToggles;

        [SerializeField]
        ExportOptions options = ExportOptions.All;

        #endregion

        #region Unity

        private void Reset() {
            // Unity's editor reset fills the toggle list from child objects.
            optionToggles = GetComponentsInChildren<ExportOptionElement>();
        }

        private void OnEnable() {
            AddListeners();
        }
        #endregion

        #region Private

        private void AddListeners() {
            for(int i = 0; i < optionToggles.Length; i++) {
                optionToggles[i].OnValueChanged = this.CheckOptionChanged;
            }
        }

        #endregion

        #region Public

        public void Refresh(ExportOptions options) {
            
            foreach(var element in optionToggles) {
                // A toggle is on when its option shares any bit with the given mask. Changing its
                // state fires its listener, which updates the stored set through
                // CheckOptionChanged.
                bool state = (options & element.GetExportType()) != 0;
                element.SetState(state);
            }
        }

        #endregion

        private void CheckOptionChanged(bool value, ExportOptions option) {
            if(value) {
                Set(option);
            } else {
                Unset(option);
            }
            TriggerChangedEvent();
        }

        private void TriggerChangedEvent() {
            if (onOptionChanged != null) {
                onOptionChanged(options);
            }          
        }

        private void Set(ExportOptions option) {
            // Adds this option's bits to the stored set.
            options |= option;
        }

        private void Unset(ExportOptions option) {
            // Clears only this option's bits; for example, A|B with B unset leaves A.
            options &= ~option;
        }

    }
}
