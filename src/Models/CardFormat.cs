using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using System;

namespace CardCreator.Models {

    /// <summary>
    /// Represents a single cardformat
    /// </summary>
    [Serializable]
    public class CardFormat {

        private static readonly float DefaultPadding = 0.0f;
        private static readonly float DefaultSpacing = 0.0f;

        #region Properties
        public string Name { get; set; }
        public string Description { get; set; }
        public Guid Id { get; private set; }
        public Guid MainPanelId { get; set; }

        public LayoutSettings LayoutSettings { get; private set; }
        public List<FormatLayer> FrontLayers { get; private set; }
        public List<FormatLayer> BackLayers { get; private set; }
        /// <summary>
        /// Each read builds a new list, so changes to it do not affect the format.
        /// </summary>
        public List<FormatLayer> AllLayers { get => GetAllLayers(); private set {} } //readonly
        /// <summary>
        /// This throws if the back side has no layers.
        /// </summary>
        public FormatLayer BackLayer { get => BackLayers[0]; }
        public List<FormatPanel> SortedPanels { get; private set; }
        #endregion

        //////////////////////////////////////////////////////////////////////
        private bool dirty;
        private List<LayerPanelsEntry>      formatPanelList;

        /// <summary>
        /// Create a cardformat model object
        /// </summary>
        /// <param name="name">Card format name</param>
        /// <param name="id">Card format unique ID</param>
        public CardFormat(string name, Guid id) {
            Name            = name;
            Id              = id;
            LayoutSettings  = new LayoutSettings();

            FrontLayers     = new List<FormatLayer>();
            BackLayers      = new List<FormatLayer>();
            formatPanelList = new List<LayerPanelsEntry>();
            SortedPanels    = new List<FormatPanel>();
            // The layer lists are still empty at this point, so this loop adds nothing.
            foreach(var layer in GetLayerPanelsList()) {
                foreach(var panel in layer.Panels) {
                    panel.SortOrder     = SortedPanels.Count;
                    SortedPanels.Add(panel);
                }
            }
            dirty = true;
        }

        #region Factory method
        /// <summary>
        /// Create a cardformat model object, generating a new Guid for it
        /// </summary>
        /// <param name="name">Card format name</param>
        public CardFormat(string name)
            : this(name, Guid.NewGuid()) {}
        #endregion

        #region Data management
        /// <summary>
        /// Replace the Card Format Id with the passed in parameter
        /// </summary>
        /// <param name="id">New Guid</param>
        internal void SetId(Guid id) {
            Id = id;
        }

        internal void AssignNewIds() {
            Id = Guid.NewGuid();
            // Layer ids are regenerated but SortedPanels is untouched.
            AssignLayersNewId(GetLayers(CardSide.Front));
            AssignLayersNewId(GetLayers(CardSide.Back));
        }
        
        /// <summary>
        /// Gets a list of all card layers with all of their panels contained in the card format
        /// </summary>
        /// <returns>A Card Layer list</returns>
        public List<LayerPanelsEntry> GetLayerPanelsList() {
            if(dirty) {
                formatPanelList.Clear();
                formatPanelList.AddRange(ExtractLayerEntries(FrontLayers, CardSide.Front));
                formatPanelList.AddRange(ExtractLayerEntries(BackLayers, CardSide.Back));
                dirty   = false;
            }

            return formatPanelList;
        }
        #endregion

        /// <summary>
        /// An index out of range throws, as the list indexer does.
        /// </summary>
        public FormatLayer this[CardSide cardSide, int index] {
            get {
                return GetLayers(cardSide)[index];
            }
        }

        public int LayerCount(CardSide cardSide) {
            return GetLayers(cardSide).Count;
        }

        /// <summary>
        /// Gets the list of layers from a particular card side
        /// </summary>
        /// <param name="cardSide"></param>
        /// <returns></returns>
        public List<FormatLayer> GetLayers(CardSide cardSide) {
            switch(cardSide) {
                case CardSide.Front: return FrontLayers;
                case CardSide.Back: return BackLayers;
            }
            // Any other side value falls back to the front layers.
            return FrontLayers;
        }

