/*
 * Generic base for a card built from front and back layers, each layer controller holding panel
 * controllers for panel models. Awake creates the card's event system, a container per side and
 * the bounds reference (the parent RectTransform), then calls LoadAwakeData; Start hooks the
 * flipper's events, then the subclass's SubscribeEvents and LoadInitialData. Flips run through
 * TargetFlipper: isFlipping blocks new flips, and the half-flip event switches currentCardSide,
 * calls the subclass hook and raises a side-changed event. The rest covers one-at-a-time panel
 * selection, adding and finding layers and panels, layer visibility, fitting the card into its
 * bounds and padding measured against the card's smaller side.
 */
using Atto;
using CardCreator.Events;
using CardCreator.Models;
using DG.Tweening;
using MaterialUI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CardCreator.UI
{

    /// <summary>
    /// Subclasses supply the layer controller prefab and the four load, subscribe and half-flip
    /// hooks.
    /// </summary>
    [RequireComponent(typeof(LayoutElement), typeof(TargetFlipper))]
    public abstract class CardController<LC, PC, L, P>: MonoBehaviour            
        where LC : LayerController<PC, L, P> 
        where PC : PanelController<P>
        where L: ILayer
        where P: IPanel
    {
        [Header("References")]
        [SerializeField]
        protected RectTransform cardContainer;

        /// <summary>
        /// Each card has its own event system, not a shared one.
        /// </summary>
        protected EventSystem events;
        protected List<LC> frontLayers;
        protected RectTransform frontLayersContainer;
        protected List<LC> backLayers;
        protected RectTransform backLayersContainer;
        protected PC selectedPanel;
        protected RectTransform cardBounds;
        protected LayoutElement layoutElement;
        protected TargetFlipper flipper;
        /// <summary>
        /// True from the flipper's start event to its completion event.
        /// </summary>
        protected bool isFlipping;
        /// <summary>
        /// Switched at the half-flip point, not when the flip starts.
        /// </summary>
        protected CardSide currentCardSide;
        /// <summary>
        /// A per-card tween id, so DOTween.Kill stops only this card's rotation.
        /// </summary>
        private Guid rotationTweenId;

        public EventSystem Events { get { return events; } }

        public List<LC> FrontLayers { get { return frontLayers; } }
        public List<LC> BackLayers { get { return backLayers; } }
        public PC SelectedPanel { get { return selectedPanel; } }
        public CardSide CurrentCardSide { get { return currentCardSide; } }
        protected abstract void LoadAwakeData();
        protected abstract void SubscribeEvents();
        protected abstract void LoadInitialData();
        protected abstract void OnHalfFlipReachedInherited();
        protected abstract LC GetLayerControllerPrefab();

        private void Awake()
        {
            events = new EventSystem();
            rotationTweenId = Guid.NewGuid();

            frontLayers = new List<LC>();
            // Each side's layers live in their own container so DisplayCardSide can show or hide a
            // whole side at once.
            frontLayersContainer = cardContainer.CreateContainer("Front Layers Container");

            backLayers = new List<LC>();
            backLayersContainer = cardContainer.CreateContainer("Back Layers Container");

            //Get card bounds
            cardBounds = this.transform.parent as RectTransform;

            //References            
            layoutElement = GetComponent<LayoutElement>();
            flipper = GetComponent<TargetFlipper>();

            DOTween.Init();

            // Runs last so subclasses can use the lists, containers and components set above.
            LoadAwakeData();
        }

        private void Start()
        {            
            // Internal flip tracking is hooked before the subclass subscribes and loads, so side
            // state is correct from the first flip.
            SubscribeInternalEvents();
            SubscribeEvents();
            LoadInitialData();
        }


        /// <summary>
        /// If a flip is already running the request is dropped, and since the side changes only at
        /// half-flip, a call in the first half still sees the old side.
        /// </summary>
        public void ShowSide(CardSide cardSide)
        {
            if (cardSide != currentCardSide)
            {
                Flip();
            }            
        }

        public void Flip()
        {
            if (!isFlipping)
            {
                flipper.Flip();
            }
        }

        /// <summary>
        /// Duration scales with the angle still to turn as a share of 360: from 0 to 90 degrees
        /// with time 1 the tween lasts 0.25 s, and a target equal to the current angle gives 0 s.
        /// </summary>
        public void Rotate(float targetDegrees, float time = 1f)
        {
            DOTween.Kill(rotationTweenId);

            var euler = transform.localRotation.eulerAngles;
            euler.z = targetDegrees;

            if (time == 0f)
            {                
                transform.localRotation = new Quaternion() { eulerAngles = euler };
            }
            else
            {
                float degreesPercent = Mathf.InverseLerp(0f, 360f, Mathf.Abs(targetDegrees - transform.localRotation.eulerAngles.z));
                transform.DOLocalRotate(euler, time * degreesPercent, RotateMode.Fast).SetId(rotationTweenId).SetEase(Ease.InOutQuad);
            }
        }

        /// <summary>
        /// The old panel is deselected even when the new one is not found, in which case nothing is
        /// selected and default is returned.
        /// </summary>
        public PC SelectPanel(P panel)
        {
            PC newSelectedPanel = default(PC);

            //First deselect any other panel
            DeselectSelectedPanel();
            
            //Then select the panel
            var panelController = GetPanelController(panel);            

            if (panelController != null)
            {
                panelController.Select(true);
                selectedPanel = panelController;
                newSelectedPanel = panelController;
            }

            return newSelectedPanel;
        }

        public void DeselectSelectedPanel()
        {
            if (selectedPanel != null)
            {
                var panelController = selectedPanel;
                panelController.Select(false);
                selectedPanel = null;
            }
        }

        /// <summary>
        /// Negated absolute value: relativePadding 0.05 on a 400×600 card gives 400 × 0.05 = 20,
        /// returned as -20.
        /// </summary>
        public float GetAbsolutePadding(float relativePadding)
        {            
            return -GetAbsoluteValue(relativePadding);
        }
        

        private void OnStartFlip()
        {
            isFlipping = true;
        }        

        /// <summary>
        /// The subclass hook runs after the side is switched and before the event, so listeners see
        /// the state the subclass has just set up.
        /// </summary>
        private void OnHalfFlipReached()
        {
            if (currentCardSide == CardSide.Front)
            {
                currentCardSide = CardSide.Back;
            }
            else
            {
                currentCardSide = CardSide.Front;
            }

            OnHalfFlipReachedInherited();

            events.TriggerEvent(new CollectionCardControllerChangeVisibleSideEvent(currentCardSide));
        }

        private void OnCompleteFlip()
        {
            isFlipping = false;
        }

        private void SubscribeInternalEvents()
        {
            flipper.OnFlipStarted.AddListener(OnStartFlip);
            flipper.OnHalfFlipReached.AddListener(OnHalfFlipReached);
            flipper.OnFlipCompleted.AddListener(OnCompleteFlip);
        }

        /// <summary>
        /// Front layers are searched first; default is returned when the panel is in neither list.
        /// </summary>
        protected PC GetPanelController(P panel)
        {
            PC panelController = default(PC);

            // Search for given panel in the front layers.
            panelController = FindPanelInLayerList(panel, frontLayers);
            if (panelController == null)
            {
                // Not present in front, should be in back.
                panelController = FindPanelInLayerList(panel, backLayers);
            }

            return panelController;
        }

        private PC FindPanelInLayerList(P panel, List<LC> layersList)
        {
            PC panelController = default(PC);
            // The loop has no body: the test stops as soon as a controller is found, and the step
            // both queries layer i and advances; an empty list returns default.
            for (int i = 0; panelController == null && i < layersList.Count; panelController = layersList[i].GetPanel(panel), i++);
            return panelController;
        }

        /// <summary>
        /// The containers are reenabled because DisplayCardSide may have hidden one side before the
        /// card was reused.
        /// </summary>
        protected void RecycleCurrentCard()
        {
            //Remove elements previously added
            RemoveAllChildren(frontLayersContainer);
            RemoveAllChildren(backLayersContainer);

            frontLayers.Clear();
            backLayers.Clear();

            //When the card is reused, the container is disabled after removing the children, so this enables all layers again
            frontLayersContainer.gameObject.SetActive(true);
            backLayersContainer.gameObject.SetActive(true);
        }

        protected void RemoveAllChildren(Transform parent)
        {
            while (parent.childCount > 0)
            {
                var child = parent.GetChild(0);
                // Destroy is deferred to the end of the frame, so detaching first is what drops
                // childCount now and lets the loop end.
                child.SetParent(null);
                Destroy(child.gameObject);
            }
        }

        /// <summary>
        /// index sets both sibling order and list position, keeping draw order equal to list order;
        /// it must be between 0 and Count or List.Insert throws.
        /// </summary>
        protected LC AddLayer(Transform container, List<LC> layerList, L layer, int index)
        {
            var layerController = Instantiate(GetLayerControllerPrefab(), container);
            var layerRT = layerController.GetComponent<RectTransform>();
            // Zero offsets and unit scale place the new layer at its anchors inside the container,
            // whatever the prefab held.
            layerRT.SetSiblingIndex(index);
            layerRT.localPosition = Vector3.zero;
            layerRT.localScale = Vector3.one;
            layerRT.anchoredPosition = Vector2.zero;
            layerRT.sizeDelta = Vector3.zero;
            layerController.Initialize(layer);
            layerList.Insert(index, layerController);

            // Padding is applied before the panels refresh, so panels lay out inside the padded
            // layer.
            RefreshLayerPadding(layerController);

            //Since on this stage all panels are at their default padding/margin values,
            //the panels can be refreshed without introducing an important memory leak.
            foreach (var panelController in layerController.Panels)
            {
                panelController.Refresh(panelController.Panel);                
            }

            return layerController;
        }

        /// <summary>
        /// Matches layer models with Equals, front side first; returns null when the layer is on
        /// neither side.
        /// </summary>
        protected LC GetLayerController(L layer)
        {
            var layerController = frontLayers.Find(x => x.Layer.Equals(layer));

            if (layerController == null)
            {
                layerController = backLayers.Find(x => x.Layer.Equals(layer));
            }

            return layerController;
        }

        /// <summary>
        /// Uses activeSelf, so layers in a hidden side container still count if they are active
        /// themselves.
        /// </summary>
        protected int CountActiveLayers(CardSide cardSide)
        {
            List<LC> layers = GetLayersList(cardSide);

            int count = 0;
            for (int i = 0; i < layers.Count; i++)
            {
                if (layers[i].gameObject.activeSelf)
                    count++;
            }
            return count;
        }

        /// <summary>
        /// Layers up to layerIndex are shown and those above hidden; with four layers and index 1,
        /// layers 0 and 1 show and 2 and 3 hide.
        /// </summary>
        protected virtual void SelectLayer(CardSide cardSide, int layerIndex)
        {
            List<LC> layers = GetLayersList(cardSide);

            for (int i = 0; i < layers.Count; i++)
            {
                bool visible = i <= layerIndex;
                layers[i].SetLayerVisibility(visible);

                var canvasGroup = layers[i].gameObject.GetAddComponent<CanvasGroup>();
                // Only the selected layer takes raycasts, so lower visible layers cannot be
                // clicked through it; an index of -1 hides every layer.
                canvasGroup.blocksRaycasts = i == layerIndex;
            }
        }

        /// <summary>
        /// The layer must already be on the card, since GetLayerController returns null otherwise.
        /// </summary>
        protected PC AddPanelController(L layer, P panel)
        {
            return GetLayerController(layer).AddPanel(panel);
        }

        /// <summary>
        /// Stops at the first layer whose RemovePanel returns true, and back layers are only tried
        /// when no front layer removed it.
        /// </summary>
        protected void RemovePanelController(PC panel)
        {
            var foundAndRemoved = false;
            for (int i = 0; !foundAndRemoved && i < frontLayers.Count; foundAndRemoved = frontLayers[i].RemovePanel(panel), i++) ;
            for (int i = 0; !foundAndRemoved && i < backLayers.Count; foundAndRemoved = backLayers[i].RemovePanel(panel), i++) ;
        }

        /// <summary>
        /// Measured against this card's own rect, not the bounds: 400×600 with 0.1 gives 40.
        /// </summary>
        protected float GetAbsoluteValue(float relativeValue)
        {
            Rect r = (this.transform as RectTransform).rect;
            return Mathf.Min(r.width, r.height) * relativeValue;
        }
        

        protected void DisplayCardSide(CardSide cardSide)
        {
            //Disable layers that don't belong the card side
            frontLayersContainer.gameObject.SetActive(cardSide == CardSide.Front);
            backLayersContainer.gameObject.SetActive(cardSide == CardSide.Back);
        }

        protected RectTransform GetSideContainer(CardSide cardSide)
        {
            RectTransform container = null;

            switch (cardSide)
            {
                case CardSide.Front:
                    container = frontLayersContainer;
                    break;

                case CardSide.Back:
                    container = backLayersContainer;
                    break;
            }

            return container;
        }

        protected List<LC> GetLayersList(CardSide cardSide)
        {
            List<LC> layers = null;

            switch (cardSide)
            {
                case CardSide.Front:
                    layers = frontLayers;
                    break;

                case CardSide.Back:
                    layers = backLayers;
                    break;
            }

            return layers;
        }

        protected void ResizeCard(float width, float height, bool resizeWidth = true, bool resizeHeight = true, bool animate = false)
        {
            var targetCardAspectRatio = width / height;
            var cardBoundsRect = cardBounds.rect;
            // A zero or negative size means layout has not been calculated yet, so canvases are
            // forced to update and the rect is read again.
            if (cardBoundsRect.width <= 0 || cardBoundsRect.height <= 0)
            {
                Canvas.ForceUpdateCanvases();
                cardBoundsRect = cardBounds.rect;
            }

            var cardBoundsAspect = cardBoundsRect.width / cardBoundsRect.height;

            float finalHeight, finalWidth;
            // Fits the target aspect inside the bounds: in 800×600 bounds (1.33) a 63×88 card
            // (0.716) takes the full height of 600 and a width of 600 × 0.716 ≈ 430.
            if (targetCardAspectRatio > cardBoundsAspect)
            {
                //Maximize card width, the height will be proportional
                finalWidth = cardBoundsRect.width;
                finalHeight = finalWidth / targetCardAspectRatio;
            }
            else
            {
                //Maximize card height, the width will be proportional
                finalHeight = cardBoundsRect.height;
                finalWidth = finalHeight * targetCardAspectRatio;
            }

            if (resizeWidth)
            {
                if(animate)
                    DOTween.To(() => layoutElement.preferredWidth, x => layoutElement.preferredWidth = x, finalWidth, 0.3f).SetEase(Ease.InOutSine);
                else
                    layoutElement.preferredWidth = finalWidth;
            }

            if (resizeHeight)
            {
                if(animate)
                    DOTween.To(() => layoutElement.preferredHeight, x => layoutElement.preferredHeight = x, finalHeight, 0.3f).SetEase(Ease.InOutSine);
                else
                    layoutElement.preferredHeight = finalHeight;
            }
        }

        /// <summary>
        /// Padding depends on the card's rect, so both sides need refreshing after the card changes
        /// size.
        /// </summary>
        protected void RefreshPadding()
        {
            RefreshLayersPadding(frontLayers);
            RefreshLayersPadding(backLayers);
        }

        protected void RefreshLayersPadding(List<LC> layers)
        {
            for (var layerIndex = 0; layerIndex < layers.Count; layerIndex++)
            {                
                RefreshLayerPadding(layers[layerIndex]);
            }
        }

        protected void RefreshLayerPadding(LC layer)
        {
            var layerPadding = GetAbsolutePadding(layer.GetRelativePadding());
            layer.RefreshPadding(layerPadding);
        }
    }
}
