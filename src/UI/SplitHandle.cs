/*
 * Draggable divider between two sibling format panels that share a parent rect. It places and
 * sizes itself on their boundary and reports every pointer interaction (enter, exit, click,
 * potential drag, drag start, drag, drag end) as an event on its own EventSystem rather than
 * changing the panels itself. Drag events carry a split point: the pointer's position normalized
 * to 0–1 across the parent along the split axis. SetPanels must run before Refresh or any drag,
 * because those read the parent rect, panel anchors and split mode it caches. Highlights are
 * pooled images spawned under the handle and recycled when switched off.
 */
using CardCreator.Events;
using CardCreator.Models;
using CardCreator.Utils;
using DG.Tweening;
using MaterialUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using EventSystem = CardCreator.Events.EventSystem;

namespace CardCreator.UI
{
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(Image))]
    public class SplitHandle : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        /// <summary>
        /// Lower bound on the handle's thickness in local units, so a small or zero spacing still
        /// leaves a strip that can be grabbed.
        /// </summary>
        private static readonly float MinThickness = 6f;

        [Header("Prefabs")]
        [SerializeField] private Image highlightImagePrefab = null;

        [Header("References")]
        [SerializeField] private VectorImage hintIcon = null;

        [Header("Settings")]
        [SerializeField] private VectorImageData horizontalIconData = null;
        [SerializeField] private VectorImageData verticalIconData = null;

        private EventSystem events;
        private FormatPanelController firstPanel;
        private FormatPanelController secondPanel;
        private RectTransform rectTransform;
        private RectTransform panelsParent;
        private RectTransform firstPanelRectTransform;
        private RectTransform secondPanelRectTransform;
        private SplitMode splitMode;

        private bool isPointerOverHandle;
        private Image backgroundImage;
        private Image highlightImage;

        public EventSystem Events => events;
        public SplitMode SplitMode => splitMode;
        public FormatPanelController FirstPanel => firstPanel;
        public FormatPanelController SecondPanel => secondPanel;
        public RectTransform PanelsParent => panelsParent;