        /// <summary>
        /// Add a new layer to one of the card's sides
        /// </summary>
        /// <param name="cardSide"></param>
        public FormatLayer AddLayer(FormatLayer layer, CardSide cardSide) {
            InsertLayer(layer, cardSide, GetLayers(cardSide).Count);
            return layer;
        }

        public FormatLayer AddLayer(CardSide cardSide, float padding, float spacing) {
            FormatLayer layer       = new FormatLayer();
            layer.Padding           = padding;
            layer.Spacing           = spacing;
            return AddLayer(layer, cardSide);
        }

        public FormatLayer AddLayer(CardSide cardSide, float padding) {
            return AddLayer(cardSide, padding, DefaultSpacing);
        }

        public FormatLayer AddLayer(CardSide cardSide) {
            return AddLayer(cardSide, DefaultPadding);
        }
        

        /// <summary>
        /// Insert a new layer to one of the card's sides at specified position
        /// </summary>
        /// <param name="cardSide"></param>
        /// <param name="index"></param>
        public FormatLayer InsertLayer(FormatLayer layer, CardSide cardSide, int index) {
            // Index must be between 0 and the layer count, or Insert throws.
            GetLayers(cardSide).Insert(index, layer);
            List<FormatPanel> leafPanels = new List<FormatPanel>();
            foreach(var panel in layer.RootPanels) {
                leafPanels.AddRange(GetLeafPanelList(panel));
            }
            foreach(var panel in leafPanels) {
                // A panel that already has an order goes just before the first panel ordered after
                // it. Panels without one (-1) are appended.
                if(panel.SortOrder > -1) {
                    var next = SortedPanels.FindIndex(x => x.SortOrder > panel.SortOrder);
                    //If we have something after the insertion point
                    if(next > -1) {
                        //We insert at this point
                        SortedPanels.Insert(next, panel);
                    }
                    else {
                        //Else we insert at the end
                        SortedPanels.Add(panel);
                        panel.SortOrder = SortedPanels.Count -1;
                    }
                }
                else {
                    SortedPanels.Add(panel);
                    panel.SortOrder = SortedPanels.Count -1;
                }
            }

            //In case we inserted at the wrong order, let's correct the ordering
            for(int i = 0; i < SortedPanels.Count; i++) {
                // Renumbering keeps SortOrder equal to the list index after the mixed inserts
                // above.
                SortedPanels[i].SortOrder = i;
            }
            dirty = true;
            
            return layer;
        }

        public FormatLayer InsertLayer(CardSide cardSide, int index, float padding, float spacing) {
            FormatLayer layer   = new FormatLayer();
            layer.Padding       = padding;
            layer.Spacing       = spacing;
            return InsertLayer(layer, cardSide, index);
        }

        public FormatLayer InsertLayer(CardSide cardSide, int index) {
            return InsertLayer(cardSide, index, DefaultPadding, DefaultSpacing);
        }

        /// <summary>
        /// Removes a layer from its side
        /// </summary>
        /// <param name="layer"></param>
        public bool RemoveLayer(FormatLayer layer) {
            bool layerFound     = false;
            CardSide cardSide   = CardSide.Front;
            if(FrontLayers.Contains(layer)) {
                layerFound      = true;
            }
            else if(BackLayers.Contains(layer)) {
                layerFound      = true;
                cardSide        = CardSide.Back;
            }

            if(layerFound) {
                // The index is found again on the chosen side so RemoveLayerAt works by position.
                var index       = GetLayers(cardSide).FindIndex(x => x == layer);
                if(index > -1) {
                    RemoveLayerAt(cardSide, index);
                }
                else {
                    layerFound  = false;
                }
            }
            return layerFound;
        }

