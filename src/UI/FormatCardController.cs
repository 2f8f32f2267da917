/*
 * Keeps the card preview of the format editor in step with the card format held by the
 * FormatManager, by reacting to its events and building, updating or destroying layer controllers,
 * panel controllers and split handles. LoadAwakeData fetches the manager and creates the split
 * preview. LoadInitialData starts BuildNewFormat, which recycles the current card, recreates each
 * side's layers in index order, sizes and spaces the card, waits one frame, and then refreshes
 * panels and restores the selected side, layer and grid. Panel trees are rebuilt recursively: a
 * panel's first child gets a controller, and each later sibling comes from splitting the previous
 * sibling's controller, which also creates the SplitHandle between the two. Split handles belong
 * to layer controllers, so lookups and removals scan front layers first, then back layers, and
 * stop at the first match.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MaterialUI;
using Atto;
using CardCreator.Logic;
using CardCreator.Events;
using CardCreator.Models;
using System;
using CardCreator.UnityEvents;
using DG.Tweening;

namespace CardCreator.UI
{
    /// <summary>
    /// Specializes the generic card controller for format editing; the layer lists, containers and
    /// selection helpers used below are not declared here and come from that base.
    /// </summary>
    public class FormatCardController : CardController<FormatLayerController, FormatPanelController, FormatLayer, FormatPanel>
    {
        /// <summary>
        /// Opaque cyan, used when both panels beside a handle are leaves.
        /// </summary>
        public static readonly Color32 MergeableHandleColor = new Color32(9, 212, 236, byte.MaxValue);
        /// <summary>
        /// Black at alpha 67 of 255 (about 26% opacity), used when at least one panel beside the
        /// handle has children.
        /// </summary>
        public static readonly Color32 NonMergeableHandleColor = new Color32(0, 0, 0, 67);

        /// <summary>
        /// The split preview is instantiated once in LoadAwakeData, the panel prefab is handed to
        /// each panel split, and one split handle is instantiated per split.
        /// </summary>
        [Header("Format Prefabs")]
        [SerializeField]
        private SplitPreviewController splitPreviewControllerPrefab;
        [SerializeField]
        private FormatLayerController layerControllerPrefab;
        [SerializeField]
        private SplitHandle splitHandlePrefab;
        [SerializeField]
        private FormatPanelController panelControllerPrefab;

        /// <summary>
        /// Raised for each controller made by AddPanelController and for the second controller of
        /// every split.
        /// </summary>
        [HideInInspector]
        public FormatPanelControllerEvent OnCreateFormatPanelController = new FormatPanelControllerEvent();
        [HideInInspector]
        public FormatPanelControllerEvent OnDestroyFormatPanelController = new FormatPanelControllerEvent();
        /// <summary>
        /// Raised once for each SplitHandle instantiated in SplitPanelController.
        /// </summary>
        [HideInInspector]
        public SplitHandleEvent OnCreateSplitHandle = new SplitHandleEvent();
        [HideInInspector]
        public SplitHandleEvent OnDestroySplitHandle = new SplitHandleEvent();

        [Header("Format References")]
        [SerializeField]
        private CardGridController gridController;
        public CardGridController GridController => gridController;

        /// <summary>
        /// Created in LoadAwakeData as a child of this transform and sized to fill its anchors.
        /// </summary>
        public SplitPreviewController SplitPreview { get; private set; }

        private FormatManager formatManager;

        /// <summary>
        /// Set at the end of LoadAwakeData; OnRectTransformDimensionsChange checks it so the
        /// padding and spacing refreshes there do not run before awake data is loaded.
        /// </summary>
        private bool isInitialized = false;

        /// <summary>
        /// Last InitializeFormatEvent received; OnEnable builds its Format when the event came in
        /// while this component was inactive.
        /// </summary>
        private InitializeFormatEvent lastFormatEvent;

        /// <summary>
        /// True while a format load is waiting for this component to be enabled; it is cleared as
        /// soon as the build starts.
        /// </summary>
        private bool newFormatRequested;

        protected override void LoadAwakeData()
        {
            // Every event handler and LoadInitialData read formatManager, so it has to be set
            // before those run.
            formatManager = Core.Get<FormatManager>();

            //Initialize split preview
            this.SplitPreview = Instantiate(splitPreviewControllerPrefab, transform);
            // Local scale is reset to one, and a zero sizeDelta with a zero anchored position
            // makes the preview's rect match exactly the area between its anchors.
            this.SplitPreview.transform.localScale = Vector3.one;
            var splitPreviewRT = this.SplitPreview.GetComponent<RectTransform>();
            splitPreviewRT.localScale = Vector3.one;
            splitPreviewRT.anchoredPosition = Vector2.zero;
            splitPreviewRT.sizeDelta = Vector3.zero;


            isInitialized = true;

            
        }

        /// <summary>
        /// Unity calls this each time the object is enabled. A coroutine cannot be started on an
        /// inactive object, so a build queued by OnNewFormatLoaded while inactive starts here.
        /// </summary>
        private void OnEnable()
        {
            if(newFormatRequested) {
                // lastFormatEvent was set whenever newFormatRequested is true, because both are
                // set in OnNewFormatLoaded.
                StartCoroutine(this.BuildNewFormat(lastFormatEvent.Format));
                newFormatRequested = false;
            }
        }

        /// <summary>
        /// Converts a layer's relative spacing into an absolute value through the inherited
        /// GetAbsoluteValue; split handles are created and refreshed with this value.
        /// </summary>
        public float GetAbsoluteSpacing(float relativeValue)
        {
            return GetAbsoluteValue(relativeValue);
        }

        /// <summary>
        /// Covers both sides; only layers whose GameObject is active have their handles changed.
        /// </summary>
        public void HighlightSplitHandles(bool state)
        {
            HighlightSplitHandlesList(state, frontLayers);
            HighlightSplitHandlesList(state, backLayers);
        }

        /// <summary>
        /// Also available from the inspector context menu. Does nothing until LoadAwakeData has set
        /// formatManager.
        /// </summary>
        [ContextMenu("Refresh")]
        public void RefreshVisualDimensions()
        {
            if(formatManager != null)
            {
                var layoutSettings = formatManager.CardFormat.LayoutSettings;
                // The third argument is true only once cardBounds exists; BuildNewFormat always
                // passes true.
                ResizeCard(layoutSettings.Width, layoutSettings.Height, cardBounds != null);
                RefreshPadding();
                RefreshSpacing();
            }
        }

        #region eventListeners

        /// <summary>
        /// Rebuilds at once when the preview is active. Otherwise it records the request and the
        /// rebuild happens in OnEnable, so a format loaded while the preview is hidden is applied
        /// when the preview is shown again.
        /// </summary>
        private void OnNewFormatLoaded(IEventData eventData)
        {
            lastFormatEvent = eventData as InitializeFormatEvent;
            if (isActiveAndEnabled)
            {
                newFormatRequested = false;
                StartCoroutine(this.BuildNewFormat(lastFormatEvent.Format));
            }
            else
            {
                newFormatRequested = true;
            }
        }

        /// <summary>
        /// A dimension change also reapplies padding and spacing, because both are derived from the
        /// card size.
        /// </summary>
        private void OnFormatChangeDimensions(IEventData eventData)
        {
            RefreshVisualDimensions();
        }

        /// <summary>
        /// Only the selected layer's outline is refreshed at once; SelectLayer applies the current
        /// padding to any layer when it becomes selected.
        /// </summary>
        private void OnFormatChangePadding(IEventData eventData)
        {
            var paddingEvent = eventData as FormatLayerChangePaddingEvent;
            if (paddingEvent.Layer == formatManager.SelectedLayer)
            {
                var layerController = GetLayerController(paddingEvent.Layer);
                layerController.RefreshPadding(GetAbsolutePadding(paddingEvent.Layer.Padding));
            }
        }

        private void OnFormatChangeGrid(IEventData eventData)
        {
            var gridEvent = eventData as FormatChangeGridEvent;
            gridController.RefreshGrid(gridEvent.GridSize, gridEvent.Offset, gridEvent.SquareGrid, gridEvent.CenterIntersection);         
        }

        /// <summary>
        /// Uses the container and list for the event's side, inserts the layer at LayerIndex, and
        /// then activates it only when it is the selected layer of the selected side. Example:
        /// adding at index 2 on Back while Front is selected leaves the new layer inactive.
        /// </summary>
        private void OnAddLayer(IEventData eventData)
        {
            var layerEvent = eventData as NewFormatLayerEvent;
            RectTransform container; 
            List<FormatLayerController> layerList;

            if(layerEvent.CardSide == CardSide.Front)
            {
                container = frontLayersContainer;
                layerList = frontLayers;
            }
            else
            {
                container = backLayersContainer;
                layerList = backLayers;
            }

            AddLayer(container, layerList, layerEvent.Layer, layerEvent.LayerIndex);
            layerList[layerEvent.LayerIndex].gameObject.SetActive(formatManager.SelectedSide == layerEvent.CardSide && formatManager.GetSelectedLayerIndex() == layerEvent.LayerIndex);
            
        }

        /// <summary>
        /// The controller leaves the list before its GameObject is destroyed, so list positions
        /// stay aligned with the format's layer indices; Unity performs the Destroy at the end of
        /// the frame.
        /// </summary>
        private void OnRemoveLayer(IEventData eventData)
        {
            var layerEvent = eventData as FormatLayerRemoveEvent;
            var layerList = GetLayersList(layerEvent.CardSide);
            var layer = layerList[layerEvent.LayerIndex];
            layerList.RemoveAt(layerEvent.LayerIndex);
            Destroy(layer.gameObject);
        }

        private void OnLayerChangeIndex(IEventData eventData)
        {
            var layerEvent = eventData as FormatLayerChangeIndexEvent;
            var layerList = GetLayersList(layerEvent.CardSide);
            // The controller is matched by layer Id because its position in the list is the old
            // index, not the index given by the event.
            var layer = layerList.Find(x => x.Layer.Id == layerEvent.Layer.Id);

            //Remove and re insert at right index, this should refresh draw order in the canvas
            layerList.Remove(layer);
            layerList.Insert(layerEvent.Index, layer);

            //Perform a animation simulating a re-layering in the visual simulation
            float xDisplacement = layer.GetComponent<RectTransform>().rect.width / 2;
            // GetSiblingIndex still returns the old position here, because the sibling index
            // changes only partway through the sequence. Example: moving from sibling 3 to index 1
            // gives direction -1, so the layer tilts to a Z rotation of +5 degrees, shifts left by
            // half its width and 10 units down, and then returns.
            int direction = layer.transform.GetSiblingIndex() > layerEvent.Index ? -1 : 1;
            Ease easing = Ease.InOutQuad;
            // A layer that ends above the selected layer is hidden again when the animation
            // finishes.
            var isAboveSelectedLayer = layerEvent.Index > formatManager.GetSelectedLayerIndex();

            // DOTween plays the sequence automatically. Each half lasts about 0.35 s, because the
            // X move starts 0.1 s after its group begins.
            Sequence sequence = DOTween.Sequence();
            sequence.AppendCallback(() => layer.SetLayerVisibility(true)); //Show the layer under consideration independently of the selected layer status
            sequence.Append(layer.transform.DOLocalRotate(Vector3.back * direction * 5f, .25f).SetEase(easing)); //Tilt
            sequence.Join(layer.transform.DOLocalMoveX(xDisplacement * direction, .25f).SetEase(easing).SetDelay(.1f)); //Side displacement
            sequence.Join(layer.transform.DOLocalMoveY(10 * direction, .25f).SetEase(easing)); //Vertical displacement
            // The draw order changes while the layer is tilted away, so the swap happens out of
            // view of the final position.
            sequence.AppendCallback(() => layer.transform.SetSiblingIndex(layerEvent.Index)); //Update siblign index in the canvas
            sequence.Join(layer.transform.DOLocalRotate(Vector3.zero, .25f).SetEase(easing)); //Back to original position
            sequence.Join(layer.transform.DOLocalMoveX(0, .25f).SetEase(easing).SetDelay(.1f));
            sequence.Join(layer.transform.DOLocalMoveY(0, .25f).SetEase(easing));

            //Restore layer status
            sequence.AppendCallback(() => layer.SetLayerVisibility(!isAboveSelectedLayer));
        }

        /// <summary>
        /// AddPanelController does not read its layer argument; it finds the owning layer from the
        /// panel id, so null is enough here.
        /// </summary>
        void OnNewFormatPanel(IEventData eventData)
        {
            var panelEvent = eventData as NewFormatPanelEvent;
            var panelController = AddPanelController(null, panelEvent.Panel);
        }

        private void OnChangeSelectedSide(IEventData eventData)
        {
            var sideEvent = eventData as FormatChangeSelectedCardSideEvent;
            DisplayCardSide(sideEvent.CardSide);
        }

        private void OnChangeSelectedLayer(IEventData eventData)
        {
            var layerEvent = eventData as FormatChangeSelectedLayerEvent;
            SelectLayer(layerEvent.CardSide, layerEvent.LayerIndex);
        }

        void OnPanelMaterialSet(IEventData eventData)
        {
            var panelEvent = eventData as FormatPanelSetPanelMaterialEvent;
            var panelController = GetPanelController(panelEvent.FormatPanel);

            // Panel events for which no controller exists are ignored.
            if(panelController != null)
            {
                panelController.RefreshPanelMaterial(panelEvent.Definition);
            }
        }

        private void OnPanelChangeEnable(IEventData eventData)
        {
            var panelEvent = eventData as FormatPanelChangeEnableEvent;
            var panelController = GetPanelController(panelEvent.Panel);

            if(panelController != null)
            {
                panelController.SetEnable(panelEvent.IsEnabled);
            }
        }

        /// <summary>
        /// Padding and rotation changes only lay out the panel's content again; the panel rect and
        /// the handles stay as they are.
        /// </summary>
        private void OnPanelChangePadding(IEventData eventData)
        {
            var panelEvent = eventData as FormatPanelChangePaddingEvent;
            var panelController = GetPanelController(panelEvent.Panel);

            if (panelController != null)
            {
                panelController.RefreshContent();
            }
        }

        void OnPanelChangeRotation(IEventData eventData)
        {
            var panelEvent = eventData as FormatPanelChangeRotationEvent;
            var panelController = GetPanelController(panelEvent.Panel);

            if(panelController != null)
            {
                panelController.RefreshContent();
            }
        }

        /// <summary>
        /// Refreshes the resized panel, the handle touching it on either side, every handle nested
        /// in its descendants, and then the spacing of every layer on both sides. Spacing comes
        /// from the layer carried by the event.
        /// </summary>
        private void OnResizePanel(IEventData eventData)
        {
            var resizeEvent = eventData as ResizePanelEvent;
            var panelController = GetPanelController(resizeEvent.Panel);
            var splitHandle = GetSplitHandle(resizeEvent.Panel, HandledPanel.Both);
            float spacing = GetAbsoluteSpacing(resizeEvent.Layer.Spacing);

            if (panelController != null)
            {
                panelController.Refresh(resizeEvent.Panel);
            }

            if (splitHandle != null)
            {
                splitHandle.Refresh(spacing);
            }

            var childHandles = GetPanelHandlesInChildren(panelController);
            for (int i = 0; i < childHandles.Count; i++)
            {
                childHandles[i].Refresh(spacing);
            }

            foreach (var layer in GetLayersList(CardSide.Front))
            {
                layer.RefreshSpacing();
            }

            foreach (var layer in GetLayersList(CardSide.Back))
            {
                layer.RefreshSpacing();
            }
        }

        /// <summary>
        /// The model already holds both resulting panels; the existing controller of FirstPanel is
        /// split so that a controller and a handle are made for SecondPanel.
        /// </summary>
        private void OnPanelSplit(IEventData eventData)
        {
            var panelEvent = eventData as PanelSplitEvent;
            var panelController = GetPanelController(panelEvent.FirstPanel);
            if(panelController != null)
            {
                SplitPanelController(panelController, panelEvent.FirstPanel, panelEvent.SecondPanel);
            }
        }

        /// <summary>
        /// Example: remaining A with removed [B] in A|B|C. The handle whose first panel is B (B|C)
        /// is relinked to A, giving A|C. Then B's controller is removed together with the handle
        /// found for B. When no handle follows the merged group, the remaining panel's offsetMax is
        /// zeroed so its upper right corner sits on its anchors again. Spacing is refreshed last,
        /// across all layers.
        /// </summary>
        private void OnPanelsMerge(IEventData eventData)
        {
            var mergeEvent = eventData as PanelMergeEvent;
            var remainingPanelController = GetPanelController(mergeEvent.RemainingPanel);
            if (remainingPanelController != null)
            {
                remainingPanelController.Refresh(mergeEvent.RemainingPanel);

                //Look for a splitHandle
                var lastRemoved = GetPanelController(mergeEvent.RemovedPanels[mergeEvent.RemovedPanels.Length - 1]);
                var splitHandle = this.GetSplitHandle(lastRemoved.Panel, HandledPanel.First);
                if(splitHandle != null)
                {
                    //Update split handle and its panel properly, by replacing the first panel
                    splitHandle.SetPanels(remainingPanelController, splitHandle.SecondPanel);
                }
                else
                {
                    //Prepare merged panel to work with siblings
                    var rt = remainingPanelController.GetAddComponent<RectTransform>();
                    rt.offsetMax = Vector2.zero;
                }
            }

            for (int i = 0; i < mergeEvent.RemovedPanels.Length; i++)
            {
                var panelController = GetPanelController(mergeEvent.RemovedPanels[i]);
                if (panelController != null)
                {
                    RemoveSplitHandle(GetSplitHandle(panelController.Panel, HandledPanel.Both));
                    RemovePanelController(panelController);
                }
            }

            RefreshSpacing();
        }

        /// <summary>
        /// Reinitializes the controller for the new content type, then refreshes it, its handles
        /// and all layer spacing the same way as OnResizePanel, and finally selects the panel.
        /// </summary>
        private void OnPanelChangeContentType(IEventData eventData)
        {
            var panelEvent = eventData as FormatPanelChangeContentEvent;
            var panelController = GetPanelController(panelEvent.Panel);

            if (panelController != null)
            {
                panelController.Initialize(panelEvent.Panel);
                var splitHandle = GetSplitHandle(panelEvent.Panel, HandledPanel.Both);
                // Uses the selected layer's spacing, unlike OnResizePanel, which uses the layer
                // given by its event.
                float spacing = GetAbsoluteSpacing(formatManager.SelectedLayer.Spacing);

                if (panelController != null)
                {
                    panelController.Refresh(panelEvent.Panel);
                }

                if (splitHandle != null)
                {
                    splitHandle.Refresh(spacing);
                }

                var childHandles = GetPanelHandlesInChildren(panelController);
                for (int i = 0; i < childHandles.Count; i++)
                {
                    childHandles[i].Refresh(spacing);
                }

                foreach (var layer in GetLayersList(CardSide.Front))
                {
                    layer.RefreshSpacing();
                }

                foreach (var layer in GetLayersList(CardSide.Back))
                {
                    layer.RefreshSpacing();
                }
                SelectPanel(panelController.Panel);
            }
        }

        void OnPanelUpdateContent(IEventData eventData)
        {
            var panelEvent = eventData as FormatPanelUpdateContentEvent;
            var panelController = GetPanelController(panelEvent.Panel);

            if(panelController != null)
            {
                panelController.RefreshContent();
            }
        }

        void OnSplitSpacingChange(IEventData eventData)
        {
            RefreshSpacing();
        }

        /// <summary>
        /// Any screen change clears the panel selection.
        /// </summary>
        void OnScreenChange(IEventData eventData)
        {
            DeselectSelectedPanel();
        }
        #endregion

        protected override void OnHalfFlipReachedInherited()
        {
            //Nothing to do here
        }

        /// <summary>
        /// Unity calls this when this RectTransform's size changes, for example on a window resize,
        /// so the card is refitted.
        /// </summary>
        void OnRectTransformDimensionsChange()
        {
            if(isInitialized)
            {
                this.RefreshVisualDimensions();
                this.RefreshPadding();
                this.RefreshSpacing();
            }
        }

        /// <summary>
        /// Handlers are keyed by each event class's EVENT_TYPE; screen changes come from the
        /// ScreenManager, not from the format manager.
        /// </summary>
        protected override void SubscribeEvents()
        {
            //Events
            formatManager.Events.AddListener(OnNewFormatLoaded, InitializeFormatEvent.EVENT_TYPE);
            formatManager.Events.AddListener(OnFormatChangeDimensions, CardFormatChangeDimensionsEvent.EVENT_TYPE);
            formatManager.Events.AddListener(OnFormatChangePadding, FormatLayerChangePaddingEvent.EVENT_TYPE);
            formatManager.Events.AddListener(OnFormatChangeGrid, FormatChangeGridEvent.EVENT_TYPE);
            formatManager.Events.AddListener(OnChangeSelectedSide, FormatChangeSelectedCardSideEvent.EVENT_TYPE);
            formatManager.Events.AddListener(OnAddLayer, NewFormatLayerEvent.EVENT_TYPE);
            formatManager.Events.AddListener(OnRemoveLayer, FormatLayerRemoveEvent.EVENT_TYPE);
            formatManager.Events.AddListener(OnLayerChangeIndex, FormatLayerChangeIndexEvent.EVENT_TYPE);
            formatManager.Events.AddListener(OnChangeSelectedLayer, FormatChangeSelectedLayerEvent.EVENT_TYPE);
            formatManager.Events.AddListener(OnPanelMaterialSet, FormatPanelSetPanelMaterialEvent.EVENT_TYPE);
            formatManager.Events.AddListener(OnNewFormatPanel, NewFormatPanelEvent.EVENT_TYPE);
            formatManager.Events.AddListener(OnPanelChangeEnable, FormatPanelChangeEnableEvent.EVENT_TYPE);
            formatManager.Events.AddListener(OnPanelChangePadding, FormatPanelChangePaddingEvent.EVENT_TYPE);
            formatManager.Events.AddListener(OnPanelChangeRotation, FormatPanelChangeRotationEvent.EVENT_TYPE);
            formatManager.Events.AddListener(OnResizePanel, ResizePanelEvent.EVENT_TYPE);
            formatManager.Events.AddListener(OnPanelSplit, PanelSplitEvent.EVENT_TYPE);
            formatManager.Events.AddListener(OnPanelsMerge, PanelMergeEvent.EVENT_TYPE);
            formatManager.Events.AddListener(OnPanelChangeContentType, FormatPanelChangeContentEvent.EVENT_TYPE);
            formatManager.Events.AddListener(OnPanelUpdateContent, FormatPanelUpdateContentEvent.EVENT_TYPE);
            formatManager.Events.AddListener(OnSplitSpacingChange, FormatChangeSplitSpacingEvent.EVENT_TYPE);
            Core.Get<ScreenManager>().Events.AddListener(OnScreenChange, ScreenChangedEvent.EVENT_TYPE);
        }

        /// <summary>
        /// Builds the format that the manager holds at startup.
        /// </summary>
        protected override void LoadInitialData()
        {
            var layoutSettings = formatManager.CardFormat.LayoutSettings;
            StartCoroutine(this.BuildNewFormat(formatManager.CardFormat));
        }

        /// <summary>
        /// RecycleCurrentCard clears the previous card before any layer is rebuilt. Layers are
        /// added in index order, so index i is always the next free position in each list. Card
        /// size is read from formatManager.CardFormat.
        /// </summary>
        IEnumerator BuildNewFormat(CardFormat format, bool animate = false)
        {
            this.RecycleCurrentCard();

            for (int i = 0; i < format.LayerCount(CardSide.Front); i++)
            {
                AddLayer(frontLayersContainer, frontLayers, format.FrontLayers[i], i);
            }

            for (int i = 0; i < format.LayerCount(CardSide.Back); i++)
            {
                AddLayer(backLayersContainer, backLayers, format.BackLayers[i], i);
            }

            var layoutSettings = formatManager.CardFormat.LayoutSettings;

            this.ResizeCard(layoutSettings.Width, layoutSettings.Height, true, true, animate);
            RefreshPadding();
            RefreshSpacing();

            //Return immediately, to process layers' visibility by the sibling index
            yield return null;

            //Refresh panels content and dependencies, in overall order of layer, taking the lowest layer into account first
            foreach (var layerController in GetLayersList(CardSide.Front))
            {
                foreach (var panelController in layerController.Panels)
                {
                    panelController.Refresh(panelController.Panel);
                }
            }

            foreach (var layerController in GetLayersList(CardSide.Back))
            {
                foreach (var panelController in layerController.Panels)
                {
                    panelController.Refresh(panelController.Panel);
                }
            }

            // Restores the selected side and layer from the manager; SelectLayer also sets the
            // outline visibility.
            this.DisplayCardSide(formatManager.SelectedSide);

            this.SelectLayer(formatManager.SelectedSide, formatManager.GetSelectedLayerIndex());

            // Grid visibility follows the manager's ShowGrid flag.
            if( formatManager.ShowGrid )
            {
                gridController.ShowGrid(false);
            }
            else
            {
                gridController.HideGrid(false);
            }
        }

        /// <summary>
        /// With state true, a handle whose two panels are leaves gets the cyan mergeable color and
        /// any other handle gets the translucent black. With state false, every handle is set to
        /// clear. Layers whose own active flag is off are skipped.
        /// </summary>
        private void HighlightSplitHandlesList(bool state, List<FormatLayerController> layerList)
        {
            for (int i = 0; i < layerList.Count; i++)
            {
                if (layerList[i].gameObject.activeSelf)
                {
                    var handles = layerList[i].SplitHandles;
                    for (int h = 0; h < handles.Count; h++)
                    {
                        if (state)
                        {
                            if (handles[h].FirstPanel.Panel.IsLeaf && handles[h].SecondPanel.Panel.IsLeaf)
                            {
                                handles[h].HighLight(state, MergeableHandleColor);
                                handles[h].Colorize(MergeableHandleColor);
                            }
                            else
                            {
                                handles[h].HighLight(state, NonMergeableHandleColor);
                                handles[h].Colorize(NonMergeableHandleColor);
                            }
                        }
                        else
                        {
                            handles[h].HighLight(state, Color.clear);
                            handles[h].Colorize(Color.clear);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// After the base selection, applies the selected layer's padding and then walks layers 0
        /// to layerIndex: only the selected layer shows outlines and content type icons, and the
        /// layers below it hide them. Example: with layerIndex 2, layers 0 and 1 are hidden, layer
        /// 2 is shown, and layers above are left as they are.
        /// </summary>
        protected override void SelectLayer(CardSide cardSide, int layerIndex)
        {
            base.SelectLayer(cardSide, layerIndex);

            var layerList = GetLayersList(cardSide);
            var currentLayer = layerList[layerIndex];

            //Refresh outline in current layer
            currentLayer.RefreshPadding(GetAbsolutePadding(currentLayer.Layer.Padding));

            //Refresh panel outline displaying
            for (int i = 0; i < layerIndex + 1; i++)
            {
                bool showAdditional = i == layerIndex;
                ShowPanelsAdditionalItems(layerList[i].Panels, showAdditional);
            }
        }

        protected override FormatLayerController GetLayerControllerPrefab()
        {
            return layerControllerPrefab;
        }

        /// <summary>
        /// Example with root panels [P0, P1, P2]: P0 gets a controller and its subtree, splitting
        /// it yields P1 with the handle P0|P1, P1's subtree is filled, and then P1's controller is
        /// split to yield P2. A layer with no root panels gets no panels.
        /// </summary>
        protected FormatLayerController AddLayer(Transform container, List<FormatLayerController> layerList, FormatLayer layer, int index)
        {
            var layerController = base.AddLayer(container, layerList, layer, index);
            layerController.SetCardController(this);

            if (layer.RootPanels.Count > 0)
            {
                var panelController = this.ReconstructPanelController(layerController, layer.RootPanels[0]);

                //Create split references
                for (int i = 0; i < layer.RootPanels.Count - 1; i++)
                {
                    var handle = SplitPanelController(panelController, layer.RootPanels[i], layer.RootPanels[i + 1]);
                    PopulatePanelController(layerController, handle.SecondPanel.Panel);
                    panelController = handle.SecondPanel;
                }
            }

            return layerController;
        }

        /// <summary>
        /// Recurses into children, so every nested panel shares the value.
        /// </summary>
        void ShowPanelsAdditionalItems(List<FormatPanelController> panelList, bool value)
        {
            for (int i = 0; i < panelList.Count; i++)
            {
                panelList[i].ShowOutline(value, FormatPanelController.DefaultOutlineColor);
                panelList[i].ShowContentTypeIcon(value);

                if (panelList[i].Children.Count > 0)
                {
                    ShowPanelsAdditionalItems(panelList[i].Children, value);
                }
            }
        }

        /// <summary>
        /// AddPanelController creates the controller for the panel itself; PopulatePanelController
        /// then builds its descendants. The two methods call each other until they reach leaf
        /// panels.
        /// </summary>
        private FormatPanelController ReconstructPanelController(FormatLayerController layerController, FormatPanel panel)
        {
            var panelController = this.AddPanelController(layerController.Layer, panel);
            PopulatePanelController(layerController, panel);
            return panelController;
        }

        /// <summary>
        /// Follows the same chain as AddLayer: the first child is built directly, and each
        /// following child comes from splitting the child before it. A leaf does nothing.
        /// </summary>
        private void PopulatePanelController(FormatLayerController layerController, FormatPanel panel)
        {
            if (panel.Children.Count > 0)
            {
                var panelController = ReconstructPanelController(layerController, panel.Children[0]);

                //Create split references
                for (int i = 0; i < panel.Children.Count - 1; i++)
                {
                    var handle = SplitPanelController(panelController, panel.Children[i], panel.Children[i + 1]);
                    PopulatePanelController(layerController, handle.SecondPanel.Panel);
                    panelController = handle.SecondPanel;
                }
            }
        }

        /// <summary>
        /// The owning layer is found in the format model by panel id, front side first, and that
        /// index is used directly in frontLayers or backLayers. These lists must therefore keep the
        /// format's layer order.
        /// </summary>
        protected FormatPanelController AddPanelController(FormatLayer layer, FormatPanel newPanel)
        {
            FormatPanelController panelController = null;
            var formatFrontLayerIndex = this.formatManager.CardFormat.GetFrontLayerIndex(newPanel.Id);
            if (formatFrontLayerIndex > -1)
            {
                panelController = this.frontLayers[formatFrontLayerIndex].AddPanel(newPanel);
            }
            else
            {
                //No need to validate side, as front side was already tested
                var formatBackLayerIndex = this.formatManager.CardFormat.GetBackLayerIndex(newPanel.Id);
                panelController = this.backLayers[formatBackLayerIndex].AddPanel(newPanel);
            }

            this.OnCreateFormatPanelController.InvokeIfNotNull(panelController);
            return panelController;
        }

        /// <summary>
        /// Split returns the original controller at index 0 and the new one at index 1. The new
        /// controller is registered with the nearest FormatLayerController above it. Example: with
        /// handle A|C, splitting A into A and B relinks that handle to B|C, and a new A|B handle is
        /// created with the layer's absolute spacing.
        /// </summary>
        private SplitHandle SplitPanelController(FormatPanelController panelController, FormatPanel currentPanelNewValue, FormatPanel newPanelNewValue)
        {
            //Handle split creation 
            var splitResult = panelController.Split(currentPanelNewValue, newPanelNewValue, this.panelControllerPrefab);

            //Second Panel (new panel) must be added to the right panel list, considering the current layer
            //Retrieve right layer
            var res = splitResult[1].transform.GetComponentTowardsRoot<FormatLayerController>();
            res.AddPanel(splitResult[1]);

            this.OnCreateFormatPanelController.InvokeIfNotNull(splitResult[1]);

            //Set spacing to ensure handles and panels' relative margins between each other. Spacing handler with also margin to border
            //Considering that a new panel was created, refresh panels and handles spacing at the layer
            var refSplitHandle = res.SplitHandles.Find(x => x.FirstPanel == splitResult[0]);
            if(refSplitHandle != null)
            {
                //Ensure first panel linking to handle is the new panel, and not the original, as the original panel dimensions are being resized by other handle
                refSplitHandle.SetPanels(splitResult[1], refSplitHandle.SecondPanel);
            }

            //Handle split references addition / creation
            var newSplitHandle = GameObject.Instantiate(splitHandlePrefab);
            newSplitHandle.Initialize(splitResult[0], splitResult[1], GetAbsoluteSpacing(res.Layer.Spacing));

            res.AddSplitHandle(newSplitHandle);

            this.OnCreateSplitHandle.InvokeIfNotNull(newSplitHandle);

            res.RefreshSpacing();

            return newSplitHandle;
        }

        /// <summary>
        /// Scans front layers in order, then back layers, and returns the first handle found; it
        /// returns null when no layer has a match.
        /// </summary>
        private SplitHandle GetSplitHandle(FormatPanel panelHandled, HandledPanel panelToLookup = HandledPanel.Both)
        {
            SplitHandle splitHandle = null;
            int f = 0;
            while (splitHandle == null && f < frontLayers.Count)
            {
                splitHandle = frontLayers[f].GetSplitHandle(panelHandled, panelToLookup);
                f++;
            }

            int b = 0;
            while (splitHandle == null && b < backLayers.Count)
            {
                splitHandle = backLayers[b].GetSplitHandle(panelHandled, panelToLookup);
                b++;
            }

            return splitHandle;
        }

        /// <summary>
        /// Stops at the first layer that reports the handle as removed.
        /// </summary>
        private void RemoveSplitHandle(SplitHandle handle)
        {
            bool removed = false;
            int f = 0;
            while (!removed && f < frontLayers.Count)
            {
                removed = frontLayers[f].RemoveSplitHandle(handle);
                f++;
            }

            int b = 0;
            while (!removed && b < backLayers.Count)
            {
                removed = backLayers[b].RemoveSplitHandle(handle);
                b++;
            }
        }

        /// <summary>
        /// Depth-first: for each child it collects the handles nested in that child's descendants,
        /// then the handle whose first panel is the child. Example: children X and Y give X's
        /// nested handles, X|Y, and then Y's nested handles. A panel with a null model gives an
        /// empty list.
        /// </summary>
        private List<SplitHandle> GetPanelHandlesInChildren(FormatPanelController panelController)
        {
            List<SplitHandle> childHandles = new List<SplitHandle>();
            var panel = panelController.Panel;

            if (panel != null)
            {
                for (int i = 0; i < panel.Children.Count; i++)
                {
                    var childController = GetPanelController(panel.Children[i]);
                    if (childController != null)
                    {
                        childHandles.AddRange(GetPanelHandlesInChildren(childController));
                    }

                    var handle = GetSplitHandle(panel.Children[i], HandledPanel.First);
                    if (handle != null)
                    {
                        childHandles.Add(handle);
                    }
                }
            }

            return childHandles;
        }

        /// <summary>
        /// Refreshes spacing on every layer of both sides, including hidden ones.
        /// </summary>
        private void RefreshSpacing()
        {
            RefreshLayerListSpacing(frontLayers);
            RefreshLayerListSpacing(backLayers);
        }

        private void RefreshLayerListSpacing(List<FormatLayerController> layerList)
        {
            for (int i = 0; i < layerList.Count; i++)
            {
                layerList[i].RefreshSpacing();
            }
        }
    }
}
