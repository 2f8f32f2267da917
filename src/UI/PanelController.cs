using Atto;
using CardCreator.Events;
using CardCreator.Models;
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CardCreator.UI
{
    /// <summary>
    /// Represents the container of a <see cref="FormatPanel"/> graphical representation.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class PanelController<T> : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler 
        where T : IPanel
    {
        #region INSPECTOR_FIELDS

        /// <summary>The <see cref="RectTransform"/> that represents the container of the panel visuals.</summary>
        [Header("References")]
        [SerializeField]
        protected RectTransform ownContentContainer;
        /// <summary>The <see cref="RectTransform"/> that represents the visuals container.</summary>
        [SerializeField]
        protected RectTransform visualsContainer;

        [SerializeField]
        protected RectTransform contentContainer;
        [SerializeField]
        protected PanelMaterialController panelMaterialController;

        #endregion

        #region PROTECTED_FIELDS

        /// <summary>All the events that occur on the panel.</summary>
        protected CardCreator.Events.EventSystem events;
        /// <summary>The <see cref="FormatPanel"/> that contains all the panel's information.</summary>
        protected T panel;
        /// <summary>
        /// Filled once in InitializeAsAwake and read by the padding and pointer math.
        /// </summary>
        protected RectTransform rectTransform;
        protected RectTransformRotator rotator;
        protected RectTransformPadder padder;
        protected CanvasGroup visualsCanvasGroup;

        /// <summary>
        /// Changed only through Select, which skips calls that would not change it.
        /// </summary>
        protected bool isSelected;

        /// <summary>The last active padding.</summary>
        private Padding currentPadding;
        /// <summary>Is the pointer inside the panel extends?</summary>
        private bool isPointerOver = false;
        /// <summary>The position of the last mouse tracking event occured.</summary>
        private Vector3 lastMousePosition;

        /// <summary>The camera specified during an <see cref="IPointerEnterHandler"/> event.</summary>
        protected Camera enterEventCamera;
        /// <summary>Has the <see cref="InitializeAsAwake"/> method been called?</summary>
        private bool isInitializedAsAwake;

        #endregion


        /// <summary>Returns the anchor min of the <see cref="RectTransform"/> that represents this panel.</summary>
        public abstract Vector2 GetAnchorMin();

        /// <summary>Returns the anchor max of the <see cref="RectTransform"/> that represents this panel.</summary>
        public abstract Vector2 GetAnchorMax();


        /// <summary>Called when a <see cref="IPointerEnterHandler"/> event is raised by this transform.</summary>
        /// <param name="eventData">The data related to this event.</param>
        protected abstract void ProcessOnPointerEnterEvent(PointerEventData eventData);

        /// <summary>Called when a <see cref="IPointerExitHandler"/> event is raised by this transform.</summary>
        /// <param name="eventData">The data related to this event.</param>
        protected abstract void ProcessOnPointerExitEvent(PointerEventData eventData);

        /// <summary>Called when a <see cref="IPointerClickHandler"/> event is raised by this transform.</summary>
        /// <param name="eventData">The data related to this event.</param>
        protected abstract void ProcessOnPointerClickEvent(PointerEventData eventData);


        /// <summary>Contains the logic to execute in <see cref="MonoBehaviour.Awake"/>.</summary>
        protected abstract void LoadAwakeData();


        /// <summary>Refreshes the visual representation of the <see cref="Panel"/>.</summary>
        protected abstract void SetPanel(T panel);

        /// <summary>Returns if the relative <see cref="FormatPanel"/> should be visible or not.</summary>
        protected abstract bool IsPanelVisible();

        /// <summary>Hides or shows the editable area child objects.</summary>
        protected abstract void SelectPanelInternal(bool value);

        /// <summary>Called every frame if the mouse is over the panel extends.</summary>
        protected abstract void ProcessMouseOverEvent(Vector3 mousePosition, Vector2 localPoint);


        /// <summary>All the events that occur on the panel.</summary>
        public CardCreator.Events.EventSystem Events { get { return events; } }

        /// <summary>The <see cref="FormatPanel"/> that contains all the panel's information.</summary>
        public T Panel { get { return panel; } }

        /// <summary>
        /// Reports the rotator's rotation type, which can differ from the on-screen angle while a
        /// smooth rotation is running.
        /// </summary>
        public PanelRotationType CurrentRotation { get { return rotator.CurrentRotationType; } }

        /// <summary>Called when a <see cref="IPointerEnterHandler"/> event is raised by this transform.</summary>
        /// <param name="eventData">The data related to this event.</param>
        public void OnPointerEnter(PointerEventData eventData)
        {
            // Stored so Update can convert the mouse into local coordinates with the camera that
            // saw the enter event.
            enterEventCamera = eventData.enterEventCamera;
            isPointerOver = true;
            // (-1,-1,-1) is not a mouse position Input reports, so the first Update after entering
            // always processes the mouse.
            lastMousePosition = Vector3.one * -1;
            ProcessOnPointerEnterEvent(eventData);
        }

        /// <summary>Called when a <see cref="IPointerExitHandler"/> event is raised by this transform.</summary>
        /// <param name="eventData">The data related to this event.</param>
        public void OnPointerExit(PointerEventData eventData)
        {
            // Can be called with null from NotifyPointerOutIfNeeded, so subclasses must handle
            // null event data.
            enterEventCamera = null;
            isPointerOver = false;
            ProcessOnPointerExitEvent(eventData);
        }

        /// <summary>Called when a <see cref="IPointerClickHandler"/> event is raised by this transform.</summary>
        /// <param name="eventData">The data related to this event.</param>
        public void OnPointerClick(PointerEventData eventData)
        {
            ProcessOnPointerClickEvent(eventData);
        }


        #region BEHAVIOUR_EVENTS

        private void Awake() { InitializeAsAwake(); }

        private void Update()
        {
            // Work is skipped on frames where the mouse has not moved.
            if (isPointerOver && Input.mousePosition != lastMousePosition)
            {
                Vector2 localPoint;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, Input.mousePosition, enterEventCamera, out localPoint);
                ProcessMouseOverEvent(Input.mousePosition, localPoint);
                lastMousePosition = Input.mousePosition;
            }
        }

        #endregion

        #region PUBLIC_METHODS

        /// <summary>Initializes the <see cref="PanelController<T>"/> instance with the given <see cref="FormatPanel"/>.</summary>
        /// <param name="panel">The panel that wants to be represented.</param>
        public virtual void Initialize(T panel)
        {
            // Initialize can run before Awake on a new instance, so the references it needs are
            // set up first.
            InitializeAsAwake();

            SetPanel(panel);
            // SetPanel comes first so IsPanelVisible and the anchors see the new panel state.
            Refresh(panel);
        }

        /// <summary>Refreshes the visual representation of the <see cref="Panel"/>.</summary>
        public void Refresh(T panel)
        {
            this.panel = panel;
            SetupPanelRectTransform(this);

            SetupTotalPanelVisibility(IsPanelVisible());
            // Reapplies the stored relative padding because the anchors just changed the rect
            // size.
            SetPadding(currentPadding);
        }

        public void RefreshPanelMaterial(PanelMaterialDefinition definition)
        {
            panelMaterialController.Refresh(definition);
        }

        /// <summary>Hides or shows the card panel with the given index.</summary>
        /// <param name="value">If the panel should be visible or not.</param>
        public void SetEnable(bool value)
        {
            SetupTotalPanelVisibility(value);
        }

        public void SetContentVisibility(bool value, float duration = 0.3f)
        {
            float targetAlpha = value ? 1 : 0;
            // Kills the running fade so an older OnComplete cannot deactivate content that is
            // being shown again.
            DOTween.Kill(visualsCanvasGroup);

            // A zero duration applies the state at once with no tween.
            if (duration == 0)
            {
                visualsCanvasGroup.gameObject.SetActive(value);
                visualsCanvasGroup.alpha = targetAlpha;
            }
            else
            {
                // The object must be active for a fade-in to be seen; a fade-out switches it off
                // only when done.
                visualsCanvasGroup.gameObject.SetActive(true);

                visualsCanvasGroup.DOFade(targetAlpha, duration).OnComplete(() => 
                {
                    if (!value)
                    {
                        visualsCanvasGroup.gameObject.SetActive(false);
                    }
                });
            }
        }

        /// <summary>Sets the selected state of this panel.</summary>
        /// <param name="value">If this panel should be selected or not.</param>
        public void Select(bool value)
        {
            if (value != isSelected)
            {
                isSelected = value;
                SelectPanelInternal(value);
            }
        }

        /// <summary>Sets the specified rotation on the panel.</summary>
        /// <param name="rotation">The target rotation.</param>
        public void SetRotation(PanelRotationType rotation)
        {
            rotator.SetRotation(rotation);
            // Padding is applied in the rotated frame, so it is redone after each rotation.
            padder.Refresh();
        }

        /// <summary>Makes the panel smoothly transition to the specified rotation.</summary>
        /// <param name="rotation">The target rotation.</param>
        public void RotateSmoothlyTo(PanelRotationType rotation)
        {
            rotator.RotateSmoothlyTo(rotation);
            // The padder is refreshed every frame during the rotation tween.
            StartCoroutine(PaddingCorrector());
        }

        /// <summary>Sets the specified padding on the panel</summary>
        /// <param name="padding">The padding to repspect from outside.</param>
        /// <remarks>The actual applied padding might be different according to the <see cref="CurrentRotation"/>.</remarks>
        public void SetPadding(Padding padding)
        {
            currentPadding = padding;
            // Padding is stored relative to the panel size: Top 0.1 on a 200 tall rect becomes 20
            // units.
            Padding panelPadding = new Padding(GetAbsoluteValueV(padding.Top), GetAbsoluteValueH(padding.Right), 
                                                    GetAbsoluteValueV(padding.Bottom), GetAbsoluteValueH(padding.Left));
            padder.SetPadding(panelPadding);
        }

        #endregion

        #region PROTECTED_METHODS

        /// <summary>Sets the anchor min and max of the panel <see cref="RectTransform"/> according the this instance virtual methods.</summary>
        /// <param name="panel">The panel controller to setup.</param>
        protected void SetupPanelRectTransform(PanelController<T> panel)
        {
            panel.rectTransform.anchorMin = GetAnchorMin();
            panel.rectTransform.anchorMax = GetAnchorMax();
        }

        /// <summary>Hides or shows the panels.</summary>
        protected void SetupTotalPanelVisibility(bool value)
        {
            ownContentContainer.gameObject.SetActive(value);
        }

        /// <summary>
        /// Lets subclasses end hover state when the panel goes away while the pointer is still over
        /// it.
        /// </summary>
        protected void NotifyPointerOutIfNeeded()
        {
            if (isPointerOver)
                OnPointerExit(null);
        }

        #endregion

        #region PRIVATE_METHODS

        /// <summary>
        /// Sets the minimum required data for the other instance methods of this class to work.
        /// </summary>
        private void InitializeAsAwake()
        {
            if (!isInitializedAsAwake)
            {
                // Order matters: contentContainer and visualsContainer must be assigned in the
                // inspector before these lookups.
                events = new CardCreator.Events.EventSystem(false);
                rectTransform = GetComponent<RectTransform>();
                rotator = contentContainer.GetOrAddComponent<RectTransformRotator>();
                padder = contentContainer.GetOrAddComponent<RectTransformPadder>();
                visualsCanvasGroup = visualsContainer.GetOrAddComponent<CanvasGroup>();

                isSelected = false;
                lastMousePosition = Vector3.one * -1;
                DOTween.Init();

                LoadAwakeData();
                isInitializedAsAwake = true;
            }
        }

        private IEnumerator PaddingCorrector()
        {
            // Polls every frame until no tween targets the padder's transform, then makes one
            // final refresh at the resting pose.
            while (DOTween.IsTweening(padder.transform))
            {
                padder.Refresh();
                yield return null;
            }

            padder.Refresh();
        }

        /// <summary>
        /// Calculates the absolute horizontal value for the specified relative value based on the width of the parent canvas and its scale factor.
        /// </summary>
        /// <param name="relativeValue">A generic horizontal value relative to the parent width.</param>
        /// <returns>The real horizontal value based on the current width of the parent.</returns>
        private float GetAbsoluteValueH(float relativeValue)
        {
            return rectTransform.rect.width * relativeValue;
        }

        /// <summary>
        /// Calculates the absolute vertical value for the specified relative value based on the height of the parent canvas and its scale factor.
        /// </summary>
        /// <param name="relativeValue">A generic vertical value relative to the parent height.</param>
        /// <returns>The real vertical value based on the current height of the parent.</returns>
        private float GetAbsoluteValueV(float relativeValue)
        {
            return rectTransform.rect.height * relativeValue;
        }

        /// <summary>Reapplies the current padding when the dimensions change.</summary>
        private void OnRectTransformDimensionsChange()
        {
            // Unity calls this on resize, so the absolute padding follows the new width and
            // height.
            SetPadding(currentPadding);
        }

        #endregion
    }
}