        /// <summary>
        /// Removes a layer at the specified index
        /// </summary>
        /// <param name="side">The card side containing the layer</param>
        /// <param name="index">Index of the specified layer</param>
        public void RemoveLayerAt(CardSide side, int index) {
            // Only leaf panels are in SortedPanels, so only leaves are removed before renumbering.
            var layerToRemove   = GetLayers(side)[index];
            GetLayers(side).RemoveAt(index);
            List<FormatPanel> leafPanels = new List<FormatPanel>();
            foreach(var panel in layerToRemove.RootPanels) {
                leafPanels.AddRange(GetLeafPanelList(panel));
            }
            foreach(var panel in leafPanels) {
                SortedPanels.Remove(panel);
            }
            for(int i = 0; i < SortedPanels.Count; i++) {
                SortedPanels[i].SortOrder   = i;
            }
            dirty = true;
        }

        /// <summary>
        /// Swap two layers on a specific side
        /// </summary>
        /// <param name="side"></param>
        /// <param name="layerA"></param>
        /// <param name="layerB"></param>
        public void SwapLayers(CardSide side, int layerA, int layerB) {
            // Only the layer lists change. SortedPanels and SortOrder are left as they were.
            dirty           = true;

            var layersList  = GetLayers(side);
            var lTemp       = layersList[layerA];
            layersList[layerA] = layersList[layerB];
            layersList[layerB] = lTemp;
        }

        /// <summary>
        /// Changes the sort order of a whole panel hierarchy (starting at the root 
        /// </summary>
        /// <param name="panel">The panel to be sorted</param>
        /// <param name="sortOrder">The position the panel should be sorted to</param>
        public void ChangePanelSortOrder(FormatPanel panel, int sortOrder) {
            if(SortedPanels.Contains(panel)) {
                var old     = SortedPanels.FindIndex(x => x == panel);
                // This is -1 when every order is below sortOrder, which moves the panel to the
                // end.
                var next    = SortedPanels.FindIndex(x => x.SortOrder >= sortOrder);

                //If moving the panel further down the list...
                if(next > old) {
                    //We need to insert one after the end of the object
                    next++;
                }
                if(next < 0) {
                    next = SortedPanels.Count;
                }
                var insert      = next;
                var remove      = old;
                if(next < old) {
                    // Inserting before the old slot shifts it by one, so the removal index moves
                    // with it. For example, moving from 4 to 1 inserts at 1 and then removes at 5.
                    remove      = old+1;
                }
                SortedPanels.Insert(insert, panel);
                SortedPanels.RemoveAt(remove);
                for(int i = 0; i < SortedPanels.Count; i++) {
                    SortedPanels[i].SortOrder = i;
                }
            }
        }

        /// <summary>
        /// Gets a layer matching some conditions from either side of the card
        /// </summary>
        /// <param name="match">A lambda function for determining if a layer belongs to the return set or not</param>
        /// <returns>A single layer where all conditions were met</returns>
        public FormatLayer GetLayer(Predicate<FormatLayer> match) {
            FormatLayer result  = FrontLayers.Find(match);
            if(result == null) {
                result          = BackLayers.Find(match);
            }
            return result;
        }

        /// <summary>
        /// Gets a layer based on its unique ID
        /// </summary>
        /// <param name="layerId"></param>
        /// <returns></returns>
        public FormatLayer GetLayer(Guid layerId) {
            return GetLayer(x => x.Id == layerId);
        }

        /// <summary>
        /// Gets a panel based on its unique ID
        /// </summary>
        /// <param name="panelId"></param>
        /// <returns></returns>
        public FormatPanel GetPanel(Guid panelId) {
            return GetPanel(x => x.Id == panelId);
        }

        /// <summary>
        /// Gets a panel based on a certain criteria
        /// </summary>
        /// <param name="match"></param>
        /// <returns></returns>
        public FormatPanel GetPanel(Predicate<FormatPanel> match) {
            FormatPanel result  = FindInPanelList(FrontLayers, match);
            if(result == null) {
                result          = FindInPanelList(BackLayers, match);
            }
            return result;
        }

        /// <summary>
        /// Gets the siblings of a panel found with a match statement
        /// </summary>
        /// <param name="match"></param>
        /// <returns></returns>
        public List<FormatPanel> GetSiblingPanels(Predicate<FormatPanel> match) {
            List<FormatPanel> result   = FindSiblings(FrontLayers, match);
            if(result == null) {
                result          = FindSiblings(BackLayers, match);
            }
            return result;
        }

