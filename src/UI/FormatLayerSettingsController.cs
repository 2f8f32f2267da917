/*
 * Binds two sliders to one format layer's padding and split spacing. Initialize takes the layer,
 * keeps its current values as history baselines and sets the sliders from the card's layout size.
 * Start subscribes to format-manager events and slider callbacks, and Dispose removes them. Each
 * slider move turns layout units into a fraction of the card's shorter side and sends it to the
 * format manager. Matching change events refresh the sliders and record the latest value, which is
 * queued as one undoable history action when a drag ends.
 */
using UnityEngine;
using UnityEngine.UI;
using MaterialUI;
using DG.Tweening;
using Atto;
using CardCreator.Events;
using CardCreator.UnityEvents;
using CardCreator.Models;
using CardCreator.Logic;

namespace CardCreator.UI
{
	public class FormatLayerSettingsController : MonoBehaviour
	{

        #region CONSTANTS     

        /// <summary>
        /// Label shown above the padding slider while the layer's padding is zero or positive;
        /// BleedText replaces it when padding goes negative.
        /// </summary>
        private static readonly string PaddingText = "Margin";
        private static readonly string BleedText = "Bleed";

        #endregion

        #region INSPECTOR

        [Header("References")]

        [SerializeField]
        private Text paddingLabel;

        [SerializeField]
        private MaterialSlider paddingSlider;

        [SerializeField]
        private MaterialSlider spacingSlider;

        #endregion

        #region ATTRIBUTES

        /// <summary>
        /// Both managers come from Core in InitializeAsAwake, so they are null until it has run.
        /// </summary>
        private FormatManager formatManager;
        private HistoryManager historyManager;

        /// <summary>
        /// Layer shown by this controller; change events are matched against it by reference, and
        /// Initialize must set it before the sliders or events fire.
        /// </summary>
        private FormatLayer layer;

        private SliderEventNotifier paddingNotifier;
        private SliderEventNotifier spacingNotifier;

        /// <summary>
        /// Padding of the last saved history step, used as the undo value of the next
        /// SetLayerPadding action; Initialize seeds it from the layer.
        /// </summary>
        private float lastPadding;
        /// <summary>
        /// Padding from the latest matching change event, or NaN when none has arrived since
        /// Initialize, in which case ending a drag saves nothing.
        /// </summary>
        private float currentPadding;

        private float lastSpacing;
        private float currentSpacing;

        /// <summary>
        /// Lets Awake and Initialize share one setup: whichever runs first does it, and the other
        /// skips it.
        /// </summary>
        private bool initializedAsAwake;

        #endregion

        #region UNITY CALLBACKS

        /// <summary>
        /// Initialize the object as Awake
        /// </summary>
        private void Awake()
        {
            InitializeAsAwake();
        }

        /// <summary>
        /// Subscribe events on Start
        /// </summary>
        private void Start()
        {
            SubscribeEvents();
        }

        #endregion

        #region METHODS

        /// <summary>
        /// Call this method to initialize this controller
        /// </summary>
        public void Initialize(FormatLayer layer)
        {
            // Initialize can run before Awake, so the one-time setup is done here as well.
            InitializeAsAwake();

            this.layer = layer;

            // NaN marks that no change has been seen for this layer yet, and since NaN differs
            // from every number, the first change event always passes the inequality check.
            this.currentPadding = float.NaN;
            this.currentSpacing = float.NaN;

            // Baseline for the undo value of the first history action.
            this.lastPadding = layer.Padding;
            this.lastSpacing = layer.Spacing;

            RefreshPaddingSlider();
            RefreshSpacingSlider();
        }

        /// <summary>
        /// Request to set the padding of the layer
        /// </summary>
        /// <param name="value"></param>
        public void RequestSetPadding(float value)
        {
            LayoutSettings layoutSettings = formatManager.CardFormat.LayoutSettings;

            // Slider values are in layout units and go negative for bleed. The max takes the
            // value's sign so that InverseLerp, which clamps to 0..1, measures the magnitude, and
            // the sign is put back afterwards. For example, on a 600 by 800 card a value of 60
            // gives 0.1, while -30 gives a max of -600, then 0.05, then -0.05. Mathf.Sign returns
            // 1 for zero, so 0 maps to 0.
            float max = Mathf.Min(layoutSettings.Width, layoutSettings.Height) * Mathf.Sign(value);
            float transformedPaddingValue = Mathf.InverseLerp(0, max, value) * Mathf.Sign(value);

            formatManager.SetLayerPadding(layer.Id, transformedPaddingValue);
        }

