/*
 * Shows a circular menu of content types around a screen position and reports the chosen PanelType
 * through a promise. Show resets the background and base circle, recycles any earlier buttons,
 * spawns one pooled button per catalog entry and tweens them from the centre onto a ring,
 * highlighting the button for the panel's current type. Picking a button hides the menu and
 * resolves the promise, while a click on the background or base only hides it and leaves the
 * promise pending. Hide removes click listeners at once and, when the outgoing tween completes,
 * returns the buttons and the picker itself to their pools.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using MaterialUI;
using DG.Tweening;
using RSG;

using CardCreator.Definitions;
using CardCreator.Models;
using CardCreator.Utils;

namespace CardCreator.UI
{
    public class RadialContentPicker : MonoBehaviour
    {
        #region Constants

        /// <summary>
        /// Fixed ids let each new tween kill any running in or out sequence by id.
        /// </summary>
        private static readonly string InSequenceId = "radialSequence.in";
        private static readonly string OutSequenceId = "radialSequence.out";

        #endregion

        #region Members

        [Header("Prefabs")]
        [SerializeField]
        private MaterialButton pickerButtonPrefab;
        [SerializeField]
        private ContentFormatTypeCollectionData contentCatalog;

        [Header("References")]
        [SerializeField]
        private RectTransform container;
        [SerializeField]
        private RectTransform backgroundRect;
        [SerializeField]
        private Button backgroundButton;
        [SerializeField]
        private Button baseButton;
        [SerializeField]
        private RectTransform baseCircle;
        [SerializeField]
        private RectTransform buttonsContainer;

        [Header("Settings")]
        [SerializeField]
        private string canvasToAttachTo;
        [SerializeField]
        private float buttonDiameter;
        [SerializeField]
        private float buttonSpacing;
        [Space]
        [SerializeField]
        private float tweenDelay;
        [SerializeField]
        private float tweenTime;
        [SerializeField]
        private Ease tweenEaseIn;
        [SerializeField]
        private Ease tweenEaseOut;

        [Header("Colors")]
        [SerializeField]
        private Color highlightColor;

        private List<MaterialButton> buttons;
        /// <summary>
        /// A new promise is made per Show call, so each caller gets only its own result.
        /// </summary>
        private Promise<PanelType> resultPromise;
        private Canvas canvas;

        #endregion

        #region Unity methods

        private void Reset()
        {
            this.canvasToAttachTo = "Main Canvas";
        }

        private void Awake()
        {
            this.pickerButtonPrefab.CreatePool(3);

            this.backgroundButton.onClick.AddListener(this.OnBackgroundClicked);
            this.baseButton.onClick.AddListener(this.OnBaseClicked);
        }

        /// <summary>
        /// Runs each time a pooled instance is activated. It reparents to the named canvas, found
        /// once and cached, and zeroes the offsets so the picker fills the canvas area given by its
        /// anchors.
        /// </summary>
        private void OnEnable()
        {
            if (this.canvas == null)
            {
                this.FindCanvas();
            }

            RectTransform rt = this.GetComponent<RectTransform>();
            rt.SetParent(this.canvas.transform);
            rt.localScale = Vector2.one;
            rt.offsetMax = Vector2.zero;
            rt.offsetMin = Vector2.zero;
        }

        #endregion

        #region Public methods

        public IPromise<PanelType> Show(Vector2 position, PanelType highlightType)
        {
            this.resultPromise = new Promise<PanelType>();

            // So we can center the elements properly even with a shifter canvas
            this.container.position = position;

            // The background covers the whole screen, centred, so a click anywhere outside the
            // buttons reaches OnBackgroundClicked.
            this.backgroundRect.position = new Vector2(Screen.width / 2.0f, Screen.height / 2.0f);
            this.backgroundRect.sizeDelta = new Vector2(Screen.width, Screen.height);

            this.container.gameObject.SetActive(true);

            this.baseCircle.sizeDelta = Vector2.zero;

            // Buttons left from an earlier Show are unregistered and recycled before new ones are
            // spawned, so the pool doesn't grow with each showing.
            if (this.buttons != null)
            {
                this.UnregisterButtons(this.buttons);
                for (int i = 0; i < this.buttons.Count; i++)
                {
                    this.buttons[i].Recycle();
                }
            }

            this.buttons = this.SpawnButtons();
            this.RegisterButtons(this.buttons);

            for (int i = 0; i < this.buttons.Count; i++)
            {
                // Buttons start at the centre, at zero scale from SpawnButtons, and the in tween
                // moves and scales them out.
                this.buttons[i].rectTransform.localPosition = Vector2.zero;
            }

            this.TweenInButtons(this.buttons);

            this.ShowHighLight(highlightType);

            return this.resultPromise;
        }

        public void Hide()
        {
            // Listeners are removed before the out tween so no button can be clicked again while
            // the menu closes.
            this.UnregisterButtons(this.buttons);
            var tween = this.TweenOutButtons(this.buttons);

            // Dispose runs only if this sequence completes. A Show during the tween kills it by
            // id, and a DOTween kill without completing skips OnComplete.
            tween.OnComplete(() =>
            {
                this.Dispose();
            });

        }

        private void Dispose()
        {
            for (int i = 0; i < this.buttons.Count; i++)
            {
                this.buttons[i].buttonObject.onClick.RemoveAllListeners();

                this.buttons[i].Recycle();
            }

            this.buttons = null;
            this.gameObject.Recycle();
        }

        #endregion

        #region Callbacks

        /// <summary>
        /// Hide runs first, then the promise resolves with the entry at the button's index, so
        /// button order equals catalog entry order.
        /// </summary>
        private void OnButtonClick(int index)
        {
            this.Hide();

            this.resultPromise.Resolve(this.contentCatalog.Entries[index].PanelType);
        }

        private void OnBackgroundClicked()
        {
            this.Hide();
        }

        private void OnBaseClicked()
        {
            this.Hide();
        }

        #endregion

        #region Animation methods

        private List<MaterialButton> SpawnButtons()
        {
            List<MaterialButton> buttonsToReturn = new List<MaterialButton>();

            for (int i = 0; i < this.contentCatalog.Entries.Count; i++)
            {
                var button = this.pickerButtonPrefab.Spawn(this.buttonsContainer);
                button.GetComponent<RectTransform>().localScale = Vector2.zero;

                button.iconVectorImageData = this.contentCatalog.Entries[i].Icon;

                buttonsToReturn.Add(button);
            }

            return buttonsToReturn;
        }

        private void RegisterButtons(List<MaterialButton> buttons)
        {
            for (int i = 0; i < buttons.Count; i++)
            {
                var index = i;
                // Copying i into a local gives each lambda its own index rather than the loop
                // variable's final value.
                buttons[i].buttonObject.onClick.AddListener(() => { this.OnButtonClick(index); });
            }
        }

        private void UnregisterButtons(List<MaterialButton> buttons)
        {
            for (int i = 0; i < buttons.Count; i++)
            {
                buttons[i].buttonObject.onClick.RemoveAllListeners();
            }
        }

        private Sequence TweenInButtons(List<MaterialButton> buttons)
        {
            // Example: diameter 40, spacing 10 and 5 buttons give (50 × 5 − 1) / 2π ≈ 39.6. The
            // base circle grows to twice this as its diameter.
            float circleRadius = ((this.buttonDiameter + this.buttonSpacing) * buttons.Count - 1.0f) / (2 * Mathf.PI);

            List<Vector2> locaPositions = this.GetFinalButtonsLocalPosition(buttons, circleRadius);
            
            DOTween.Kill(InSequenceId);
            DOTween.Kill(OutSequenceId);

            Sequence tween =
                DOTween.Sequence()
                .SetId(InSequenceId)
                .Insert(
                    0.0f,
                    this.baseCircle.DOSizeDelta(Vector2.one * circleRadius * 2.0f, this.tweenTime));

            for (int i = 0; i < buttons.Count; i++)
            {
                // Each button starts tweenDelay × i later, so they fan out one after another. The
                // 1.3 is the overshoot passed to the ease.
                tween.Insert(
                    this.tweenDelay * i,
                    buttons[i].rectTransform.DOLocalMove(locaPositions[i], this.tweenTime)
                    .SetEase(this.tweenEaseIn, 1.3f));

                tween.Insert(
                    this.tweenDelay * i,
                    buttons[i].rectTransform.DOScale(Vector2.one, this.tweenTime)
                    .SetEase(this.tweenEaseIn, 1.3f));

                var label = buttons[i].GetComponentInChildren<RadialMenuLabel>();
                // Labels are placed at once, not tweened, at the final position with x scaled by
                // 1.2.
                label.transform.localPosition = new Vector2(locaPositions[i].x * 1.2f, locaPositions[i].y);
                label.SetText(this.contentCatalog.Entries[i].ContentName);
            }

            return tween;
        }

        private Sequence TweenOutButtons(List<MaterialButton> buttons)
        {
            DOTween.Kill(InSequenceId);
            DOTween.Kill(OutSequenceId);
            
            Sequence tween = DOTween.Sequence().SetId(OutSequenceId)
                .Insert(
                0.0f,
                this.baseCircle.DOSizeDelta(Vector2.zero, this.tweenTime));

            for (int i = 0; i < buttons.Count; i++)
            {
                tween.Insert(
                    this.tweenDelay * i,
                    buttons[i].rectTransform.DOLocalMove(Vector2.zero, this.tweenTime)
                    .SetEase(this.tweenEaseOut, 1.3f));

                tween.Insert(
                   this.tweenDelay * i,
                   buttons[i].rectTransform.DOScale(0.0f, this.tweenTime)
                   .SetEase(this.tweenEaseOut, 1.3f));
            }

            return tween;
        }

        /// <summary>
        /// Angles start at π/2 and advance 2π/n. Negating the cosine makes the order clockwise from
        /// the top. For n = 4 and r = 40 the positions are (0, 40), (40, 0), (0, −40) and (−40, 0).
        /// </summary>
        private List<Vector2> GetFinalButtonsLocalPosition(List<MaterialButton> buttons, float circleRadius)
        {
            List<Vector2> localPositions = new List<Vector2>();

            float delta = 2.0f * Mathf.PI / buttons.Count;
            float angleOffset = Mathf.PI / 2.0f;

            for (int i = 0; i < buttons.Count; i++)
            {
                float angle = angleOffset + delta * i;

                Vector2 localPos = new Vector2();

                localPos.x = -Mathf.Cos(angle) * circleRadius;
                localPos.y = Mathf.Sin(angle) * circleRadius;

                localPositions.Add(localPos);
            }

            return localPositions;
        }

        private void FindCanvas()
        {
            Canvas[] allCanvas = FindObjectsOfType<Canvas>();

            // The loop stops at the first canvas whose name matches, so with duplicate names the
            // first one returned wins.
            for (int i = 0; this.canvas == null && i < allCanvas.Length; i++)
            {
                if (allCanvas[i].name == this.canvasToAttachTo)
                {
                    this.canvas = allCanvas[i];
                }
            }
        }

        private void ShowHighLight(PanelType highLightType)
        {
            int index = this.GetIndexForHighlightType(highLightType);
            List<int> indexesNotHighlighted = new List<int>();

            // The loop covers button indices 0 to 4 only, matching the five indices
            // GetIndexForHighlightType can return.
            for (int i = 0; i < 5; i++)
            {
                if (index != i)
                {
                    indexesNotHighlighted.Add(i);
                }
            }

            this.buttons[index].backgroundColor = this.highlightColor;
            this.buttons[index].GetComponent<MaterialRipple>().highlightColor = this.highlightColor;
            this.buttons[index].GetComponent<MaterialRipple>().SetGraphicColor(this.highlightColor, true);

            foreach (var item in indexesNotHighlighted)
            {
                this.buttons[item].backgroundColor = Color.white;
                this.buttons[item].GetComponent<MaterialRipple>().highlightColor = Color.white;
                this.buttons[item].GetComponent<MaterialRipple>().SetGraphicColor(Color.white, true);
            }
        }

        /// <summary>
        /// The indices are fixed positions in the button list, which follows the catalog's entry
        /// order. A type without a case logs a warning and returns −1.
        /// </summary>
        private int GetIndexForHighlightType(PanelType highLightType)
        {
            int index;
            switch (highLightType)
            {
                case  PanelType.None:
                    index = 3;
                    break;
                case PanelType.Text:
                    index = 0;
                    break;
                case PanelType.Image:
                    index = 1;
                    break;
                case PanelType.Icon:
                    index = 2;
                    break;
                case PanelType.ScanCode:
                    index = 4;
                    break;
                default:
                    Debug.LogWarning("Undefinded index for panel type: " + highLightType);
                    index = -1;
                    break;
            }

            return index;
        }

        #endregion
    }
}