        /// <summary>
        /// Get the index of a front layer containing a certain panel
        /// </summary>
        /// <param name="panelId">Id of the panel we're looking for</param>
        /// <returns>Index of the layer. -1 if no layer is found</returns>
        public int GetFrontLayerIndex(Guid panelId) {
            return GetLayerIndex(FrontLayers, panelId);
        }

        /// <summary>
        /// Get the index of a back layer containing a certain panel
        /// </summary>
        /// <param name="panelId">Id of the panel we're looking for</param>
        /// <returns>Index of the layer. -1 if no layer is found</returns>
        public int GetBackLayerIndex(Guid panelId) {
            return GetLayerIndex(BackLayers, panelId);
        }

        /// <summary>
        /// Splits a panel in two
        /// </summary>
        /// <param name="panelId">The panel to be split</param>
        /// <param name="mode">How the panel is going to be split (horizontally or vertically)</param>
        /// <param name="splitPoint">The position</param>
        public SplitPanelResult SplitPanel(Guid panelId, SplitMode mode, float splitPoint) {
            SplitPanelResult result = null;
            // The front side is tried first. Each side search stops at the first layer that
            // reports a result.
            result = SplitPanelInList(panelId, mode, splitPoint, FrontLayers);
            if(result == null) {
                result = SplitPanelInList(panelId, mode, splitPoint, BackLayers);
            }

            if(result != null) {
                // The lookup runs after the split, so it finds the panel by its kept id.
                var originalPanel   = GetPanel(panelId);
                //The original panel won't be in the sorted panels list if it was already a dummy panel
                if(result.IsSplittedPanelNew) {
                    SortedPanels.Remove(originalPanel);
                }
                // The split panel takes the original slot and the new panel goes right after it.
                // For example, a panel at 3 gives 3 and 4, and later panels shift by one.
                result.SplittedPanel.SortOrder  = originalPanel.SortOrder;
                result.CreatedPanel.SortOrder   = originalPanel.SortOrder + 1;
                // A split panel that kept its id is listed already.
                if(!SortedPanels.Contains(result.SplittedPanel)) {
                    SortedPanels.Insert(result.SplittedPanel.SortOrder, result.SplittedPanel);
                }
                SortedPanels.Insert(result.CreatedPanel.SortOrder, result.CreatedPanel);
                //Update sort order for all panels after this
                for(int i = result.CreatedPanel.SortOrder + 1; i < SortedPanels.Count; i++) {
                    SortedPanels[i].SortOrder   = i;
                }
            }
            dirty                   = true;

            return result;
        }

        /// <summary>
        /// Merge two panels
        /// </summary>
        /// <param name="firstPanel">First panel</param>
        /// <param name="secondPanel">Second panel</param>
        public MergePanelsResult MergePanels(Guid firstPanel, Guid secondPanel) {
            MergePanelsResult result    = MergePanelsInList(firstPanel, secondPanel, FrontLayers);
            if(result == null) {
                result                  = MergePanelsInList(firstPanel, secondPanel, BackLayers);
            }
            if(result != null) {
                // Renumbering starts from the lowest touched index, since earlier panels keep
                // their positions.
                var lowestIndex     = SortedPanels.Count;
                //Remove both panels from the list
                foreach(var panel in result.RemovedPanels) {
                    var panelIndex  = SortedPanels.FindIndex(x => x == panel);
                    if(panelIndex > -1) {
                        lowestIndex = Mathf.Min(lowestIndex, panelIndex);
                        SortedPanels.RemoveAt(panelIndex);
                    }
                }
                var resultIndex = SortedPanels.FindIndex(x => x == result.RemainingPanel);
                if(resultIndex < 0) {
                    // A remaining panel not already listed takes the place of the first removed
                    // panel.
                    SortedPanels.Insert(lowestIndex, result.RemainingPanel);
                }
                else {
                    lowestIndex = Mathf.Min(lowestIndex, resultIndex);
                }
                for(int i = lowestIndex; i < SortedPanels.Count; i++) {
                    SortedPanels[i].SortOrder   = i;
                }
            }
            dirty                   = true;

            return result;
        }

