/*
 * Previews where a panel would be cut, using a custom cursor icon and one cut line (horizontal or
 * vertical) across the current panel. ShowPreview hides the system cursor and stores the panel.
 * UpdatePreview moves the cursor and line for each new point. HidePreview fades the cursor out,
 * hides the line and restores the system cursor. ShowPreview must be called first, because the
 * update paths read currentPanel. Points are in the panel's local space, and the edge a point lies
 * on selects both the cursor icon and the line orientation.
 */
using Atto;
using DG.Tweening;
using MaterialUI;
using UnityEngine;
using UnityEngine.UI;

namespace CardCreator.UI
{
    public class SplitPreviewController : MonoBehaviour
    {
        [Header("References")]
        [SerializeField] private VectorImage cursor = null;
        [SerializeField] private RectTransform horizontalCutLine = null;
        [SerializeField] private RectTransform verticalCutLine = null;

        [Header("Settings")]
        [SerializeField] private VectorImageData upCursorIcon = null;
        [SerializeField] private VectorImageData rightCursorIcon = null;
        [SerializeField] private VectorImageData downCursorIcon = null;
        [SerializeField] private VectorImageData leftCursorIcon = null;

        private CanvasGroup cursorGroup;
        private CanvasGroup horizontalLineGroup;
        private CanvasGroup verticalLineGroup;

        private RectTransform currentPanel;
        private RectTransform lastCutLine;

        #region Methods

        private void Awake()
        {
            // Fades are driven through CanvasGroup alpha, so each visual gets a group, which is
            // added if it is missing.
            cursorGroup = cursor.GetOrAddComponent<CanvasGroup>();
            horizontalLineGroup = horizontalCutLine.GetOrAddComponent<CanvasGroup>();
            verticalLineGroup = verticalCutLine.GetOrAddComponent<CanvasGroup>();

            // Every group starts invisible and non-interactive, and raycasts pass through it, so
            // the preview never intercepts pointer events meant for the panels beneath.
            InitializeCanvasGroup(cursorGroup);
            InitializeCanvasGroup(horizontalLineGroup);
            InitializeCanvasGroup(verticalLineGroup);

            cursorGroup.gameObject.SetActive(false);
            horizontalLineGroup.gameObject.SetActive(false);
            verticalLineGroup.gameObject.SetActive(false);

            DOTween.Init();
        }

        private void InitializeCanvasGroup(CanvasGroup group)
        {
            group.interactable = false;
            group.blocksRaycasts = false;
            group.alpha = 0f;
        }

        public void ShowPreview(RectTransform panel, Vector2 cursorPoint)
        {
            Cursor.visible = false;
            currentPanel = panel;

            ShowCursor();
            UpdatePreview(cursorPoint);
        }

        public void UpdatePreview(Vector2 cursorPoint)
        {
            UpdateCursor(cursorPoint);
            UpdateCutLine(cursorPoint);
        }

        public void HidePreview()
        {
            HideCursor();
            if (lastCutLine != null)
            {
                HideCutLine(lastCutLine);
            }
            Cursor.visible = true;
            currentPanel = null;
            lastCutLine = null;
        }

        private void UpdateCursor(Vector2 cursorPoint)
        {
            SetupCursor(cursorPoint);

            Camera canvasCamera = GetCanvasCamera(cursor.canvas);
            // The cursor follows the live mouse position projected onto the panel's plane;
            // cursorPoint only chooses the icon. GetCanvasCamera supplies null for overlay
            // canvases.
            RectTransformUtility.ScreenPointToWorldPointInRectangle(currentPanel, Input.mousePosition, canvasCamera, out Vector3 position);
            cursor.transform.position = position;
        }

        private void UpdateCutLine(Vector2 cursorPoint)
        {
            RectTransform currentCutLine = SetupCutLine(cursorPoint);
            // The line fades in only when its orientation changes. Otherwise the line that is
            // already visible is just moved.
            if (currentCutLine != lastCutLine)
            {
                if (lastCutLine != null)
                {
                    HideCutLine(lastCutLine);
                }
                lastCutLine = ShowCutLine(cursorPoint);
            }
            // cursorPoint is local to currentPanel, so it is converted to world space. The line's
            // pivot was set on the edge the point lies on, so the line extends across the panel
            // from there.
            Vector3 position = currentPanel.TransformPoint(cursorPoint);
            currentCutLine.transform.position = position;
        }

