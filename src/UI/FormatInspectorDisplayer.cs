/*
 * Slides and fades the inspector container in or out, driven by the inspector's
 * OnChangeShowInspector event and by FormatManager events. Showing moves the container to anchored
 * x 0 and hiding moves it to xDisplacement, both animated over 0.3 seconds, while enabling and
 * format initialization jump straight to the hidden state. Layer changes and panel merges always
 * hide it, whatever the current selection.
 */
using CardCreator.Events;
using CardCreator.Logic;
using DG.Tweening;
using UnityEngine;

namespace CardCreator.UI
{
    public class FormatInspectorDisplayer : MonoBehaviour
    {
        [SerializeField] private FormatContentInspector inspector;
        [SerializeField] private RectTransform containerTransform;
        [SerializeField] private float xDisplacement;
        [SerializeField] private CanvasGroup inspectorCanvasGroup;

        private FormatManager formatManager;

        private void Awake()
        {
            formatManager = Atto.Core.Get<FormatManager>();
            SubscribeListeners();
        }

        private void OnEnable()
        {
            MoveInspectorToHidePosition();
        }

        private void ShowInspector()
        {
            // Killing running tweens on the container first keeps a half-finished opposite move
            // from competing with this one.
            containerTransform.DOKill();
            containerTransform.DOAnchorPosX(0, 0.3f).SetEase(Ease.OutQuad);
            inspectorCanvasGroup.DOFade(1f, 0.3f);
        }

        private void HideInspector()
        {
            containerTransform.DOKill();
            containerTransform.DOLocalMoveX(xDisplacement, 0.3f).SetEase(Ease.OutQuad);
            inspectorCanvasGroup.DOFade(0f, 0.3f);
        }

        private void OnFormatInitializedEvent(IEventData eventData)
        {
            // A newly initialized format starts with the inspector already hidden, without
            // animation.
            MoveInspectorToHidePosition();
        }

        private void OnFormatChangeSelectedLayer(IEventData eventData)
        {
            HideInspector();
        }

        private void OnPanelsMerged(IEventData eventData)
        {
            HideInspector();
        }

        private void SubscribeListeners()
        {
            formatManager.Events.AddListener(OnFormatInitializedEvent, InitializeFormatEvent.EVENT_TYPE);
            formatManager.Events.AddListener(OnFormatChangeSelectedLayer, FormatChangeSelectedLayerEvent.EVENT_TYPE);
            formatManager.Events.AddListener(OnPanelsMerged, PanelMergeEvent.EVENT_TYPE);
            inspector.OnChangeShowInspector.AddListener((value) =>
            {
                if (value) ShowInspector(); else HideInspector();
            });
        }

        private void MoveInspectorToHidePosition()
        {
            // Only x is replaced, so the container keeps its y; clearing alpha means the hidden
            // state needs no fade-out.
            Vector2 position = containerTransform.anchoredPosition;
            position.x = xDisplacement;
            containerTransform.anchoredPosition = position;
            inspectorCanvasGroup.alpha = 0;
        }
    }
}
