using System.Collections.Generic;
using System.Linq;
using Atto;
using CardCreator.Events;
using CardCreator.Logic;
using CardCreator.Models;
using CardCreator.Utils;
using DG.Tweening;
using UnityEngine;

namespace CardCreator.UI
{
    public class CardGridController : MonoBehaviour
    {
        [Header("Prefabs")]
        [SerializeField] private RectTransform gridLinePrefab;
        
        private FormatManager formatManager;

        public List<RectTransform> horizontalLines;
        public List<RectTransform> verticalLines;

        private RectTransform rectTransform;
        private RectTransform container;
        private CanvasGroup canvasGroup;

        private bool isInitialized = false;
        public float lastRelativeGridSizeH;
        public float lastRelativeGridSizeV;
        
        public bool centerIntersection;
        public List<RectTransform> linesToRecycle;
        
        private void Awake()
        {
            formatManager = Core.Get<FormatManager>();
            horizontalLines = new List<RectTransform>();
            verticalLines = new List<RectTransform>();

            rectTransform = GetComponent<RectTransform>();
            container = rectTransform.CreateContainer("Grid Container");
            canvasGroup = container.GetOrAddComponent<CanvasGroup>();
            linesToRecycle = new List<RectTransform>();
            isInitialized = true;
        }

        private void Start()
        {
            gridLinePrefab.CreatePool(8);
            SubscribeEvents();
        }

        private void OnRectTransformDimensionsChange()
        {
            if (isInitialized)
            {
                LayoutSettings layout = formatManager.CardFormat.LayoutSettings;
                RefreshGrid(new Vector2(layout.GridSizeH, layout.GridSizeV), layout.Offset, layout.SquareGrid, layout.CenterIntersection);
            }
        }

        private void LateUpdate()
        {
            if (linesToRecycle.Count > 0)
            {
                for (int i = 0; i < linesToRecycle.Count; i++)
                {
                    linesToRecycle[i].Recycle();
                }
                linesToRecycle.Clear();
            }
        }

        public void RefreshGrid(Vector2 relativeGridSize, Vector2 relativeOffset, bool squareGrid, bool centerIntersection)
        {
            Rect bounds = rectTransform.rect;
            if (squareGrid)
            {
                relativeGridSize.y = relativeGridSize.x;
            }
            float totalSizeH = bounds.height;
            float lineSpacingH = GetAbsoluteValue(relativeGridSize.x);
            float offsetH = GetAbsoluteValue(relativeOffset.x);
            
            float[] horizontalPositions = CalculateLinesPosition(
                totalSizeH, 
                lineSpacingH,
                offsetH,
                centerIntersection);
            
            RefreshLineCount(horizontalLines, horizontalPositions.Length);
            RefreshLinesPosition(horizontalLines, horizontalPositions, true);

            float totalSizeV = bounds.width;
            float lineSpacingV = GetAbsoluteValue(relativeGridSize.y);
            float offsetV = GetAbsoluteValue(relativeOffset.y);
            
            float[] verticalPositions = CalculateLinesPosition(
                totalSizeV, 
                lineSpacingV,
                offsetV,
                centerIntersection);
            
            RefreshLineCount(verticalLines, verticalPositions.Length);
            RefreshLinesPosition(verticalLines, verticalPositions, false);
            
            lastRelativeGridSizeH = relativeGridSize.x;
            lastRelativeGridSizeV = relativeGridSize.y;
        }
        
        private float[] CalculateLinesPosition(float totalSize, float lineSpacing, float offset, bool centerIntersection)
        {
            List<float> result = new List<float>();
            if (!centerIntersection)
            {
                offset += lineSpacing / 2;
            }

            int maxLines = Mathf.FloorToInt(totalSize / lineSpacing) + 1;
            if (maxLines % 2 == 0)
            {
                maxLines -= 1;
            }

            float initialLine = (totalSize - (lineSpacing * (maxLines - 1))) / 2 + offset;
            if (initialLine >= 0)
            {
                initialLine -= Mathf.FloorToInt(initialLine / lineSpacing) * lineSpacing;
            }
            else
            {
                initialLine += (Mathf.CeilToInt(initialLine / lineSpacing) + 1) * lineSpacing;
            }

            for (float x = initialLine; x < totalSize && lineSpacing < totalSize; x += lineSpacing)
            {
                result.Add(x);
            }
            return result.ToArray();
        }

        private void RefreshLinesPosition(List<RectTransform> lines, float[] positions, bool isHorizontal)
        {
            Vector2 worldDirection = isHorizontal ? Vector2.up : Vector2.right;
            Vector2 anchorMin = Vector2.zero;
            Vector2 anchorMax = isHorizontal ? Vector2.right : Vector2.up;
            var sizeDelta = worldDirection;
            for (int i = 0; i < positions.Length; i++)
            {
                var line = lines[i];
                var position = worldDirection * positions[i];
                line.anchorMin = anchorMin;
                line.anchorMax = anchorMax;
                line.sizeDelta = sizeDelta;
                line.anchoredPosition = position;
            }
        }