        private void ShowCursor()
        {
            // DOComplete finishes any running fade first, so a pending hide's deactivation runs
            // before the cursor is reactivated instead of after it.
            cursorGroup.DOComplete();
            cursor.gameObject.SetActive(true);
            cursorGroup.alpha = 0;
            cursorGroup.DOFade(1, 0.2f);
        }

        private void HideCursor()
        {
            cursorGroup.DOComplete();
            // The cursor is reactivated and made fully opaque before fading, so every hide plays a
            // full 0.2 s fade-out and deactivates the cursor when it completes.
            cursor.gameObject.SetActive(true);
            cursorGroup.alpha = 1;
            cursorGroup.DOFade(0, 0.2f).OnComplete(() => cursor.gameObject.SetActive(false));
        }

        private RectTransform ShowCutLine(Vector2 cursorPoint)
        {
            RectTransform cutLine = SetupCutLine(cursorPoint);
            CanvasGroup group = GetCanvasGroup(cutLine);
            group.DOComplete();
            cutLine.gameObject.SetActive(true);
            group.alpha = 0;
            group.DOFade(1, 0.2f);
            return cutLine;
        }

        private void HideCutLine(RectTransform cutLine)
        {
            // Cut lines are switched off immediately, with no fade.
            cutLine.gameObject.SetActive(false);
        }

        private CanvasGroup GetCanvasGroup(RectTransform cutLine)
        {
            // Any transform other than horizontalCutLine maps to the vertical line's group.
            return cutLine == horizontalCutLine ? horizontalLineGroup : verticalLineGroup;
        }

        private RectTransform SetupCutLine(Vector2 cursorPoint)
        {
            RectTransform cutLine;
            Rect panelRect = currentPanel.rect;
            // Edges are tested by exact equality in this order: bottom, left, top. Any other
            // point, including the right edge or an interior point, falls into the last case.
            // Bottom and top give a vertical line as tall as the panel, pivoted on that edge. Left
            // and right give a horizontal line as wide as the panel, pivoted at its left or right
            // end.
            if (cursorPoint.y == panelRect.yMin)
            {
                cutLine = verticalCutLine;
                cutLine.pivot = new Vector2(0.5f, 0f);
                cutLine.sizeDelta = new Vector2(cutLine.sizeDelta.x, panelRect.height);
            }
            else if (cursorPoint.x == panelRect.xMin)
            {
                cutLine = horizontalCutLine;
                cutLine.pivot = new Vector2(0f, 0.5f);
                cutLine.sizeDelta = new Vector2(panelRect.width, cutLine.sizeDelta.y);
            }
            else if (cursorPoint.y == panelRect.yMax)
            {
                cutLine = verticalCutLine;
                cutLine.pivot = new Vector2(0.5f, 1f);
                cutLine.sizeDelta = new Vector2(cutLine.sizeDelta.x, panelRect.height);
            }
            else
            {
                cutLine = horizontalCutLine;
                cutLine.pivot = new Vector2(1f, 0.5f);
                cutLine.sizeDelta = new Vector2(panelRect.width, cutLine.sizeDelta.y);
            }
            return cutLine;
        }

        private Camera GetCanvasCamera(Canvas canvas)
        {
            Camera camera = null;
            var mode = canvas.renderMode;
            // Overlay canvases leave the camera null, which is the value RectTransformUtility
            // expects for them.
            if (mode == RenderMode.ScreenSpaceCamera || mode == RenderMode.WorldSpace)
            {
                camera = canvas.worldCamera;
            }
            return camera;
        }

        private void SetupCursor(Vector2 cursorPoint)
        {
            if (currentPanel != null)
            {
                Rect panelRect = currentPanel.rect;
                // Uses the same edge order as SetupCutLine, so the icon always agrees with the
                // line: bottom gives the up icon, left the right icon, top the down icon, and
                // anything else the left icon. Without a current panel the icon stays unchanged.
                if (cursorPoint.y == panelRect.yMin)
                {
                    cursor.vectorImageData = upCursorIcon;
                }
                else if (cursorPoint.x == panelRect.xMin)
                {
                    cursor.vectorImageData = rightCursorIcon;
                }
                else if (cursorPoint.y == panelRect.yMax)
                {
                    cursor.vectorImageData = downCursorIcon;
                }
                else
                {
                    cursor.vectorImageData = leftCursorIcon;
                }
            }
        }

#endregion
   }
}
