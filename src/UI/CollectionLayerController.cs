/*
 * Layer controller for collection cards: it resolves the layer's FormatLayer and adds panel
 * controllers only for leaf, enabled panels that have a content type.
 */
using UnityEngine;
using Atto;
using CardCreator.Logic;
using CardCreator.Models;

namespace CardCreator.UI
{
    public class CollectionLayerController : LayerController<CollectionPanelController, CardLayer, CardPanel>
    {
        #region INSPECTOR VARIABLES
        [Header("Prefabs")]
        [SerializeField]
        private CollectionPanelController panelControllerPrefab;
        #endregion
        #region FIELDS
        private FormatLayer formatLayer;
        #endregion
        #region INTERFACE METHODS
        //
        // ABSTRACT IMPLEMENTATIONS ----------------------------
        //
        public override float GetRelativePadding()
        {
            // formatLayer is set in LoadInitialData, so this holds only after initialization.
            return formatLayer.Padding;
        }

        protected override void LoadAwakeData()
        {
            
        }

        protected override void LoadInitialData()
        {
            ProjectManager projectManager = Core.Get<ProjectManager>();
            formatLayer = projectManager.FindFormatLayer(x => x.Id == layer.FormatLayerId);
            for (int i = 0; i < layer.Panels.Count; i++)
            {
                FormatPanel formatPanel = formatLayer.FindPanel(layer.Panels[i].FormatPanelId);
                // A panel that fails this filter gets no controller, so GetIndexOf returns -1 for
                // it.
                if (formatPanel.IsLeaf && formatPanel.IsEnabled && formatPanel.PanelContentFormat.PanelType != PanelType.None)
                {
                    AddPanel(layer.Panels[i]);
                }
            }
        }

        protected override int GetIndexOf(CardPanel panel)
        {
            // Matches the panel model by reference, not by id.
            return panels.FindIndex(x => x.Panel == panel);
        }

        protected override CollectionPanelController GetPanelControllerPrefab()
        {
            return panelControllerPrefab;
        }
        #endregion
    }
}