        /// <summary>
        /// Request to set the spacing of the layer
        /// </summary>
        public void RequestSetSplitSpacing(float value)
        {
            LayoutSettings layoutSettings = formatManager.CardFormat.LayoutSettings;

            // Spacing has no sign handling, so InverseLerp clamps negative slider values to 0 and
            // values past the shorter side to 1; for example, 30 on a 600 by 800 card gives 0.05.
            float max = Mathf.Min(layoutSettings.Width, layoutSettings.Height);
            float transformedSpacingValue = Mathf.InverseLerp(0, max, value);

            formatManager.SetSplitSpacing(layer.Id, transformedSpacingValue);
        }

        /// <summary>
        /// Call this method to dispose the object
        /// </summary>
        public void Dispose()
        {
            UnsubscribeEvents();
        }

        /// <summary>
        /// Callback for layer change padding event
        /// </summary>
        private void OnChangePadding(IEventData eventData)
        {
            FormatLayerChangePaddingEvent changePaddingEvent = eventData as FormatLayerChangePaddingEvent;

            // Events for other layers, and repeats of the value already recorded, are ignored.
            if (changePaddingEvent.Layer == this.layer && changePaddingEvent.Padding != this.currentPadding)
            {
                RefreshPaddingSlider();

                // Zero counts as margin; only a negative padding switches the label to bleed.
                if (changePaddingEvent.Padding >= 0)
                { 
                    paddingLabel.text = PaddingText;
                }
                else
                {
                    paddingLabel.text = BleedText;
                }

                // Kept as the value that is saved to history when the drag ends.
                currentPadding = changePaddingEvent.Padding;
            }
        }

        /// <summary>
        /// Callback for layer change spacing event
        /// </summary>
        private void OnChangeSpacing(IEventData eventData)
        {
            FormatChangeSplitSpacingEvent changeSpacingEvent = eventData as FormatChangeSplitSpacingEvent;

            // Same filtering as for padding: other layers and unchanged spacing values are
            // skipped.
            if (changeSpacingEvent.Layer == this.layer && changeSpacingEvent.Spacing != this.currentSpacing)
            {
                RefreshSpacingSlider();
                currentSpacing = changeSpacingEvent.Spacing;
            }
        }

        /// <summary>
        /// Callback for change dimensions event
        /// </summary>
        private void OnChangeDimensions(IEventData eventData)
        {
            // A new card size changes the unit conversion, so both sliders are recomputed from the
            // layer's stored fractions.
            RefreshPaddingSlider();
            RefreshSpacingSlider();
        }

        /// <summary>
        /// Request to save the padding changes in the history
        /// </summary>
        private void RequestSavePaddingInHistory()
        {
            // Skips saving when no change event has been recorded since Initialize.
            if (!float.IsNaN(this.currentPadding))
            {
                // The action gets the new value first and the previously saved value second, so a
                // whole drag becomes one history step however many slider moves it had.
                historyManager.EnqueueAction(CommandCatalog.SetLayerPadding(layer.Id, currentPadding, lastPadding));
                // The saved value becomes the undo baseline for the next drag.
                this.lastPadding = currentPadding;
            }
        }

        /// <summary>
        /// Request to save the spacing changes in the history
        /// </summary>
        private void RequestSaveSpacingInHistory()
        {
            if (!float.IsNaN(this.currentSpacing))
            {
                historyManager.EnqueueAction(CommandCatalog.SetSplitSpacing(layer.Id, currentSpacing, lastSpacing));
                this.lastSpacing = currentSpacing;
            }
        }

        /// <summary>
        /// Subscribe events for sliders and to update on a change event occurs
        /// </summary>
        private void SubscribeEvents()
        {
            // These handlers react to any change event for this layer, whatever caused it, which
            // keeps the sliders in step with the stored values.
            formatManager.Events.AddListener(OnChangePadding, FormatLayerChangePaddingEvent.EVENT_TYPE);
            formatManager.Events.AddListener(OnChangeSpacing, FormatChangeSplitSpacingEvent.EVENT_TYPE);
            formatManager.Events.AddListener(OnChangeDimensions, CardFormatChangeDimensionsEvent.EVENT_TYPE);

            // Every slider move goes to the format manager at once, while history is written only
            // when a notifier reports the end of a drag.
            paddingSlider.slider.onValueChanged.AddListener(RequestSetPadding);
            spacingSlider.slider.onValueChanged.AddListener(RequestSetSplitSpacing);

            paddingNotifier.OnEndSliding.AddListener(RequestSavePaddingInHistory);
            spacingNotifier.OnEndSliding.AddListener(RequestSaveSpacingInHistory);
        }

