/*
 * Builds deep copies of card formats, layers and panels, giving every copied object a fresh Guid.
 * Duplicate on a format copies its description and four layout sizes, then rebuilds each side
 * layer by layer. Each layer copy recurses through its root panels, and each panel copy recurses
 * through its children before the panel itself exists, then points those children back at it.
 */
using System;
using System.Collections.Generic;

namespace CardCreator.Models {

    public static class CardFormatExtensions {

        /// <summary>
        /// Generates a card format copy, as a new unique instance
        /// </summary>
        /// <param name="format"></param>
        /// <returns></returns>
        public static CardFormat Duplicate(this CardFormat format) {
            CardFormat result   = new CardFormat(format.Name, Guid.NewGuid());
            result.Description  = format.Description;
            result.LayoutSettings.Width     = format.LayoutSettings.Width;
            result.LayoutSettings.Height    = format.LayoutSettings.Height;
            result.LayoutSettings.GridSizeH = format.LayoutSettings.GridSizeH;
            result.LayoutSettings.GridSizeV = format.LayoutSettings.GridSizeV;

            DuplicateLayers(format, result, CardSide.Front);
            DuplicateLayers(format, result, CardSide.Back);
            return result;
        }

        /// <summary>
        /// Adds copies in the original order through AddLayer, so each copy lands at the end of its
        /// side. Its leaf panels are registered in the copy's sorted panel list using the SortOrder
        /// values carried over from the originals.
        /// </summary>
        private static void DuplicateLayers(CardFormat original, CardFormat copy, CardSide cardSide) {
            var originalLayers  = original.GetLayers(cardSide);
            for(int i = 0; i < originalLayers.Count; i++) {
                copy.AddLayer(originalLayers[i].Duplicate(), cardSide);
            }
        }
    }

    public static class FormatLayerExtensions {

        /// <summary>
        /// Clones a format layer
        /// </summary>
        /// <param name="layer"></param>
        /// <returns></returns>
        public static FormatLayer Duplicate(this FormatLayer layer) {
            // Root panels sit directly in the layer, so they are duplicated with a null parent.
            return new FormatLayer(Guid.NewGuid(), layer.LayerName, layer.Padding, layer.Spacing, FormatPanelExtensions.DuplicatePanels(layer.RootPanels, parent: null));
        }
    }

    public static class FormatPanelExtensions {

        /// <summary>
        /// Clones a format panel
        /// </summary>
        /// <param name="panel"></param>
        /// <returns></returns>
        public static FormatPanel Duplicate(this FormatPanel panel, FormatPanel parent) {
            // Children are built with no parent because the new panel does not exist yet; the loop
            // below sets their Parent once it does.
            var children    = DuplicatePanels(panel.Children, parent: null);
            var result      = new FormatPanel(Guid.NewGuid(), parent, panel.PanelName, panel.SortOrder, panel.IsEnabled, panel.IsLocked, panel.AnchorMin, panel.AnchorMax, panel.AnchorMinRender, panel.AnchorMaxRender, panel.Padding, panel.PanelMaterial, panel.SplitMode, panel.Rotation, panel.PanelContentFormat.Clone() as IPanelContentFormat, children);
            for(int i = 0; i < children.Count; i++) {
                children[i].Parent = result;
            }

            return result;
        }

        public static List<FormatPanel> DuplicatePanels(List<FormatPanel> panels, FormatPanel parent) {
            List<FormatPanel> result    = new List<FormatPanel>();
            for(int i = 0; i < panels.Count; i++) {
                result.Add(panels[i].Duplicate(parent));
            }
            return result;
        }
    }
}
