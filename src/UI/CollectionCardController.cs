/*
 * Renders one card from the collection as front and back layer controllers, built from a CardInfo
 * and its format. Initialize starts a coroutine that builds the card, waits a frame, then shows
 * the front side and sets isInitialized, which gates resize handling. Handlers for the shared
 * collection event bus refresh only panels that belong to this card. Split spacing insets each
 * default-anchored panel by half of its layer's spacing on inner edges. This leaves a gap between
 * neighbouring panels, and it is reapplied after building, on resize and on
 * RefreshVisualDimensions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Atto;
using CardCreator.Events;
using CardCreator.Logic;
using CardCreator.Models;

namespace CardCreator.UI
{
    public class CollectionCardController : CardController<CollectionLayerController, CollectionPanelController, CardLayer, CardPanel>
    {
        #region INSPECTOR ATTRIBUTES
        [Header("Collection Prefabs")]
        [SerializeField]
        private CollectionLayerController layerControllerPrefab;
        #endregion

        #region FIELDS
        /// <summary>
        /// Both managers are fetched in LoadAwakeData; InitializeCoroutine reads projectManager, so
        /// it depends on that having run.
        /// </summary>
        private CollectionManager collectionManager;
        private ProjectManager projectManager;

        /// <summary>
        /// Null until InitializeCoroutine finds it by the card's FormatId; RefreshVisualDimensions
        /// checks for that.
        /// </summary>
        private CardFormat format;

        /// <summary>
        /// Set only after the card is built and the front is shown, so rect changes during
        /// construction do not touch half-built layers.
        /// </summary>
        private bool isInitialized = false;
        #endregion

        #region METHODS

        //
        //SPECIAL METHODS ----------------------------------------------------------------
        //
        private void OnRectTransformDimensionsChange()
        {
            // Padding and spacing depend on the current card size, so both are recomputed whenever
            // the rect changes after initialization.
            if (isInitialized)
            {
                RefreshPadding();
                RefreshSplitSpacing();
            }
        }
        //
        //BASIC INTERFACE METHODS ----------------------------------------------------------------
        //
        public void Initialize(CardInfo card)
        {
            StartCoroutine(InitializeCoroutine(card));
        }

        private IEnumerator InitializeCoroutine(CardInfo card)
        {
            format = projectManager.Formats.Find(x => x.Id == card.FormatId);

            BuildNewCard(card);
            // The front side is displayed one frame after the layers are built, not in the same
            // frame.
            yield return null;

            DisplayCardSide(CardSide.Front);
            // Recorded so the half-flip handler later shows the side that is now current.
            currentCardSide = CardSide.Front;

            isInitialized = true;
        }

        //
        // COMMONS EVENT LISTENING METHODS -------------------------------------------------------------
        //
        [ContextMenu("Refresh")]
        public void RefreshVisualDimensions()
        {
            // Is a no-op before initialization, while format is still null.
            if (format != null)
            {
                LayoutSettings ls = format.LayoutSettings;
                ResizeCard(ls.Width, ls.Height, true, true, false);
                RefreshPadding();
                RefreshSplitSpacing();
            }
        }

        private void OnPanelEnabledChange(IEventData eventData)
        {
            CardCollectionPanelSetEnabledEvent data = eventData as CardCollectionPanelSetEnabledEvent;
            CollectionPanelController panelController = GetPanelController(data.Panel);

            // Events come from the collection manager shared by all cards, so a panel with no
            // controller on this card is skipped.
            if (panelController != null)
            {
                // Fades the panel content over 0.3 seconds to the new enabled state.
                panelController.SetContentVisibility(data.IsEnabled, 0.3f);
            }
        }

        private void OnPanelPaddingChange(IEventData eventData)
        {
            CardCollectionChangePanelPaddingEvent data = eventData as CardCollectionChangePanelPaddingEvent;
            CollectionPanelController panelController = GetPanelController(data.Panel);

            if (panelController != null)
            {
                panelController.RefreshContent();
            }
        }

        private void OnPanelRotationChange(IEventData eventData)
        {
            CardCollectionChangePanelRotationEvent data = eventData as CardCollectionChangePanelRotationEvent;
            CollectionPanelController panelController = GetPanelController(data.Panel);

            if (panelController != null)
            {
                panelController.RefreshContent();
            }
        }

        private void OnPanelContentUpdated(IEventData eventData)
        {
            CardPanelUpdateContentEvent data = eventData as CardPanelUpdateContentEvent;
            CollectionPanelController panelController = GetPanelController(data.Panel);

            if (panelController != null)
            {
                panelController.RefreshContent();
                // Applies only when the updated panel is the format's main panel; then text panels
                // on both sides whose text contains the literal {name} token are refreshed too.
                if (format.MainPanelId == data.Panel.FormatPanelId)
                {
                    RefreshTextPanels(GetLayersList(CardSide.Front), "{name}");
                    RefreshTextPanels(GetLayersList(CardSide.Back), "{name}");
                }
            }
        }

        //
        // ABSTRACT IMPLEMENTATIONS ---------------------------
        //
        protected override CollectionLayerController GetLayerControllerPrefab()
        {
            return layerControllerPrefab;
        }

        protected override void LoadAwakeData()
        {
            collectionManager = Core.Get<CollectionManager>();
            projectManager = Core.Get<ProjectManager>();
        }

        protected override void LoadInitialData()
        {
            
        }

        /// <summary>
        /// At the midpoint of a flip, the side stored in currentCardSide is swapped in.
        /// </summary>
        protected override void OnHalfFlipReachedInherited()
        {
            DisplayCardSide(currentCardSide);
        }

        protected override void SubscribeEvents()
        {
            collectionManager.Events.AddListener(OnPanelEnabledChange, CardCollectionPanelSetEnabledEvent.EVENT_TYPE);
            collectionManager.Events.AddListener(OnPanelPaddingChange, CardCollectionChangePanelPaddingEvent.EVENT_TYPE);
            collectionManager.Events.AddListener(OnPanelRotationChange, CardCollectionChangePanelRotationEvent.EVENT_TYPE);
            collectionManager.Events.AddListener(OnPanelContentUpdated, CardPanelUpdateContentEvent.EVENT_TYPE);
        }
        //
        // COMMONS ----------------------------------------------
        //
        private void BuildNewCard(CardInfo card, bool animate = false)
        {
            // The previous card is recycled first, so rebuilding does not stack new layers on old
            // ones.
            RecycleCurrentCard();
            LayoutSettings ls = format.LayoutSettings;
            ResizeCard(ls.Width, ls.Height, true, true, animate);
            // Forces a canvas update so the resized rects are current before layers and panels are
            // added into them.
            Canvas.ForceUpdateCanvases();
            PopulateCardSide(card, CardSide.Front);
            PopulateCardSide(card, CardSide.Back);

            RefreshSplitSpacing();
        }

        private void PopulateCardSide(CardInfo card, CardSide cardSide)
        {
            RectTransform sideContainer = GetSideContainer(cardSide);
            List<CollectionLayerController> layersList = GetLayersList(cardSide);

            List<CardLayer> layers = card.GetLayers(cardSide);
            for (int i = 0; i < layers.Count; i++)
            {
                // The list index i is passed as the layer's position in AddLayer.
                AddLayer(sideContainer, layersList, layers[i], i);
            }
        }

        private void RefreshSplitSpacing()
        {
            RefreshLayerListSplitSpacing(frontLayers);
            RefreshLayerListSplitSpacing(backLayers);
        }

        private void RefreshLayerListSplitSpacing(List<CollectionLayerController> layerList)
        {
            for (int l = 0; l < layerList.Count; l++)
            {
                FormatLayer formatLayer = format.GetLayer(layerList[l].Layer.FormatLayerId);
                // Half the layer's spacing converted by GetAbsoluteValue; an absolute spacing of
                // 10 gives an inset of 5 on each inner edge.
                float halfSpacing = GetAbsoluteValue(formatLayer.Spacing) / 2;

                for (int p = 0; p < layerList[l].Panels.Count; p++)
                {
                    FormatPanel formatPanel = projectManager.FindFormatPanel(x => x.Id == layerList[l].Panels[p].Panel.FormatPanelId);
                    // Panels with explicit render anchors keep whatever offsets they already have.
                    if (formatPanel.AnchorMinRender == -Vector2.one && formatPanel.AnchorMaxRender == -Vector2.one) //if it's the default anchoring mode
                    {
                        Vector2 finalMin, finalMax;
                        Vector2 anchorMin = layerList[l].Panels[p].GetAnchorMin();
                        Vector2 anchorMax = layerList[l].Panels[p].GetAnchorMax();

                        // Edges on the card border (anchor 0 or 1) get no inset, and inner edges
                        // move inward by halfSpacing. For example, anchors (0,0.5)-(1,1) with
                        // halfSpacing 5 give offsetMin (0,5) and offsetMax (0,0), and the panel
                        // below gets the other 5.
                        finalMin.x = anchorMin.x == 0 ? 0 : halfSpacing;
                        finalMin.y = anchorMin.y == 0 ? 0 : halfSpacing;
                        finalMax.x = anchorMax.x == 1 ? 0 : -halfSpacing;
                        finalMax.y = anchorMax.y == 1 ? 0 : -halfSpacing;

                        RectTransform rt = layerList[l].Panels[p].transform as RectTransform;
                        rt.offsetMin = finalMin;
                        rt.offsetMax = finalMax;
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes text panels whose text contains requiredText; a null or empty requiredText
        /// refreshes every text panel in the list.
        /// </summary>
        private void RefreshTextPanels(List<CollectionLayerController> layerList, string requiredText)
        {
            for (int l = 0; l < layerList.Count; l++)
            {
                for (int p = 0; p < layerList[l].Panels.Count; p++)
                {
                    CollectionPanelController panel = layerList[l].Panels[p];
                    if (panel.Panel.PanelContent.PanelType == PanelType.Text)
                    {
                        string text = (panel.Panel.PanelContent as TextPanelContent).Text.Value;
                        if (string.IsNullOrEmpty(requiredText) || text.Contains(requiredText))
                        {
                            panel.RefreshContent();
                        }
                    }
                }
            }
        }
        #endregion
    }
}
