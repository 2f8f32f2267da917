/*
 * Shows one FormatPanel on the card and relays pointer input on it. Initialize picks a content
 * controller prefab from the catalog by panel type, stretches it into the content container and
 * shows the matching type icon. The controller switches between leaf and branch as children are
 * added or removed: its own content is hidden while it has children, and a branch or leaf event is
 * raised. While the panel is selected, a pooled padding overlay is spawned, sized and tinted, then
 * recycled on deselect. Pointer positions are snapped to the nearest edge of the panel rect before
 * they are sent out as format events.
 */
using System.Collections.Generic;
using Atto;
using CardCreator.Definitions;
using CardCreator.Events;
using CardCreator.Logic;
using CardCreator.Models;
using CardCreator.Utils;
using DG.Tweening;
using I2.Loc;
using MaterialUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CardCreator.UI
{
    public class FormatPanelController : PanelController<FormatPanel>, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
    {
        /// <summary>
        /// Tints used by this class: PaddingSelectionColor colours the padding overlay, and
        /// ContentOutlineSelectionColor colours the content outline while the panel is selected.
        /// </summary>
        public static readonly Color32 DefaultOutlineColor = new Color32(0, 0, 0, 138);
        public static readonly Color32 PaddingSelectionColor = new Color32(255, 179, 000, 170);
        public static readonly Color32 ContentOutlineSelectionColor = new Color32(255, 159, 123, 255);

        [Header("Prefabs")]
        [SerializeField] private FormatPanelPaddingController paddingControllerPrefab;

        [Header("Scriptable Objects")]
        [SerializeField] private ContentFormatTypeCollectionData contentData;
        [SerializeField] private FormatPanelContentControllerCatalog panelCatalog;

        [Header("Format Panel References")]
        [SerializeField] private RectTransform contentIconContainer;
        [SerializeField] private VectorImage contentIcon;

        [Space()]
        [SerializeField] private RectTransform overlayVisualsContainer;
        [SerializeField] private RectTransform outlineContainer;
        [SerializeField] private Image solidOutline;
        [SerializeField] private Image backgroundImage;

        [Header("Panel Images")]
        [SerializeField] private Sprite highlightEdgeSprite;
        [SerializeField] private Sprite highlightCenterSprite;

        [Header("Settings")]
        [SerializeField] private Color deselectedColor;
        [SerializeField] private Color deselectedColorBack;
        [SerializeField] private Color selectedColor;

        /// <summary>
        /// Holds only direct child controllers. The first one added turns this panel into a branch.
        /// </summary>
        public List<FormatPanelController> Children { get; private set; }
        public RectTransform ChildrenContainer { get; private set; }

        /// <summary>
        /// Updated by every call to SetContentTypeIcon, including a call with PanelType.None.
        /// </summary>
        public PanelType CurrentPanelType { get; private set; }

        /// <summary>
        /// Assigned in Initialize. AddChild, RemoveChild, RefreshContent and selection all
        /// dereference it, so Initialize must run first.
        /// </summary>
        private FormatPanelContentController contentController;
        /// <summary>
        /// Non-null only while the panel is selected; SelectPanelInternal spawns it and recycles
        /// it.
        /// </summary>
        private FormatPanelPaddingController paddingController;

        protected override void LoadAwakeData()
        {
            Children = new List<FormatPanelController>();
            ChildrenContainer = rectTransform.CreateContainer("Children");
            contentIconContainer.gameObject.SetActive(true);
            // Prepares the pool that SelectPanelInternal draws from with Spawn and returns to with
            // Recycle.
            paddingControllerPrefab.CreatePool(1);
        }

        public void SetContentTypeIcon(PanelType panelType)
        {
            // Any tween still running on the icon container is completed first, so the new pop-in
            // starts cleanly from scale zero.
            DG.Tweening.DOTween.Complete(contentIconContainer);
            contentIconContainer.gameObject.SetActive(true);
            contentIconContainer.localScale = Vector3.zero;

            // A None type hides the icon, but its container still animates and CurrentPanelType
            // is still updated.
            if (panelType == PanelType.None)
            {
                contentIcon.enabled = false;
            }
            else
            {
                contentIcon.enabled = true;
                contentIcon.vectorImageData = contentData.GetIcon(panelType);
            }

            CurrentPanelType = panelType;

            // Scales the icon container from 0 to 1 over 0.3 s with an OutExpo ease.
            contentIconContainer.DOScale(1, 0.3f)
                .SetEase(Ease.OutExpo);
        }

        public void AddChild(FormatPanelController panelController)
        {
            // Content is hidden and the branch event raised only on the first child. List.Add
            // accepts the same controller twice.
            if (Children.Count == 0)
            {
                ownContentContainer.gameObject.SetActive(false);
                contentController.gameObject.SetActive(false);

                NotifyPointerOutIfNeeded();
                events.TriggerEvent(new FormatPanelControllerBecomeBranchEvent(this));
            }
            Children.Add(panelController);
        }

        public bool RemoveChild(FormatPanelController panelController)
        {
            bool success = Children.Remove(panelController);

            // The content is shown and the leaf event raised whenever the list ends up empty. This
            // also happens when the controller was not in the list, for example when RemoveChild
            // is called on a panel that is already a leaf.
            if (Children.Count == 0)
            {
                ownContentContainer.gameObject.SetActive(true);
                contentController.gameObject.SetActive(true);
                events.TriggerEvent(new FormatPanelControllerBecomeLeafEvent(this));
            }

            return success;
        }

        public void ShowOutline(bool value, Color outlineColor)
        {
            outlineContainer.gameObject.SetActive(value);
            // The colour is applied only when the outline is shown; hiding it keeps the last
            // colour.
            if (value)
            {
                solidOutline.color = outlineColor;
            }
        }

        public void ShowContentTypeIcon(bool value)
        {
            contentIconContainer.gameObject.SetActive(value);
        }

        public void HighlightNone()
        {
            backgroundImage.enabled = false;
        }

        public void HighlightCenter()
        {
            backgroundImage.enabled = true;
            backgroundImage.sprite = highlightCenterSprite;
        }

        public void HighlightEdge()
        {
            backgroundImage.enabled = true;
            backgroundImage.sprite = highlightEdgeSprite;
        }

        /// <summary>
        /// Split this FormatPanelController into two FormatPanelController. The controller of presentPanel is kept,
        /// a new one is created for newPanel. Both are returned in the form of an array, the present one being the first element.
        /// </summary>
        /// <returns></returns>
        public FormatPanelController[] Split(FormatPanel presentPanel, FormatPanel newPanel, FormatPanelController panelControllerPrefab)
        {
            // Only this controller and its direct children are searched. If presentPanel is not
            // among them, panel is null and the next line throws.
            FormatPanelController panel = FindPanelInChildren(presentPanel);
            // The new controller becomes a sibling of the kept one, under the same parent, and
            // takes its name. It is not added to Children here.
            FormatPanelController newPanelController = Instantiate(panelControllerPrefab, panel.transform.parent);
            newPanelController.name = panel.name;
            newPanelController.Initialize(newPanel);

            SetupPanelRectTransform(panel);
            SetupPanelRectTransform(newPanelController);

            return new FormatPanelController[] { panel, newPanelController };
        }

        public void RefreshContent()
        {
            contentController.Refresh(this, panel.PanelContentFormat);
        }

        public override void Initialize(FormatPanel panel)
        {
            base.Initialize(panel);

            SetContentTypeIcon(panel.PanelContentFormat.PanelType);

            // The content container is emptied before the type-specific content controller is
            // created, so repeated Initialize calls do not stack content.
            contentContainer.ClearChildren();

            FormatPanelContentController contentControllerPrefab = panelCatalog.GetContentControllerPrefab(panel.PanelContentFormat.PanelType);
            contentController = Instantiate(contentControllerPrefab, contentContainer);
            RectTransform contentControllerRectTransform = contentController.transform as RectTransform;
            // The new content controller is reset to unit scale, zero position and zero size delta
            // inside the container.
            contentControllerRectTransform.localScale = Vector3.one;
            contentControllerRectTransform.anchoredPosition = Vector3.zero;
            contentControllerRectTransform.sizeDelta = Vector3.zero;

            contentController.Initialize(this, panel, panel.PanelContentFormat);

            RefreshContent();
            RefreshPanelMaterial(panel.PanelMaterial);
        }

        public void Refresh(FormatPanel panel)
        {
            base.Refresh(panel);

            // Refreshing the padding overlay does nothing while the panel is not selected.
            RefreshPaddingController(paddingController);
        }

        protected override void SetPanel(FormatPanel panel) { /*Do nothing*/}

        #region Event Handling
        protected override void ProcessOnPointerEnterEvent(PointerEventData eventData)
        {
            Vector2 mousePosition;
            // The point comes from Input.mousePosition rather than eventData. It is converted into
            // this panel's local space and then snapped to the nearest edge.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, Input.mousePosition, enterEventCamera, out mousePosition);
            Vector2 mouseCollideRect = FindNearestPointOnRectLine(rectTransform.rect, mousePosition);
            events.TriggerEvent(new PointerEnterFormatPanelEvent(this, eventData, mouseCollideRect));
            
        }

        protected override void ProcessOnPointerExitEvent(PointerEventData eventData)
        {
            events.TriggerEvent(new PointerOutOfFormatPanelEvent(this));
        }

        protected override void ProcessOnPointerClickEvent(PointerEventData eventData)
        {
            Vector2 mousePosition;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, Input.mousePosition, enterEventCamera, out mousePosition);
            Vector2 mouseCollideRect = FindNearestPointOnRectLine(rectTransform.rect, mousePosition);
            // The snapped point is sent as a 0..1 fraction of the rect. For example, in a rect
            // spanning -50..50 on both axes, the point (50, 10) becomes (1, 0.6).
            events.TriggerEvent(new ClickOnFormatPanelEvent(this, Rect.PointToNormalized(rectTransform.rect, mouseCollideRect), eventData));
        }

        protected override void ProcessMouseOverEvent(Vector3 mousePosition, Vector2 localPoint)
        {
            // localPoint is already in local space, so it is snapped directly.
            Vector2 mouseCollideRect = FindNearestPointOnRectLine(rectTransform.rect, localPoint);
            events.TriggerEvent(new PointerOverFormatPanelEvent(this, mousePosition, mouseCollideRect));
        }
#endregion

        public void SetPadding(Padding padding)
        {
            base.SetPadding(padding);
            // Like Refresh, the overlay is updated only while the panel is selected.
            RefreshPaddingController(paddingController);
        }

        public override Vector2 GetAnchorMin()
        {
            // Returns the model's anchors without spacing. FormatLayerController adds the spacing
            // offsets on top of these.
            return panel.AnchorMin;
        }

        public override Vector2 GetAnchorMax()
        {
            return panel.AnchorMax;
        }

        protected override bool IsPanelVisible()
        {
            // Only an enabled leaf panel counts as visible; any model child hides it.
            return panel.Children.Count <= 0 && panel.IsEnabled;
        }

        protected override void SelectPanelInternal(bool value)
        {
            if (value)
            {
                // The pooled overlay is spawned under the overlay visuals container.
                paddingController = paddingControllerPrefab.Spawn(overlayVisualsContainer);
                RectTransform paddingRt = paddingController.GetComponent<RectTransform>();

                paddingRt.localScale = Vector3.one;
                // Zero offsets pin the overlay's edges to its anchors.
                paddingRt.offsetMin = Vector2.zero;
                paddingRt.offsetMax = Vector2.zero;
                // As the first sibling, the overlay is drawn behind the other overlay visuals.
                paddingRt.SetAsFirstSibling();

                RefreshPaddingController(paddingController);
                //Each type of panel can outline differently. Call that panel's class implementation
                contentController.SetOutlineColor(ContentOutlineSelectionColor);
            }
            else
            {
                // Deselecting without a prior select would dereference a null paddingController.
                paddingController.Recycle();
                paddingController = null;
                //Each type of panel can outline differently. Call that panel's class implementation
                contentController.SetOutlineColor(Color.clear);
            }

            // The selection state is raised together with the current card format from
            // FormatManager.
            events.TriggerEvent(new FormatPanelChangeSelectionStateEvent(Atto.Core.Get<FormatManager>().CardFormat, this, value));
        }

        /// <summary>
        /// Calculate the real local point of where the mouse is colliding with the panel.
        /// </summary>
        /// <param name="rect"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        private Vector2 FindNearestPointOnRectLine(Rect rect, Vector2 point)
        {
            Vector2 nearestPoint;
            // These are the signed distances from the point to each edge. A point outside the rect
            // gets a negative distance on that side, so it is projected onto that edge.
            float dUp = rect.yMax - point.y;
            float dDown = point.y - rect.y;
            float dRight = rect.xMax - point.x;
            float dLeft = point.x - rect.x;

            float smallestDistance = Mathf.Min(dUp, dDown, dRight, dLeft);

            // Ties are resolved in the order top, right, bottom, left. For example, in a rect
            // spanning -50..50, the point (40, 10) has distances 40/60/10/90, so the right edge
            // wins and the result is (50, 10).
            if (smallestDistance == dUp)
            {
                nearestPoint = new Vector2(point.x, rect.yMax);
            }
            else if (smallestDistance == dRight)
            {
                nearestPoint = new Vector2(rect.xMax, point.y);
            }
            else if (smallestDistance == dDown)
            {
                nearestPoint = new Vector2(point.x, rect.yMin);
            }
            else
            {
                nearestPoint = new Vector2(rect.xMin, point.y);
            }


            return nearestPoint;
        }

        private FormatPanelController FindPanelInChildren(FormatPanel panel)
        {
            // This controller itself is checked first. Deeper descendants are never searched, and
            // the result is null when nothing matches.
            FormatPanelController finalPanelController = this.Panel == panel ? this : null;
            for (int i = 0; finalPanelController == null && i < Children.Count; i++)
            {
                if (Children[i].Panel == panel)
                {
                    finalPanelController = Children[i];
                }
            }

            return finalPanelController;
        }

        private void RefreshPaddingController(FormatPanelPaddingController paddingController)
        {
            if (paddingController != null)
            {
                paddingController.SetColor(PaddingSelectionColor);

                Rect rect = GetComponent<RectTransform>().rect;
                Padding padding = panel.Padding;
                // The Padding constructor takes its sides in the order top, right, bottom, left.
                // Vertical sides are scaled with heights and horizontal sides with widths.
                Padding anchorPadding = new Padding(
                    GetAnchorPaddingV(padding.Top, rect.height),
                    GetAnchorPaddingH(padding.Right, rect.width),
                    GetAnchorPaddingV(padding.Bottom, rect.height),
                    GetAnchorPaddingH(padding.Left, rect.width));

                paddingController.SetPadding(anchorPadding);
            }
        }

        private float GetAnchorPaddingH(float relativeValue, float sideSize)
        {
            // The relative value is multiplied by rectTransform's width over sideSize. When both
            // sizes are equal, for example 200 and 200, a value of 0.1 stays 0.1. A sideSize of
            // zero yields Infinity or NaN rather than an exception.
            return rectTransform.rect.width * relativeValue / sideSize;
        }

        private float GetAnchorPaddingV(float relativeValue, float sideSize)
        {
            return rectTransform.rect.height * relativeValue / sideSize;
        }
    }
}