        /// <summary>
        /// Unsubscribe all subscribed events
        /// </summary>
        private void UnsubscribeEvents()
        {
            // Mirrors SubscribeEvents and is called from Dispose.
            formatManager.Events.RemoveListener(OnChangePadding, FormatLayerChangePaddingEvent.EVENT_TYPE);
            formatManager.Events.RemoveListener(OnChangeSpacing, FormatChangeSplitSpacingEvent.EVENT_TYPE);
            formatManager.Events.RemoveListener(OnChangeDimensions, CardFormatChangeDimensionsEvent.EVENT_TYPE);

            paddingSlider.slider.onValueChanged.RemoveListener(RequestSetPadding);
            spacingSlider.slider.onValueChanged.RemoveListener(RequestSetSplitSpacing);

            paddingNotifier.OnEndSliding.RemoveListener(RequestSavePaddingInHistory);
            spacingNotifier.OnEndSliding.RemoveListener(RequestSaveSpacingInHistory);
        }

        /// <summary>
        /// Update settings for the padding slider
        /// </summary>
        private void RefreshPaddingSlider()
        {
            LayoutSettings layoutSettings = formatManager.CardFormat.LayoutSettings;
            float maxTemp = Mathf.Min(layoutSettings.Width, layoutSettings.Height);
            // When width is not greater than height, width is the shorter side, so min and max are
            // MinPadding and MaxPadding fractions of the same side used for maxTemp.
            bool isPortrait = layoutSettings.Width <= layoutSettings.Height;

            float min = isPortrait ? layoutSettings.Width * FormatManager.MinPadding : layoutSettings.Height * FormatManager.MinPadding;
            float max = isPortrait ? layoutSettings.Width * FormatManager.MaxPadding : layoutSettings.Height * FormatManager.MaxPadding;
            // Turns the stored fraction back into layout units, the inverse of RequestSetPadding:
            // a padding of 0.1 on a 600 by 800 card gives 60.
            float value = maxTemp * layer.Padding;

            paddingSlider.slider.maxValue = max;
            paddingSlider.slider.minValue = min;
            paddingSlider.slider.value = value;
        }

        /// <summary>
        /// Update values of the spacing slider
        /// </summary>
        private void RefreshSpacingSlider()
        {
            LayoutSettings layoutSettings = formatManager.CardFormat.LayoutSettings;
            float maxTemp = Mathf.Min(layoutSettings.Width, layoutSettings.Height);
            bool isPortrait = layoutSettings.Width <= layoutSettings.Height;

            float min = isPortrait ? layoutSettings.Width * FormatManager.MinSpacing : layoutSettings.Height * FormatManager.MinSpacing;
            float max = isPortrait ? layoutSettings.Width * FormatManager.MaxSpacing : layoutSettings.Height * FormatManager.MaxSpacing;
            // Same conversion for spacing: a stored 0.05 on a 600 by 800 card gives 30.
            float value = maxTemp * layer.Spacing;

            spacingSlider.slider.maxValue = max;
            spacingSlider.slider.minValue = min;
            spacingSlider.slider.value = value;
        }

        /// <summary>
        /// Initialize the object as an Awake call 
        /// </summary>
        private void InitializeAsAwake()
        {
            if (!this.initializedAsAwake)
            {
                this.formatManager = Core.Get<FormatManager>();
                this.historyManager = Core.Get<HistoryManager>();

                // The notifier on each slider's object provides the OnEndSliding event that
                // triggers the history saves.
                this.paddingNotifier = paddingSlider.slider.GetAddComponent<SliderEventNotifier>();
                this.spacingNotifier = spacingSlider.slider.GetAddComponent<SliderEventNotifier>();

                // All four stay NaN until Initialize seeds the last values from the layer.
                currentPadding = float.NaN;
                currentSpacing = float.NaN;

                lastPadding = float.NaN;
                lastSpacing = float.NaN;

                initializedAsAwake = true;
            }
        }

        #endregion

    }
}
