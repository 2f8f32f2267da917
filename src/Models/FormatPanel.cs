/*
 * Keeps a tree of rectangular panels and splits them horizontally or vertically into two adjacent
 * pieces. Split works out which panel to cut: this one when it has no children, the child that
 * holds the point, or, when this panel already has a different split direction, a deeper panel
 * reached through DelegateSplitToChild. SplitInTwo shrinks the chosen panel and builds its
 * sibling, and Split then puts that sibling into the right Children list. Panels share their
 * Children lists with callers by reference, so lookups such as FindSiblings return the list
 * itself. GetAllChildren and the Find methods walk the tree depth-first.
 */
using System;
using System.Collections.Generic;
using CardCreator.Logic;
using UnityEngine;

namespace CardCreator.Models
{
    /// <summary>
    /// A node in a layer's panel tree. Anchors are fractions of the parent panel, or of the face
    /// for a root panel: a full-size child spans 0..1.
    /// </summary>
    public class FormatPanel : IPanel
    {        
        #region Public properties

        /// <summary>
        /// Only AssignNewIds and SetId change this after construction.
        /// </summary>
        public Guid Id { get; private set; }
        public string PanelName { get; set; }
        public bool IsEnabled { get; set; }
        public int SortOrder { get; set; }
        public bool IsLocked { get; set; }

        /// <summary>
        /// A panel that has been split into pieces but not subdivided below still counts as a leaf,
        /// because only Children is checked.
        /// </summary>
        public bool IsLeaf
        {
            get
            {
                return Children.Count == 0;
            }
        }

        public Vector2 AnchorMin { get; set; }
        public Vector2 AnchorMax { get; set; }
        /// <summary>
        /// The short constructor sets these to (-1,-1), and splitting never changes them, so a new
        /// piece keeps that value.
        /// </summary>
        public Vector2 AnchorMinRender { get; set; }
        public Vector2 AnchorMaxRender { get; set; }

        public Padding Padding { get; set; }
        public PanelMaterialDefinition PanelMaterial { get; set; }
        public PanelRotationType Rotation { get; set; }

        public IPanelContentFormat PanelContentFormat { get; set; }

        /// <summary>
        /// The axis this panel was last split along. Split compares it with the requested mode to
        /// choose between cutting here and passing the cut down to a child.
        /// </summary>
        public SplitMode SplitMode { get; set; }
        public FormatPanel Parent { get; set; }
        /// <summary>
        /// This is the list passed to the constructor, not a copy, so changes made through it or
        /// through FindSiblings change this tree.
        /// </summary>
        public List<FormatPanel> Children { get; private set; }

