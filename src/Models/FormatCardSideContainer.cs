/*
 * Holds the layer list for one card side and produces deep copies of it. Clone walks every layer
 * and, through recursion, every panel beneath it, building new objects with fresh Guids while
 * copying names, paddings, anchors, sort order and flags. Panel materials and content formats are
 * copied through their own Clone methods.
 */
using System.Collections.Generic;
using System;

namespace CardCreator.Models {
    /// <summary>
    /// Container for a Format card side. Can contain front or back side layout information
    /// </summary>
    [Serializable]
    public class FormatCardSideContainer : ICloneable {

        public List<FormatLayer>        FormatLayers    { get; private set; }

        public FormatCardSideContainer(List<FormatLayer> layers) {
            // The list is stored as given, not copied, so later changes the caller makes to it
            // show up here.
            FormatLayers        = layers;
        }

        public object Clone() {
            List<FormatLayer> clonedLayers  = new List<FormatLayer>();
            foreach(var layer in FormatLayers) {
                clonedLayers.Add(CloneLayer(layer));
            }
            return new FormatCardSideContainer(clonedLayers);
        }

        private FormatLayer CloneLayer(FormatLayer layer) {
            List<FormatPanel> clonedPanels  = new List<FormatPanel>();
            foreach(var panel in layer.RootPanels) {
                clonedPanels.Add(ClonePanel(panel, null));
            }

            return new FormatLayer(id: Guid.NewGuid(), layerName: layer.LayerName, padding: layer.Padding, spacing: layer.Spacing, rootPanels: clonedPanels);
        }

        private FormatPanel ClonePanel(FormatPanel panel, FormatPanel parent) {
            // The children list starts empty so the recursive clones below can be appended to it
            // once this panel exists.
            FormatPanel clonedPanel         = new FormatPanel(id: Guid.NewGuid(), parent: parent, panelName: panel.PanelName, sortOrder: panel.SortOrder, isEnabled: panel.IsEnabled, isLocked: panel.IsLocked, anchorMin: panel.AnchorMin, anchorMax: panel.AnchorMax, anchorMinRender: panel.AnchorMinRender, anchorMaxRender: panel.AnchorMaxRender, padding: panel.Padding, panelMaterial: panel.PanelMaterial.Clone() as PanelMaterialDefinition, splitMode: panel.SplitMode, rotation: panel.Rotation, panelContentFormat: panel.PanelContentFormat.Clone() as IPanelContentFormat, children: new List<FormatPanel>());
            foreach(var child in panel.Children) {
                //The clone panel already defines the parent as itself, so no need to set it here
                clonedPanel.Children.Add(ClonePanel(child, clonedPanel));
            }
            return clonedPanel;
        }
    }
}
