/*
 * A layer owns an ordered list of root FormatPanel trees. SplitPanel and MergePanels find panels
 * by Guid with the depth-first FindPanel and then change the tree. FormatPanel.Split does the
 * cutting, and the layer only inserts the created panel into RootPanels when the split panel is a
 * root. Merging is done here and needs two leaf siblings in adjacent order. FindSiblings returns
 * the live list holding a match, so edits made through it change the layer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CardCreator.Models
{
    public class FormatLayer : ILayer
    {
        #region Public properties
        
        public Guid Id { get; private set; }
        public string LayerName { get; set; }
        public float Padding { get; set; }
        public float Spacing { get; set; }
        public List<FormatPanel> RootPanels { get; private set; }
        
        #endregion
        
        #region Constructor

        public FormatLayer(Guid id,
                           string layerName,
                           float padding,
                           float spacing,
                           List<FormatPanel> rootPanels)
        {
            Id = id;
            LayerName = layerName;
            Padding = padding;
            Spacing = spacing;
            RootPanels = rootPanels;
            // The root list is kept as passed and must not be null. A single root panel is forced
            // to SplitMode None, so a lone root never reports a split mode.
            if (RootPanels.Count == 1 && RootPanels[0].SplitMode != SplitMode.None)
            {
                // Set split mode to None if there is only one panel.
                RootPanels[0].SplitMode = SplitMode.None;
            }
        }

        public FormatLayer()
            : this(Guid.NewGuid(),
                   "",
                   0f,
                   0f,
                   new List<FormatPanel>())
        {
            // Starts with one parentless root panel covering the whole area, anchors (0,0) to
            // (1,1).
            RootPanels.Add(new FormatPanel(null, Vector2.zero, Vector2.one));
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Gives the layer and every panel in every root tree a fresh Guid; structure and anchors
        /// are left as they are.
        /// </summary>
        internal void AssignNewIds()
        {
            Id = Guid.NewGuid();
            for (int i = 0; i < RootPanels.Count; ++i)
            {
                RootPanels[i].AssignNewIds();
            }
        }

        /// <summary>
        /// Returns null when no panel has panelId.
        /// </summary>
        public SplitPanelResult SplitPanel(Guid panelId, SplitMode mode, float splitPoint)
        {
            SplitPanelResult result = null;
            var panel = FindPanel(panelId);
            if (panel != null)
            {
                result = panel.Split(mode, splitPoint);
                // Split adds a created panel to its parent's children itself, but a root has no
                // parent, so the layer places it right after the split panel. For a nested panel
                // IndexOf gives -1 and nothing is inserted here.
                var index = RootPanels.IndexOf(result.SplittedPanel);
                if (index != -1)
                {
                    RootPanels.Insert(index + 1, result.CreatedPanel);
                }
            }
            return result;
        }

        /// <summary>
        /// Merges only when both panels exist, share a parent (or are both roots), are leaves, and
        /// the second sits immediately after the first in their sibling list; otherwise it returns
        /// null. Argument order matters: for siblings [A, B], merging (B, A) fails.
        /// </summary>
        public MergePanelsResult MergePanels(Guid firstPanel, Guid secondPanel)
        {
            MergePanelsResult result = null;
            var firstPanelToMerge = FindPanel(firstPanel);
            var secondPanelToMerge = FindPanel(secondPanel);

            bool wasParentReassigned = false;
            if (firstPanelToMerge != null &&
                secondPanelToMerge != null &&
                firstPanelToMerge.Parent == secondPanelToMerge.Parent &&
                firstPanelToMerge.Children.Count == 0 &&
                secondPanelToMerge.Children.Count == 0)
            {
                if (firstPanelToMerge.Parent == null)
                {
                    var firstPanelIndex = RootPanels.IndexOf(firstPanelToMerge);
                    var secondPanelIndex = RootPanels.IndexOf(secondPanelToMerge);
                    if (firstPanelIndex != -1 && secondPanelIndex != -1 && secondPanelIndex == (firstPanelIndex + 1))
                    {
                        RootPanels.Remove(secondPanelToMerge);
                        result = new MergePanelsResult(firstPanelToMerge, secondPanelToMerge);
                    }
                }
                else
                {
                    var parentPanel = firstPanelToMerge.Parent;
                    var firstPanelIndex = parentPanel.Children.IndexOf(firstPanelToMerge);
                    var secondPanelIndex = parentPanel.Children.IndexOf(secondPanelToMerge);
                    if (firstPanelIndex != -1 && secondPanelIndex != -1 && secondPanelIndex == (firstPanelIndex + 1))
                    {
                        var removedPanels = new List<FormatPanel>();
                        removedPanels.Add(secondPanelToMerge);
                        parentPanel.Children.Remove(secondPanelToMerge);
                        // If removing the second panel leaves the parent with at most one child,
                        // the first is removed too and the parent takes its content format. The
                        // parent becomes a leaf and is reported as the remaining panel. Example:
                        // parent children [A, B], merge A and B gives RemovedPanels [A, B] and
                        // RemainingPanel parent.
                        if (parentPanel.Children.Count <= 1)
                        {
                            removedPanels.Insert(0, firstPanelToMerge);
                            parentPanel.Children.Remove(firstPanelToMerge);
                            parentPanel.PanelContentFormat = firstPanelToMerge.PanelContentFormat;
                            firstPanelToMerge = parentPanel;
                            wasParentReassigned = true;
                        }
                        result = new MergePanelsResult(firstPanelToMerge, removedPanels.ToArray());
                    }
                }

                // The first panel keeps its AnchorMin, so the merged panel spans from its min to
                // the second panel's max along the split axis.
                if (result != null && !wasParentReassigned)
                {
                    // Extend the anchor max of the remaining panel to include the second panel.
                    float remainingXAnchorValue = firstPanelToMerge.SplitMode == SplitMode.Horizontal ? firstPanelToMerge.AnchorMax.x : secondPanelToMerge.AnchorMax.x;
                    // Horizontal takes y from the second panel and any other mode takes x.
                    // Example: first (0,0)-(1,0.5) and second (0,0.5)-(1,1), Horizontal, give the
                    // first an AnchorMax of (1,1).
                    float remainingYAnchorValue = firstPanelToMerge.SplitMode == SplitMode.Horizontal ? secondPanelToMerge.AnchorMax.y : firstPanelToMerge.AnchorMax.y;
                    firstPanelToMerge.AnchorMax = new Vector2(remainingXAnchorValue, remainingYAnchorValue);
                }

                // Set split mode to None if there is only one root panel.
                if (result != null && RootPanels.Count == 1)
                {
                    // This counts root panels even after a nested merge, and clears the mode on
                    // both panels, including the one just removed.
                    firstPanelToMerge.SplitMode = SplitMode.None;
                    secondPanelToMerge.SplitMode = SplitMode.None;
                }
            }
            return result;
        }

        /// <summary>
        /// Pre-order search. Each root is tested, then its subtree through FindPanelInChildren, and
        /// the loop ends at the first match; returns null when nothing matches.
        /// </summary>
        public FormatPanel FindPanel(Predicate<FormatPanel> match)
        {
            FormatPanel result = null;
            for (int i = 0; result == null && i < RootPanels.Count; ++i)
            {
                if (match(RootPanels[i]))
                {
                    result = RootPanels[i];
                }
                else
                {
                    result = RootPanels[i].FindPanelInChildren(match);
                }
            }
            return result;
        }

        public FormatPanel FindPanel(Guid panelId)
        {
            return FindPanel(x => x.Id == panelId);
        }
        
        /// <summary>
        /// Returns the actual list holding the first matching panel: RootPanels for a root match,
        /// otherwise the matching Children list. Returns null when none match.
        /// </summary>
        public List<FormatPanel> FindSiblings(Predicate<FormatPanel> match)
        {
            List<FormatPanel> result = null;
            for (int i = 0; result == null && i < RootPanels.Count; ++i)
            {
                if (match(RootPanels[i]))
                {
                    result = RootPanels;
                }
                else
                {
                    result = RootPanels[i].FindSiblings(match);
                }
            }
            return result;
        }

        #endregion
    }
}