        /// <summary>
        /// Bleeding is negative layer padding, so positive padding counts as zero. The largest
        /// value over both sides is used.
        /// </summary>
        public float GetMaxBleeding() {
            return Mathf.Max(GetMaxBleedingInList(FrontLayers), GetMaxBleedingInList(BackLayers));
        }

        private void AssignLayersNewId(List<FormatLayer> layerList) {
            for(int i = 0; i < layerList.Count; i++) {
                layerList[i].AssignNewIds();
            }
        }

        private SplitPanelResult SplitPanelInList(Guid panelId, SplitMode mode, float splitPoint, List<FormatLayer> layers) {
            SplitPanelResult result = null;
            // The loop body is empty. The assignment runs before i++, so the loop stops after the
            // first layer that returns a non-null result.
            for(int i = 0; result == null && i < layers.Count; result = layers[i].SplitPanel(panelId, mode, splitPoint), i++);
            return result;
        }

        private float GetMaxBleedingInList(List<FormatLayer> layerList) {
            float maxBleeding   = 0.0f;
            for(int i = 0; i < layerList.Count; i++) {
                var bleeding    = -layerList[i].Padding;
                if(bleeding > maxBleeding) {
                    maxBleeding = bleeding;
                }
            }
            return maxBleeding;
        }

        private FormatPanel FindInPanelList(List<FormatLayer> layerList, Predicate<FormatPanel> match) {
            FormatPanel result     = null;
            for(int i = 0; result == null && i < layerList.Count; result = layerList[i].FindPanel(match), i++);
            return result;
        }

        private List<FormatPanel> FindSiblings(List<FormatLayer> layerList, Predicate<FormatPanel> match) {
            List<FormatPanel> result     = null;
            for(int i = 0; result == null && i < layerList.Count; result = layerList[i].FindSiblings(match), i++);
            return result;
        }

        private List<LayerPanelsEntry> ExtractLayerEntries(List<FormatLayer> layers, CardSide cardSide) {
            List<LayerPanelsEntry> formatEntries = new List<LayerPanelsEntry>();
            for(int i = 0; i < layers.Count; i++) {
                List<FormatPanel> leafPanels = new List<FormatPanel>();
                for(int j = 0; j < layers[i].RootPanels.Count; j++) {
                    leafPanels.AddRange(GetLeafPanelList(layers[i].RootPanels[j]));
                }
                // Each entry records the side and the layer's index within that side.
                formatEntries.Add(new LayerPanelsEntry(cardSide, layers[i], i, leafPanels));
            }
            return formatEntries;
        }

        private List<FormatPanel> GetLeafPanelList(FormatPanel rootPanel) {
            List<FormatPanel>   leafPanels  = new List<FormatPanel>();

            // Only leaves are collected; branch panels never appear in SortedPanels.
            if(rootPanel.IsLeaf) {
                leafPanels.Add(rootPanel);
            }
            else {
                for(int i = 0; i < rootPanel.Children.Count; i++) {
                    leafPanels.AddRange(GetLeafPanelList(rootPanel.Children[i]));
                }
            }
            return leafPanels;
        }

        private int GetLayerIndex(List<FormatLayer> layerList, Guid panelId) {
            int result          = -1;
            for(int i = 0; result == -1 && i < layerList.Count; i++) {
                if(layerList[i].FindPanel(panelId) != null) {
                    result      = i;
                }
            }
            return result;
        }

        private MergePanelsResult MergePanelsInList(Guid firstPanel, Guid secondPanel, List<FormatLayer> layerList) {
            MergePanelsResult result = null;
            for(int i = 0; result == null && i < layerList.Count; result = layerList[i].MergePanels(firstPanel, secondPanel), i++);
            return result;
        }

        private List<FormatLayer> GetAllLayers() {
            List<FormatLayer> result    = new List<FormatLayer>();
            foreach(var layer in FrontLayers) {
                result.Add(layer);
            }
            foreach(var layer in BackLayers) {
                result.Add(layer);
            }
            return result;
        }
    }
}