        public void ShowGrid(bool animate = true)
        {
            canvasGroup.DOKill();
            container.gameObject.SetActive(true);
            if (animate)
            {
                canvasGroup.DOFade(1f, 0.3f);
            }
            else
            {
                canvasGroup.alpha = 1f;
            }
        }
        public void HideGrid(bool animate = true)
        {
            canvasGroup.DOKill();
            if (animate)
            {
                canvasGroup.DOFade(0f, 0.3f).OnComplete(() =>
                {
                    container.gameObject.SetActive(false);
                });
            }
            else
            {
                canvasGroup.alpha = 0f;
                container.gameObject.SetActive(false);
            }
        }

        public float GetFitToGridValue(RectTransform panelTransform, float value, bool isHorizontal)
        {
            float result;
            if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
            {
                result = value;
            }
            else
            {
                result = FitToGridValue(panelTransform, value, isHorizontal);
            }
            return result;
        }
        
        private float FitToGridValue(RectTransform panelTransform, float value, bool isHorizontal)
        {
            // Calculate offsets and adjust lines positions
            float offsetX = panelTransform.position.x - panelTransform.rect.width / 2 - (rectTransform.position.x - rectTransform.rect.width / 2);
            float offsetY = panelTransform.position.y - panelTransform.rect.height / 2 - (rectTransform.position.y - rectTransform.rect.height / 2);

            float size;
            float[] adjustedLines;
            if (isHorizontal)
            {
                size = panelTransform.rect.height;
                adjustedLines = horizontalLines.Select(r => r.anchoredPosition.y - offsetY).Where(x => InsideBounds(0, size, x)).ToArray();;
            }
            else
            {
                size = panelTransform.rect.width;
                adjustedLines = verticalLines.Select(r => r.anchoredPosition.x - offsetX).Where(x => InsideBounds(0, size, x)).ToArray();;
            }
            
            float position = value * size;
            
            float bestValue = 0;
            float bestDistance = float.MaxValue;
            for (int i = 0; i < adjustedLines.Length; i++)
            {
                var x = adjustedLines[i];
                float distance = Mathf.Abs(x - position);
                if (distance < bestDistance)
                {
                    bestValue = x;
                    bestDistance = distance;
                }
            }
            return Mathf.InverseLerp(0, size, bestValue);
        }

        private bool InsideBounds(float min, float max, float value)
        {
            return min <= value && value <= max;
        }

        private void OnChangeGridSize(IEventData eventData)
        {
            FormatChangeGridEvent formatChangeGridEvent = eventData as FormatChangeGridEvent;
            RefreshGrid(formatChangeGridEvent.GridSize, formatChangeGridEvent.Offset, formatChangeGridEvent.SquareGrid, formatChangeGridEvent.CenterIntersection);
        }
        
        private void OnChangeShowGrid(IEventData eventData)
        {
            FormatChangeShowGridEvent formatChangeShowGridEvent = eventData as FormatChangeShowGridEvent;
            if (formatChangeShowGridEvent.ShowGrid)
            {
                ShowGrid();
            }
            else
            {
                HideGrid();
            }
        }
        
        private void SubscribeEvents()
        {
            formatManager.Events.AddListener(OnChangeShowGrid, FormatChangeShowGridEvent.EVENT_TYPE);
            formatManager.Events.AddListener(OnChangeGridSize, FormatChangeGridEvent.EVENT_TYPE);
        }
        
        private void RefreshLineCount(List<RectTransform> lineList, int targetLines)
        {
            while (lineList.Count != targetLines && targetLines >= 0)
            {
                if (lineList.Count > targetLines)
                {
                    var lastElement = lineList[lineList.Count - 1];
                    lineList.RemoveAt(lineList.Count - 1);
                    linesToRecycle.Add(lastElement);
                }
                else if (lineList.Count < targetLines)
                {
                    var line = gridLinePrefab.Spawn(container);
                    line.localScale = Vector3.one;
                    lineList.Add(line);
                }
            }
        }
        
        private void RefreshLinesPosition(List<RectTransform> lines, float totalSize, float lineSpacing, bool isHorizontal)
        {
            float offset = (totalSize - (lineSpacing * (lines.Count - 1))) / 2;
            Vector2 worldDirection = isHorizontal ? Vector2.up : Vector2.right;
            Vector2 position = worldDirection * offset;
            Vector2 positionDelta = worldDirection * lineSpacing;
            Vector2 anchorMin = Vector2.zero;
            Vector2 anchorMax = isHorizontal ? Vector2.right : Vector2.up;
            var sizeDelta = worldDirection;
            for (int i = 0; i < lines.Count; i++)
            {
                lines[i].anchorMin = anchorMin;
                lines[i].anchorMax = anchorMax;
                lines[i].sizeDelta = sizeDelta;
                lines[i].anchoredPosition = position;
                position += positionDelta;
            }
        }

        private float GetAbsoluteValue(float relativeValue)
        {
            Rect bounds = rectTransform.rect;
            return Mathf.Min(bounds.width, bounds.height) * relativeValue;
        }
    }
}
