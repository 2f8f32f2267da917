using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using MaterialUI;
using Atto;
using CardCreator.Events;
using CardCreator.UnityEvents;
using CardCreator.Models;
using CardCreator.Logic;

namespace CardCreator.UI
{
	/// <summary>
	/// CanvasGroup is required because SetInteractable fades through it.
	/// </summary>
	[RequireComponent(typeof(CanvasGroup))]
	public class FormatLayerToggle : MonoBehaviour
	{

        #region EVENTS

        [HideInInspector]
        public IntEvent OnLayerRemoved = new IntEvent();

        #endregion

        #region INSPECTOR

        [Header("References")]

        [SerializeField]
        private FormatLayerSettingsController layerSettings;

        [SerializeField]
        private Toggle toggle;

        [SerializeField]
        private Text layerNameLabel;

        [SerializeField] 
        private MaterialInputField layerNameInputField;

        [SerializeField]
        private LayoutElement advancedContentLayout;

        [SerializeField]
        private RectTransform advancedContentContainer;

        [SerializeField]
        private Graphic background;

        [Header("Settings")]

        [SerializeField]
        private float advancedContentHeight;

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Gets whether the toggle is interactable
        /// </summary>
        public bool Interactable
        {
            get
            {
                return toggle.interactable;
            }
            set
            {
                SetInteractable(value);
            }
        }

        /// <summary>
        /// Gets this view toggle
        /// </summary>
        public Toggle Toggle
        {
            get
            {
                return toggle;
            }
        }

        /// <summary>
        /// Gets the CardSide associated with this toggle
        /// </summary>
        public CardSide CardSide
        {
            get
            {
                return cardSide;
            }
        }

        /// <summary>
        ///  Gets the layer associated with this toggle
        /// </summary>
        public FormatLayer Layer
        {
            get
            {
                return layer;
            }
        }

        /// <summary>
        /// Gets or sets the index that identifies this layer toggle
        /// </summary>
        public int Index
        {
            get
            {
                return index;
            }
            set
            {
                this.index = value;
            }
        }

        #endregion

        #region ATTRIBUTES

        private FormatManager formatManager;
        private HistoryManager historyManager;

        private CanvasGroup canvasGroup;

        private FormatLayer layer;
        private CardSide cardSide;

        private int index;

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

        #endregion

        #region METHODS

        /// <summary>
        /// Call this method to initialize the object with the given layer and CardSide
        /// </summary>
        /// <param name="group"></param>
        /// <param name="cardSide"></param>
        /// <param name="index"></param>
        public void Initialize(ToggleGroup group, CardSide cardSide, int index)
        {
            InitializeAsAwake();

            // The layer object is kept for identity checks in events, while index is used for
            // commands and tracks later reorders.
            this.layer = formatManager.CardFormat[cardSide, index];

            layerSettings.Initialize(layer);

            this.toggle.group = group;

            this.cardSide = cardSide;
            this.index = index;

            UpdateLayerName(formatManager.CardFormat[cardSide, index].LayerName);

            // Format listeners are added on every Initialize call, so Dispose must run between two
            // initializations to avoid double callbacks.
            SubscribeListeners();
        }

        /// <summary>
        /// Call this method to set the interactableof a layer toggle
        /// </summary>
        public void SetInteractable(bool value)
        {
            this.toggle.interactable = value;

            // Disabled rows are dimmed to 80% alpha over 0.3 s rather than hidden.
            float alpha = value ? 1 : 0.8f;
            this.canvasGroup.DOFade(alpha, 0.3f);
        }

        /// <summary>
        /// Call this method to select this layer
        /// </summary>
        public void Select()
        {
            toggle.isOn = true;
        }

        /// <summary>
        /// Request to duplicate this layer
        /// </summary>
        public void RequestDuplicateLayer()
        {
            // Duplication is silently ignored once the side holds MaxLayerCount layers.
            if (formatManager.CardFormat.GetLayers(CardSide).Count < FormatManager.MaxLayerCount)
            {
                historyManager.EnqueueAction(CommandCatalog.DuplicateLayer(layer.Id));
            }
        }

        /// <summary>
        /// Request to move this layer to the level above
        /// </summary>
        public void RequestMoveUpLayer()
        {
            // Index + 1 is the next level up. Range checking of the target index is not done here.
            int moveToIndex = index + 1;
            historyManager.EnqueueAction(CommandCatalog.SwitchLayer(cardSide, index, moveToIndex));
        }

        /// <summary>
        /// Request to move this layer to the level below
        /// </summary>
        public void RequestMoveDownLayer()
        {
            int moveToIndex = index - 1;
            historyManager.EnqueueAction(CommandCatalog.SwitchLayer(cardSide, index, moveToIndex));
        }

        /// <summary>
        /// Remoeve this layer from a card
        /// </summary>
        public void RequestRemoveLayer()
        {
            // The last remaining layer of a side can never be removed from this row.
            if (formatManager.CardFormat.GetLayers(cardSide).Count > 1)
            {
                historyManager.EnqueueAction(CommandCatalog.RemoveLayer(cardSide, index));
            }
        }

        /// <summary>
        /// Call this method to dispose this object
        /// </summary>
        public void Dispose()
        {
            // All listeners are cleared, including the toggle listener from InitializeAsAwake, so
            // a disposed row no longer highlights or reacts.
            OnLayerRemoved.RemoveAllListeners();
            toggle.onValueChanged.RemoveAllListeners();

            layerSettings.Dispose();

            UnsubscribeListeners();
        }       