#region Methods

        private void Awake()
        {
            // Each handle owns a separate event system, so listeners subscribe per handle through
            // the Events property.
            events = new EventSystem(false);

            rectTransform = GetComponent<RectTransform>();
            isPointerOverHandle = false;

            DOTween.Init();
            backgroundImage = GetComponent<Image>();

            // Prepares the pool, with a count of 3, that HighLight spawns highlight images from
            // and recycles them into.
            highlightImagePrefab.CreatePool(3);
        }

        public void Initialize(FormatPanelController firstPanel, FormatPanelController secondPanel, float spacing)
        {
            SetPanels(firstPanel, secondPanel);
            // Copies the first panel's offsetMax onto the second so both share the same top/right
            // inset before the handle is placed.
            secondPanelRectTransform.offsetMax = firstPanelRectTransform.offsetMax;
            Refresh(spacing);
        }

        public void SetPanels(FormatPanelController firstPanel, FormatPanelController secondPanel)
        {
            this.firstPanel = firstPanel;
            this.secondPanel = secondPanel;
            firstPanelRectTransform = firstPanel.GetComponent<RectTransform>();
            secondPanelRectTransform = secondPanel.GetComponent<RectTransform>();
            panelsParent = firstPanel.transform.parent.GetComponent<RectTransform>();
            // The split orientation comes from the first panel's model only; the second panel's
            // value is not read.
            splitMode = firstPanel.Panel.SplitMode;
        }

        public void Refresh(float spacing)
        {
            RefreshHandle(spacing);
        }

        public void HighLight(bool state, Color color)
        {
            if (state)
            {
                // A highlight that is already shown is reused and restyled instead of being
                // spawned again.
                if (highlightImage == null)
                {
                    highlightImage = highlightImagePrefab.Spawn(transform);
                }
                RectTransform rt = highlightImage.GetComponent<RectTransform>();
                rt.localScale = Vector3.one;
                // Stretches the highlight 27 units beyond the handle on every side.
                rt.offsetMin = Vector2.one * -27f;
                rt.offsetMax = Vector2.one * 27f;
                // Any running fade is killed first, so the new fade starts from zero alpha rather
                // than overlapping an old tween. It then fades up to the requested color's alpha
                // over 0.4 s.
                highlightImage.DOKill();
                highlightImage.color = new Color(color.r, color.g, color.b, 0);
                highlightImage.DOFade(color.a, 0.4f);
            }
            else
            {
                if (highlightImage != null)
                {
                    highlightImage.Recycle();
                    highlightImage = null;
                }
            }
        }

        public void HighLight(bool state)
        {
            HighLight(state, Color.white);
        }

        public void Colorize(Color color)
        {
            backgroundImage.DOKill();
            backgroundImage.DOColor(color, 0.3f);
        }

        public void Dispose()
        {
            // If the handle is destroyed while hovered, a synthetic exit event is sent at the
            // current mouse position, so listeners that handled the enter event also receive a
            // matching exit.
            if (isPointerOverHandle)
            {
                isPointerOverHandle = false;
                events.TriggerEvent(new PointerExitSplitHandleEvent(this, Input.mousePosition));
            }
            Destroy(gameObject);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            isPointerOverHandle = true;
            events.TriggerEvent(new PointerEnterSplitHandleEvent(this, eventData.position));
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            isPointerOverHandle = false;
            events.TriggerEvent(new PointerExitSplitHandleEvent(this, eventData.position));
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            events.TriggerEvent(new PointerClickOnSplitHandleEvent(this, eventData.position, eventData.button));
        }

        public void OnInitializePotentialDrag(PointerEventData eventData)
        {
            events.TriggerEvent(new SplitHandleInitializePotentialDragEvent(this, eventData));
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // Starting a drag cancels the click that release would otherwise produce, so a drag
            // does not also raise a click event.
            eventData.eligibleForClick = false;
            events.TriggerEvent(new SplitHandleBeginDragEvent(this, eventData));
        }

        public void OnDrag(PointerEventData eventData)
        {
            events.TriggerEvent(new SplitHandleDragEvent(this, eventData, GetSplitPoint(eventData)));
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            events.TriggerEvent(new SplitHandleEndDragEvent(this, eventData, GetSplitPoint(eventData)));
        }

        private float GetSplitPoint(PointerEventData eventData)
        {
            // Converts the screen point into the parent's local space. Each axis is then
            // normalized with InverseLerp, which clamps to 0–1. Example: a parent spanning x from
            // -200 to 200 with the pointer at local x 100 gives 0.75.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(panelsParent, eventData.position, eventData.pressEventCamera, out Vector2 localEventPoint);
            Rect panelsRect = panelsParent.rect;
            Vector2 normalizedEventPoint = new Vector2(Mathf.InverseLerp(panelsRect.xMin, panelsRect.xMax, localEventPoint.x), Mathf.InverseLerp(panelsRect.yMin, panelsRect.yMax, localEventPoint.y));
            // A horizontal split uses the y fraction and a vertical split the x fraction, matching
            // the axis RefreshHandle uses to place the handle.
            return splitMode == SplitMode.Horizontal ? normalizedEventPoint.y : normalizedEventPoint.x;
        }

        private void RefreshHandle(float spacing)
        {
            Rect panelsRect = panelsParent.rect;
            // The handle sits at the first panel's AnchorMax along the split axis and at the
            // parent's center on the other axis. Example: a vertical split with AnchorMax.x 0.3
            // over a parent spanning x -500 to 500 places the pivot at x -200.
            float x = (splitMode == SplitMode.Vertical) ? firstPanel.Panel.AnchorMax.x : 0.5f;
            float y = (splitMode == SplitMode.Horizontal) ? firstPanel.Panel.AnchorMax.y : 0.5f;
            Vector2 pivot = new Vector2(Mathf.Lerp(panelsRect.xMin, panelsRect.xMax, x), Mathf.Lerp(panelsRect.yMin, panelsRect.yMax, y));
            // The pivot is in the parent's local space, but position is a world-space value, hence
            // TransformPoint.
            Vector3 position = panelsParent.TransformPoint(pivot);
            rectTransform.position = position;

            // The handle is thin across the split and spans the full parent length along it.
            // Spacing 4 gives thickness 6; spacing 10 gives thickness 10.
            float thickness = Mathf.Max(MinThickness, spacing);
            float width =  (splitMode == SplitMode.Vertical) ? thickness : panelsRect.width;
            float height = (splitMode == SplitMode.Horizontal) ? thickness : panelsRect.height;
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);

            hintIcon.vectorImageData = (splitMode == SplitMode.Horizontal) ? horizontalIconData : verticalIconData;
        }

#endregion
    }
}