        /// <summary>
        /// Builds a new flattened list on every read; the setter does nothing.
        /// </summary>
        public List<FormatPanel> AllChildren
        {
            get
            {
                return GetAllChildren(Children);
            }
            private set { }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// The panel is not added to parent.Children here; callers insert it themselves.
        /// </summary>
        public FormatPanel(Guid id,
                           FormatPanel parent,
                           string panelName,
                           int sortOrder,
                           bool isEnabled,
                           bool isLocked,
                           Vector2 anchorMin,
                           Vector2 anchorMax,
                           Vector2 anchorMinRender,
                           Vector2 anchorMaxRender,
                           Padding padding,
                           PanelMaterialDefinition panelMaterial,
                           SplitMode splitMode,
                           PanelRotationType rotation,
                           IPanelContentFormat panelContentFormat,
                           List<FormatPanel> children)
        {
            this.Id = id;
            this.Parent = parent;
            this.PanelName = panelName;
            this.SortOrder = sortOrder;
            this.IsEnabled = isEnabled;
            this.IsLocked = isLocked;
            this.AnchorMin = anchorMin;
            this.AnchorMax = anchorMax;
            this.AnchorMinRender = anchorMinRender;
            this.AnchorMaxRender = anchorMaxRender;
            this.Padding = padding;
            this.PanelMaterial = panelMaterial;
            this.SplitMode = splitMode;
            // A None rotation is stored as Rot0, so Rotation never reads None after construction.
            this.Rotation = rotation == PanelRotationType.None ? PanelRotationType.Rot0 : rotation;
            this.PanelContentFormat = panelContentFormat;
            this.Children = children;
        }

        /// <summary>
        /// Makes an unnamed, enabled, unlocked panel with a new Id, SortOrder -1, no split, no
        /// content, the default material and an empty child list.
        /// </summary>
        public FormatPanel(FormatPanel parent,
                           Vector2 anchorMin,
                           Vector2 anchorMax)
            : this(Guid.NewGuid(),
                   parent,
                   "",
                   -1,
                   true,
                   false,
                   anchorMin,
                   anchorMax,
                   -Vector2.one,
                   -Vector2.one,
                   default(Padding),
                   PanelMaterialManager.DefaultPanelMaterial,
                   SplitMode.None,
                   PanelRotationType.Rot0,
                   new NonePanelContentFormat(),
                   new List<FormatPanel>())
        {
        }

        #endregion

        #region Public methods
        
        /// <summary>
        /// Gives this panel and every descendant a new Guid. Parent links and list order stay the
        /// same.
        /// </summary>
        internal void AssignNewIds()
        {
            Id = Guid.NewGuid();
            for (int i = 0; i < Children.Count; ++i)
            {
                Children[i].AssignNewIds();
            }
        }

        internal void SetId(Guid id)
        {
            Id = id;
        }

        /// <summary>
        /// Returns the panel that was cut (kept as the first piece) and the new second piece. A
        /// call on a leaf turns the leaf into two siblings under its parent.
        /// </summary>
        public SplitPanelResult Split(SplitMode mode, float splitPoint)
        {
            SplitPanelResult result = null;

            // A panel already split along the other axis cannot be cut across its pieces directly,
            // so the cut goes into the child that holds the point.
            if (SplitMode != SplitMode.None &&
                SplitMode != mode)
            {
                result = DelegateSplitToChild(mode, splitPoint);
            }
            else
            {
                SplitMode = mode;
                // Setting SplitMode before SplitInTwo matters when this panel is the one being
                // cut, because the new piece copies SplitMode from it.
                var panelToSplit = Children.Count == 0 ? this : GetChildToSplit(mode, splitPoint);
                // Converts the 0..1 split point to the parent's space. For a child spanning
                // 0.2..0.6, a split at 0.5 gives 0.4.
                splitPoint = CalculateSplitPointRelativeToParent(panelToSplit, mode, splitPoint);
                // splitResult[0] is panelToSplit with its AnchorMax pulled back to the split
                // point; splitResult[1] runs from the split point to the old AnchorMax.
                var splitResult = SplitInTwo(panelToSplit, mode, splitPoint);
                if (panelToSplit != this)
                {
                    // The child is replaced in place by its two pieces, so a child at index 1
                    // becomes indexes 1 and 2 and the later children shift right by one.
                    var index = Children.IndexOf(panelToSplit);
                    Children.RemoveAt(index);
                    Children.InsertRange(index, splitResult);
                }
                else
                {
                    // A leaf that cut itself puts the new piece straight after itself in the
                    // parent's list. The Contains check keeps it from being added twice.
                    if (Parent != null && !Parent.Children.Contains(splitResult[1]))
                    {
                        var index = Parent.Children.IndexOf(panelToSplit);
                        Parent.Children.Insert(index + 1, splitResult[1]);
                    }
                }
                result = new SplitPanelResult(panelToSplit, splitResult[1]);
            }
            return result;
        }

        /// <summary>
        /// Checks this panel first, then each child subtree in list order, and returns the first
        /// match or null.
        /// </summary>
        public FormatPanel FindPanelInChildren(Predicate<FormatPanel> match)
        {
            FormatPanel result = null;
            if (match(this))
            {
                result = this;
            }
            else
            {
                // The for loop has no body. After each pass it searches child i and stops when a
                // match is found or the children run out.
                for (int i = 0; result == null && i < Children.Count; result = Children[i].FindPanelInChildren(match), ++i) ;
            }
            return result;
        }

        public FormatPanel FindPanelInChildren(Guid id)
        {
            return FindPanelInChildren(x => x.Id == id);
        }

        /// <summary>
        /// Returns the Children list of the first panel that directly holds a match. This panel
        /// itself is never tested, and each child's subtree is searched before the next child is
        /// tested.
        /// </summary>
        public List<FormatPanel> FindSiblings(Predicate<FormatPanel> match)
        {
            List<FormatPanel> result = null;
            for (int i = 0; result == null && i < Children.Count; ++i)
            {
                if (match(Children[i]))
                {
                    result = Children;
                }
                else
                {
                    result = Children[i].FindSiblings(match);
                }
            }
            return result;
        }

        #endregion
        
        #region Private methods
        
        /// <summary>
        /// Horizontal splits use the y range and vertical splits use x, the axes read by
        /// GetAnchorValue.
        /// </summary>
        private float CalculateSplitPointRelativeToParent(FormatPanel panelToSplit, SplitMode mode, float splitPoint)
        {
            float min, max;
            if (mode == SplitMode.Horizontal)
            {
                min = panelToSplit.AnchorMin.y;
                max = panelToSplit.AnchorMax.y;
            }
            else
            {
                min = panelToSplit.AnchorMin.x;
                max = panelToSplit.AnchorMax.x;
            }

            return Mathf.Lerp(min, max, splitPoint);
        }
        
        /// <summary>
        /// Passes the cut down to the child that holds the point. The splitPoint is first turned
        /// into a fraction of that child, and the child then runs Split on it.
        /// </summary>
        private SplitPanelResult DelegateSplitToChild(SplitMode mode, float splitPoint)
        {
            SplitPanelResult result = null;
            bool wasPanelCreated = false;
            // A panel with no children gets one full-size child (0..1) that takes over its
            // content, padding and material, so there is always a child to cut. IsSplittedPanelNew
            // then reports this.
            if (Children.Count <= 0)
            {
                // Add a new panel that will take over all contents.
                var newPanel = new FormatPanel(this, Vector2.zero, Vector2.one);
                CopyInfoToCreatedPanel(newPanel, this);
                Children.Add(newPanel);
                wasPanelCreated = true;
            }

            var child = GetChildToSplit(mode, splitPoint);
            if (child != null)
            {
                // Determine split point, relative to the child.
                var childAnchorMin = child.GetAnchorValue(mode, child.AnchorMin);
                var childAnchorMax = child.GetAnchorValue(mode, child.AnchorMax);
                // Example: a child spanning 0.2..0.6 with a point at 0.4 gives 0.5, the middle of
                // the child.
                var idealSplitPoint = Mathf.InverseLerp(childAnchorMin, childAnchorMax, splitPoint);
                result = child.Split(mode, idealSplitPoint);
                result.IsSplittedPanelNew = wasPanelCreated;
                // Adds the new piece here only if it belongs to this panel and the nested Split
                // did not add it already.
                if (result.CreatedPanel.Parent == this &&
                    !Children.Contains(result.CreatedPanel))
                {
                    var index = Parent.Children.IndexOf(child);
                    Children.Insert(index + 1, result.CreatedPanel);
                }
            }
            return result;
        }

        private FormatPanel GetChildToSplit(SplitMode mode, float splitPoint)
        {
            FormatPanel child = null;
            for (int i = 0; child == null && i < Children.Count; ++i)
            {
                // Both bounds are inclusive and the first match wins, so a point that lies on a
                // shared edge picks the earlier child. A point outside every child returns null.
                if (splitPoint >= GetAnchorValue(mode, Children[i].AnchorMin) &&
                    splitPoint <= GetAnchorValue(mode, Children[i].AnchorMax))
                {
                    child = Children[i];
                }
            }
            return child;
        }

        /// <summary>
        /// Only the first piece is changed in place. The second piece shares the first piece's
        /// parent but is not added to any list here.
        /// </summary>
        private FormatPanel[] SplitInTwo(FormatPanel panelToSplit, SplitMode mode, float splitPoint)
        {
            var result = new FormatPanel[2];
            Vector2 newMin, newMax;
            newMax = panelToSplit.AnchorMax;
            if (mode == SplitMode.Horizontal)
            {
                // Example: cutting a horizontal split at 0.3 a panel spanning y 0..1 leaves the
                // first piece at y 0..0.3, and the new piece gets y 0.3..1 with the same x range.
                newMin = new Vector2(panelToSplit.AnchorMin.x, splitPoint);
                panelToSplit.AnchorMax = new Vector2(panelToSplit.AnchorMax.x, splitPoint);
            }
            else
            {
                newMin = new Vector2(splitPoint, panelToSplit.AnchorMin.y);
                panelToSplit.AnchorMax = new Vector2(splitPoint, panelToSplit.AnchorMax.y);
            }
            var newPanel = new FormatPanel(panelToSplit.Parent, newMin, newMax);
            CopyInfoToCreatedPanel(newPanel, panelToSplit);
            newPanel.SplitMode = panelToSplit.SplitMode;
            result[0] = panelToSplit;
            result[1] = newPanel;
            return result;
        }

        /// <summary>
        /// Horizontal reads y and Vertical reads x. Any other mode gives NaN, and because every
        /// comparison with NaN is false, GetChildToSplit then finds no child.
        /// </summary>
        private float GetAnchorValue(SplitMode mode, Vector2 anchor)
        {
            float result = float.NaN;
            switch (mode)
            {
                case SplitMode.Horizontal:
                    result = anchor.y;
                    break;
                case SplitMode.Vertical:
                    result = anchor.x;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Copies only content, padding and material. Name, lock, enabled state, rotation, sort
        /// order and render anchors keep the values from the short constructor.
        /// </summary>
        private void CopyInfoToCreatedPanel(FormatPanel newPanel, FormatPanel splittedPanel)
        {
            // The content is cloned so that the two pieces can be edited separately. A clone that
            // is not an IPanelContentFormat leaves the content null.
            newPanel.PanelContentFormat = splittedPanel.PanelContentFormat.Clone() as IPanelContentFormat;
            newPanel.Padding = splittedPanel.Padding;
            // A new material definition is built from name, selection and tint, so the two pieces
            // do not share one instance.
            newPanel.PanelMaterial = new PanelMaterialDefinition(splittedPanel.PanelMaterial.MaterialName,
                                                                 splittedPanel.PanelMaterial.Selection,
                                                                 splittedPanel.PanelMaterial.Tint);
        }

        /// <summary>
        /// Preorder flattening, where each panel is followed by all its descendants. For A with
        /// children B and C, where B has child D, the list is A, B, D, C.
        /// </summary>
        public static List<FormatPanel> GetAllChildren(List<FormatPanel> panels)
        {
            List<FormatPanel> results = new List<FormatPanel>();
            foreach (var panel in panels)
            {
                results.Add(panel);            
                foreach (var child in GetAllChildren(panel.Children))
                {
                    results.Add(child);
                }
            }
            return results;
        }

        #endregion
    }
}