        /// <summary>
        /// Highlight or not this toggle
        /// </summary>
        /// <param name="value"></param>
        private void Highlight(bool value)
        {
            // The mask clips the advanced content while its height animates. It is turned off once
            // the row is open so that child overlays are not clipped.
            RectMask2D mask = advancedContentLayout.GetAddComponent<RectMask2D>();
            advancedContentLayout.DOKill();

            if (value)
            {
                layerNameLabel.gameObject.SetActive(false);
                layerNameInputField.gameObject.SetActive(true);          

                // The content must be active before it grows, and on close it is deactivated only
                // after the shrink finishes, so the collapse stays visible.
                advancedContentLayout.gameObject.SetActive(true);
                mask.enabled = true;

                advancedContentLayout.DOPreferredSize(new Vector2(advancedContentLayout.preferredWidth, advancedContentHeight), 0.3f).SetEase(Ease.OutExpo).OnComplete(() =>
                {
                    mask.enabled = false;
                });
            }
            else
            {
                layerNameLabel.gameObject.SetActive(true);
                layerNameInputField.gameObject.SetActive(false);

                mask.enabled = true;
                advancedContentLayout.DOPreferredSize(new Vector2(advancedContentLayout.preferredWidth, 0), 0.3f).SetEase(Ease.OutExpo).OnComplete(() =>
                {
                    advancedContentLayout.gameObject.SetActive(false);
                });
            }                       
        }

        /// <summary>
        /// Callback for event that update the layer index
        /// </summary>
        private void OnFormatLayerChangeIndex(IEventData eventData)
        {
            FormatLayerChangeIndexEvent changeIndexEvent = eventData as FormatLayerChangeIndexEvent;

            // Matching on both the layer object and the side keeps this row's index correct after
            // a reorder.
            if (changeIndexEvent.Layer == layer && changeIndexEvent.CardSide == CardSide)
            {
                this.index = changeIndexEvent.Index;
            }
        }

        /// <summary>
        /// Callback for event that changes layer's name
        /// </summary>
        private void OnFormatLayerChangeName(IEventData eventData)
        {
            FormatLayerChangeNameEvent changeNameEvent = eventData as FormatLayerChangeNameEvent;

            // Names are matched by index, so this relies on the index having been updated by the
            // change-index event.
            if (changeNameEvent.CardSide == cardSide && changeNameEvent.LayerIndex == index)
            {
                UpdateLayerName(changeNameEvent.LayerName);
            }
        }

        /// <summary>
        /// Callback for event that remove a layer
        /// </summary>
        private void OnFormatLayerRemoved(IEventData eventData)
        {
            FormatLayerRemoveEvent formatLayerRemoveEvent = (eventData as FormatLayerRemoveEvent);

            if (formatLayerRemoveEvent.Layer == layer)
            {
                // The row only reports its index; the listener owns removing and disposing the
                // row.
                OnLayerRemoved.InvokeIfNotNull(index);
            }            
        }

        /// <summary>
        /// Update the label and the input field with the given layer name
        /// </summary>
        /// <param name="layerName"></param>
        private void UpdateLayerName(string layerName)
        {
            // Writing only on a difference avoids re-setting the input text while it already shows
            // the value.
            if (layerName != layerNameLabel.text)
            {
                layerNameLabel.text = layerName;
            }

            if (layerName != layerNameInputField.inputField.text)
            {
                layerNameInputField.inputField.text = layerName;
            }
        }

        /// <summary>
        /// Initialize instance as an Awake call
        /// </summary>
        private void InitializeAsAwake()
        {
            if (!this.initializedAsAwake)
            {
                this.canvasGroup = GetComponent<CanvasGroup>();

                this.formatManager = Core.Get<FormatManager>();
                this.historyManager = Core.Get<HistoryManager>();

                // Added once, guarded by initializedAsAwake; Dispose removes it for good.
                this.toggle.onValueChanged.AddListener((bool value) =>
                {
                    Highlight(value);
                });

                this.layerNameInputField.inputField.onEndEdit.AddListener((string layerName) => 
                {
                    // Reads cardSide and index when editing ends, so a rename targets the row's
                    // current position.
                    historyManager.EnqueueAction(CommandCatalog.SetLayerName(cardSide, index, layerName));
                });

                initializedAsAwake = true;
            }
        }

        /// <summary>
        /// Subscribe listeners for listen events about the layer
        /// </summary>
        private void SubscribeListeners()
        {
            formatManager.Events.AddListener(OnFormatLayerChangeIndex, FormatLayerChangeIndexEvent.EVENT_TYPE);
            formatManager.Events.AddListener(OnFormatLayerChangeName, FormatLayerChangeNameEvent.EVENT_TYPE);
            formatManager.Events.AddListener(OnFormatLayerRemoved, FormatLayerRemoveEvent.EVENT_TYPE);
        }

        /// <summary>
        /// Unsubscribe all listeners
        /// </summary>
        private void UnsubscribeListeners()
        {
            formatManager.Events.RemoveListener(OnFormatLayerChangeIndex, FormatLayerChangeIndexEvent.EVENT_TYPE);
            formatManager.Events.RemoveListener(OnFormatLayerChangeName, FormatLayerChangeNameEvent.EVENT_TYPE);
            formatManager.Events.RemoveListener(OnFormatLayerRemoved, FormatLayerRemoveEvent.EVENT_TYPE);
        }

        #endregion
    }
}
