/*
 * Builds and lays out the controllers for one format layer's panel tree, and tracks the split
 * handles drawn between panels. AddPanel nests each new controller either under its parent
 * controller's children container or under the layer's panels container, at the same index the
 * model uses. RefreshSpacing then moves each panel's anchors inward by half the layer spacing on
 * every inner edge. It writes the resulting world-relative render anchors back into the
 * FormatPanel models, refreshes all split handles and raises a FormatDummyUpdateEvent.
 * SetCardController must run before any spacing work. RefreshSpacing also does nothing while the
 * layer is inactive or its transform is tweening, so SetLayerVisibility calls it again once the
 * animation finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Atto;
using CardCreator.Events;
using CardCreator.Logic;
using CardCreator.Models;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace CardCreator.UI
{
    public class FormatLayerController : LayerController<FormatPanelController, FormatLayer, FormatPanel>
    {
        [Header("Prefabs")]
        [SerializeField] private FormatPanelController panelControllerPrefab;

        /// <summary>
        /// Stays null until SetCardController is called. RefreshSpacing returns early while it is
        /// null, and GetAbsoluteSpacing would throw a NullReferenceException.
        /// </summary>
        private FormatCardController cardController;
        /// <summary>
        /// Static scratch buffer shared by every instance and filled by GetWorldRect.
        /// GetWorldCorners writes bottom-left, top-left, top-right and bottom-right, in that order.
        /// </summary>
        private static readonly Vector3[] corners = new Vector3[4];

        /// <summary>
        /// Created in LoadAwakeData and filled by AddSplitHandle. RefreshSpacing re-applies the
        /// current spacing to each entry.
        /// </summary>
        private List<SplitHandle> splitHandles;
        /// <summary>
        /// Created in LoadInitialData; AddSplitHandle parents every handle under it.
        /// </summary>
        private RectTransform handlersContainer;

        /// <summary>
        /// List of all splitHandles that are present in the FormatLayer.
        /// Usefull to change the spacing of the FormatLayer in this class, because
        /// SplitHandles need to be deleted (and their events detached) when the difference between
        /// the two panels they are handling is zero.
        /// </summary>
        public List<SplitHandle> SplitHandles { get { return splitHandles; } }

        #region Setup and tear down
        /// <summary>
        /// Initialize all important references of this class
        /// </summary>
        protected override void LoadAwakeData()
        {
            splitHandles = new List<SplitHandle>();
        }
        #endregion

        /// <summary>
        /// Set CardController to this class.
        /// </summary>
        /// <param name="cardController"></param>
        public void SetCardController(FormatCardController cardController)
        {
            this.cardController = cardController;
        }

        /// <summary>
        /// Add a new FormatPanelController to this class list of controllers.
        /// </summary>
        /// <param name="panel"></param>
        public override void AddPanel(FormatPanelController panel)
        {
            // The parent controller is found from the model's parent. A null result means the
            // panel is a root panel.
            Transform parentTransform;
            FormatPanelController parent = GetPanel(panel.Panel.Parent);
            int index = 0;
            if (parent != null)
            {
                parentTransform = parent.ChildrenContainer;
                // Registering the first child turns the parent into a branch, which hides the
                // parent's own content.
                parent.AddChild(panel);
                // The sibling index mirrors the model's order among the parent's children, so the
                // view order follows the model.
                index = panel.Panel.Parent.Children.IndexOf(panel.Panel);
            }
            else
            {
                parentTransform = panelsContainer;
                // For a root panel, the index is its position in the layer's RootPanels list.
                index = layer.RootPanels.IndexOf(panel.Panel);
            }

            SetupPanelControllerTransform(panel, parentTransform, index);
            // The controller is tracked only after its transform is set up, so RefreshSpacing sees
            // it from then on.
            panels.Add(panel);
        }

        /// <summary>
        /// Remove the panelController from layer panel list
        /// </summary>
        public override bool RemovePanel(FormatPanelController panel)
        {
            bool found = false;

            FormatPanelController parent = GetPanel(panel.Panel.Parent);
            if (parent != null)
            {
                // Removing the parent's last child makes the parent a leaf again and shows its
                // content.
                parent.RemoveChild(panel);
            }

            panels.Remove(panel);
            // Any edit-options popup under the panel is hidden first, because the panel's
            // GameObject is destroyed right after.
            PanelEditOptionsController poptions = panel.GetComponentInChildren<PanelEditOptionsController>();
            if (poptions != null)
            {
                poptions.Hide();
            }
            // Unity's Destroy takes effect at the end of the frame, after the controller has
            // already left the panels list.
            Destroy(panel.gameObject);

            return found;
        }

        /// <summary>
        /// Calculate the relative padding based on the current card size.
        /// </summary>
        /// <returns></returns>
        public float GetAbsoluteSpacing()
        {
            // Converts the layer's stored spacing into an absolute size through the card
            // controller, so a card controller must be set.
            return cardController.GetAbsoluteSpacing(layer.Spacing);
        }

        public void AddSplitHandle(SplitHandle splitHandle)
        {
            // SetParent keeps the world position by default, which can change the local scale, so
            // the scale is reset to one.
            splitHandle.transform.SetParent(handlersContainer);
            splitHandle.transform.localScale = Vector3.one;
            // The new handle is sized with the current spacing before the whole layer is respaced.
            splitHandle.Refresh(GetAbsoluteSpacing());
            splitHandles.Add(splitHandle);

            RefreshSpacing();
        }

        public SplitHandle GetSplitHandle(FormatPanel panelHandled, HandledPanel panelToLookup = HandledPanel.Both)
        {
            SplitHandle splitHandle = null;
            // The loop stops at the first match, so the earliest handle added wins. The result is
            // null when no handle matches.
            for (int i = 0; splitHandle == null && i < splitHandles.Count; i++)
            {
                // With Both, either side may match; First checks only FirstPanel and Second checks
                // only SecondPanel. For example, GetSplitHandle(p, HandledPanel.First) skips a
                // handle whose SecondPanel is p.
                if ((panelToLookup != HandledPanel.Second && splitHandles[i].FirstPanel.Panel == panelHandled) ||
                    (panelToLookup != HandledPanel.First && splitHandles[i].SecondPanel.Panel == panelHandled))
                {
                    splitHandle = splitHandles[i];
                }
            }

            return splitHandle;
        }

        public bool RemoveSplitHandle(SplitHandle splitHandle)
        {
            bool found = splitHandles.Remove(splitHandle);
            // Dispose is called only for a handle that was actually in the list, so removing the
            // same handle twice disposes it once.
            if (found)
            {
                splitHandle.Dispose();
            }

            return found;
        }

        /// <summary>
        /// Refresh spacing of all panels in this layer.
        /// </summary>
        public void RefreshSpacing()
        {
            // Any one of these conditions skips the whole refresh. This includes a running tween,
            // because the layer's pose is then still moving.
            if (cardController == null) { return; }
            if (panels.Count <= 0) { return; }
            if (!gameObject.activeInHierarchy) { return; }
            if (DOTween.IsTweening(transform)) { return; }

            float sp = GetAbsoluteSpacing();

            // The layer's first child serves as the reference frame, for both the spacing
            // fractions and the render anchors.
            RectTransform rt = transform.GetChild(0).GetComponent<RectTransform>();
            Rect r = rt.rect;
            // Half the absolute spacing is given to each neighbour, expressed as a fraction of the
            // reference size. For example, spacing 10 and width 200 give 5 / 200 = 0.025 in x.
            Vector2 relativeHSpacing = new Vector2(sp / 2.0f, 0.0f) / r.width;
            Vector2 relativeVSpacing = new Vector2(0.0f, sp / 2.0f) / r.height;
            Rect parentWorldRect = GetWorldRect(rt);

            foreach (FormatPanelController panelController in panels)
            {
                //If its a root panel, no splitting is allowed!
                if (Layer.RootPanels.Count == 1 && Layer.RootPanels[0].SplitMode != SplitMode.None)
                {
                    Layer.RootPanels[0].SplitMode = SplitMode.None;
                }

                RectTransform panelRT = panelController.GetComponent<RectTransform>();
                //Reset this panel anchors
                panelRT.anchorMin = panelController.GetAnchorMin();
                panelRT.anchorMax = panelController.GetAnchorMax();

                if (panelController.Panel.SplitMode == SplitMode.Vertical)
                {
                    // Inner edges are pulled in and edges on the sibling group's outer border stay
                    // put. For example, a left half with anchors (0,0)–(0.5,1) keeps its min and
                    // gets max x 0.5 − 0.025 = 0.475.
                    panelRT.anchorMin += (IsLeftChild(panelRT) ? Vector2.zero : relativeHSpacing);
                    panelRT.anchorMax -= (IsRightChild(panelRT) ? Vector2.zero : relativeHSpacing);
                }
                else if (panelController.Panel.SplitMode == SplitMode.Horizontal)
                {
                    panelRT.anchorMin += (IsBottomChild(panelRT) ? Vector2.zero : relativeVSpacing);
                    panelRT.anchorMax -= (IsTopChild(panelRT) ? Vector2.zero : relativeVSpacing);
                }
                else
                {
                    // A panel with no split mode fills its parent completely.
                    panelRT.anchorMin = Vector2.zero;
                    panelRT.anchorMax = Vector2.one;
                }

                Rect childWorldRect = GetWorldRect(panelRT);

                // Render anchors are the child's world rect expressed as fractions of the
                // reference world rect. For example, parent x 0..200 and child x 50..150 give min
                // 0.25 and max 1 − 50/200 = 0.75.
                float anchorMinX = (childWorldRect.xMin - parentWorldRect.xMin) / parentWorldRect.width;
                float anchorMaxX = 1f - (parentWorldRect.xMax - childWorldRect.xMax) / parentWorldRect.width;
                float anchorMinY = (childWorldRect.yMin - parentWorldRect.yMin) / parentWorldRect.height;
                float anchorMaxY = 1f - (parentWorldRect.yMax - childWorldRect.yMax) / parentWorldRect.height;

                panelController.Panel.AnchorMinRender = new Vector2(anchorMinX, anchorMinY);
                panelController.Panel.AnchorMaxRender = new Vector2(anchorMaxX, anchorMaxY);

            }

            for (int i = 0; i < splitHandles.Count; i++)
            {
                splitHandles[i].Refresh(sp);
            }

            // Listeners are told that the card format changed, after every panel and handle has
            // been updated.
            var fManager = Atto.Core.Get<FormatManager>();
            fManager.Events.TriggerEvent(new FormatDummyUpdateEvent(fManager.CardFormat));
        }

        /// <summary>
        /// The panel counts as top when no sibling's top edge is higher; the panel itself is among
        /// the children compared. A tie counts as top because the floats are compared exactly. The
        /// foreach casts each child of the parent, so every child must be a RectTransform.
        /// </summary>
        private bool IsTopChild(RectTransform rt)
        {
            Rect worldRect = GetWorldRect(rt);
            float yMax = worldRect.yMax;

            foreach (RectTransform siblingRt in rt.parent)
            {
                Rect siblingWorldRect = GetWorldRect(siblingRt);
                if (siblingWorldRect.yMax > yMax) { yMax = siblingWorldRect.yMax; }
            }

            return yMax == worldRect.yMax;
        }

        /// <summary>
        /// Same scan as IsTopChild, but for the lowest bottom edge.
        /// </summary>
        private bool IsBottomChild(RectTransform rt)
        {
            Rect worldRect = GetWorldRect(rt);
            float yMin = worldRect.yMin;

            foreach (RectTransform siblingRt in rt.parent)
            {
                Rect siblingWorldRect = GetWorldRect(siblingRt);
                if (siblingWorldRect.yMin < yMin) { yMin = siblingWorldRect.yMin; }
            }

            return yMin == worldRect.yMin;
        }

        /// <summary>
        /// Same scan as IsTopChild, but for the leftmost left edge.
        /// </summary>
        private bool IsLeftChild(RectTransform rt)
        {
            Rect worldRect = GetWorldRect(rt);
            float xMin = worldRect.xMin;

            foreach (RectTransform siblingRt in rt.parent)
            {
                Rect siblingWorldRect = GetWorldRect(siblingRt);
                if (siblingWorldRect.xMin < xMin) { xMin = siblingWorldRect.xMin; }
            }

            return xMin == worldRect.xMin;
        }

        /// <summary>
        /// Same scan as IsTopChild, but for the rightmost right edge.
        /// </summary>
        private bool IsRightChild(RectTransform rt)
        {
            Rect worldRect = GetWorldRect(rt);
            float xMax = worldRect.xMax;

            foreach (RectTransform siblingRt in rt.parent)
            {
                Rect siblingWorldRect = GetWorldRect(siblingRt);
                if (siblingWorldRect.xMax > xMax) { xMax = siblingWorldRect.xMax; }
            }

            return xMax == worldRect.xMax;
        }

        private Rect GetWorldRect(RectTransform rt)
        {
            // The rect starts at the bottom-left world corner; its size spans to the top-right
            // world corner, so world scale is applied.
            rt.GetWorldCorners(corners);
            Vector3 origin = corners[0];
            // The size comes from the diagonal corners, so it matches the visible bounds only
            // while the transform is unrotated.
            Vector2 finalSize = new Vector2(corners[2].x - corners[0].x, corners[2].y - corners[0].y);

            return new Rect(origin, finalSize);
        }

        public override void RefreshPadding(float absoluteValue)
        {
            // After the base padding update, spacing is recomputed so that the render anchors and
            // handles follow the new layout.
            base.RefreshPadding(absoluteValue);
            RefreshSpacing();
        }

        public override float GetRelativePadding()
        {
            // Returns the layer's stored padding value unchanged.
            return layer.Padding;
        }

        protected override void LoadInitialData()
        {
            RectTransform thisRt = GetComponent<RectTransform>();
            handlersContainer = thisRt.CreateContainer("Handlers Container");
        }
        protected override FormatPanelController GetPanelControllerPrefab()
        {
            return panelControllerPrefab;
        }

        protected override int GetIndexOf(FormatPanel panel)
        {
            // List.IndexOf returns -1 for a panel that is not a root panel.
            return layer.RootPanels.IndexOf(panel);
        }

        public override void SetLayerVisibility(bool visible)
        {
            // Calls that match the current active state do nothing.
            if (gameObject.activeSelf != visible)
            {
                if (!gameObject.activeSelf & visible)
                {
                    // When showing, the layer is first snapped to the offset, tilted pose and then
                    // activated, so the tween has somewhere to animate from. The ternaries always
                    // take their visible branch here.
                    transform.localPosition = visible ? new Vector3(-200, 200, 0) : Vector3.zero;
                    transform.localEulerAngles = visible ? new Vector3(45, 60, 30) : Vector3.zero;
                    gameObject.SetActive(visible);
                }
                float animationTime = 0.4f;
                // Stops any tween still running on this transform, so a show and a hide never
                // fight. The CanvasGroup fade is a separate target and is not killed.
                transform.DOKill();

                // The fade lasts 0.4 / 1.2 ≈ 0.33 s, so it finishes before the 0.4 s move and
                // rotation. This needs a CanvasGroup on the same object.
                var fx = GetComponent<CanvasGroup>().DOFade(visible ? 1 : 0, animationTime / 1.2f);
                fx.SetEase(Ease.InOutQuad);
                var fy = transform.DOLocalMove(visible ? Vector3.zero : new Vector3(-200, 200, 0), animationTime);
                fy.SetEase(Ease.InOutQuad);
                var fz = transform.DOLocalRotate(visible ? Vector3.zero : new Vector3(45, 60, 30), animationTime);
                fz.SetEase(Ease.InOutQuad);
                // On completion the object's active state is set. A hidden layer therefore stays
                // active until the rotation ends, and RefreshSpacing runs once no tween is left.
                fz.OnComplete(() =>
                {
                    gameObject.SetActive(visible);
                    RefreshSpacing();
                });
            }
        }

        private void CreateRootPanels()
        {
            // Root panels are added in RootPanels order, through the AddPanel overload that takes
            // a model.
            for (int i = 0; i < layer.RootPanels.Count; i++)
            {
                AddPanel(layer.RootPanels[i]);
            }
        }
    }

}
