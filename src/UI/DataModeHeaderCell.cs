/*
 * Shows a format panel's name as an editable column header and queues a rename command when a
 * different name is submitted; Setup must run first because it stores the panel and format that
 * the handler reads.
 */
using Atto;
using CardCreator.Logic;
using CardCreator.Models;
using CardCreator.Utils;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CardCreator.UI {
    public class DataModeHeaderCell : MonoBehaviour {
        public FormatPanel Panel { get; private set; }

        private CardFormat format;

        [SerializeField]
        private EditableTextController panelName;

        public void Setup(FormatPanel panel, CardFormat format) {
            Panel = panel;
            this.format = format;

            UpdatePanelName(panel.PanelName);
            panelName.OnSubmit.AddListener(OnNameChanged);
        }

        public void UpdatePanelName(string newName) {
            panelName.SetText(newName);
        }

        private void OnNameChanged(string value) {
            // Submitting the current name unchanged enqueues nothing.
            if (Panel.PanelName != value) {
                Core.Get<HistoryManager>().EnqueueAction(CommandCatalog.SetPanelName(format.Id, Panel.Id, value));
            }
        }
    }
}
