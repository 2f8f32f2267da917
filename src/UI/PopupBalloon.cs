/*
 * Shows a speech-balloon popup beside a target rect. Initialize parents the content into the
 * balloon and snaps the balloon to the side of the target named by the anchor. It also points a
 * separate arrow image back at the target and stretches a raycast surface across the gap, leaving
 * the balloon transparent. Show and Hide fade a CanvasGroup, and Hide also raises OnPopupHidden.
 * The PopupBalloonInteractionController created in Awake listens to that event to undo its setup.
 */
using CardCreator.Helpers;
using CardCreator.UnityEvents;
using CardCreator.Utils;
using DG.Tweening;
using MaterialUI;
using UnityEngine;
using UnityEngine.UI;

namespace CardCreator.UI
{
    [RequireComponent(typeof(RectTransformSnapper), typeof(CanvasGroup))]
    public class PopupBalloon : MonoBehaviour
    {
        [Header("References")]
        [SerializeField]
        private RectTransformSnapper bubblePointSnapper;
        [SerializeField]
        private RectTransform container;
        [SerializeField]
        private RectTransform raycastSurface;

        [Header("Settings")]
        [SerializeField]
        private float defaultSpacing;
        [SerializeField]
        private Sprite upPointSprite;
        [SerializeField]
        private Sprite rightPointSprite;
        [SerializeField]
        private Sprite downPointSprite;
        [SerializeField]
        private Sprite leftPointSprite;

        private PopupBalloonInteractionController interactionController;

        private RectTransformSnapper snapper;
        private CanvasGroup canvasGroup;

        private Image pointImage;
        private BasePopupContent content;
        private RectTransform rectTransform;

        public PopupBalloonEvent OnPopupHidden = new PopupBalloonEvent();

        void Awake()
        {
            interactionController = new PopupBalloonInteractionController();

            snapper = GetComponent<RectTransformSnapper>();
            canvasGroup = GetComponent<CanvasGroup>();

            pointImage = bubblePointSnapper.GetComponent<Image>();

            rectTransform = GetComponent<RectTransform>();
            // The arrow always snaps against the balloon itself, while the balloon snaps to the
            // external target.
            bubblePointSnapper.Target = rectTransform;
            DOTween.Init();
        }

        private void Start()
        {
            // Rebuilds the layout immediately, so layout-driven sizes are computed now instead of
            // at the next canvas update.
            LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
        }

        /// <summary>
        /// Must run after Awake, which creates the interaction controller and caches the snappers,
        /// arrow image and rect this method uses.
        /// </summary>
        public void Initialize(RectTransform target, TextAnchor targetAnchor, BasePopupContent content)
        {
            interactionController.Initialize(this, target, content);

            this.content = content;
            content.transform.SetParent(container);
            content.transform.localScale = Vector3.one;
            snapper.Target = target;
            snapper.TargetAnchor = targetAnchor;
            raycastSurface.localPosition = Vector3.zero;
            raycastSurface.sizeDelta = Vector2.zero;
            // Each case puts the balloon on the side of the target named by targetAnchor, points
            // the arrow back toward the target and picks the arrow sprite facing it. MiddleCenter
            // matches no case, so the snappers keep their earlier settings.
            switch (targetAnchor)
            {
                case TextAnchor.UpperCenter:
                    snapper.Anchor = TextAnchor.LowerCenter;
                    snapper.Offset = new Vector2(0, defaultSpacing);

                    pointImage.overrideSprite = downPointSprite;
                    bubblePointSnapper.TargetAnchor = TextAnchor.LowerCenter;
                    bubblePointSnapper.Anchor = TextAnchor.UpperCenter;
                    bubblePointSnapper.Offset = new Vector2(0, 15);

                    // The raycast surface overhangs the balloon's bottom edge by defaultSpacing,
                    // covering the gap down to the target. With a spacing of 20 and a balloon 100
                    // high, the surface starts 20 below the bottom edge and is 120 tall.
                    raycastSurface.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Bottom, -defaultSpacing, rectTransform.rect.height + defaultSpacing);
                    break;
                case TextAnchor.UpperRight:
                case TextAnchor.MiddleRight:
                case TextAnchor.LowerRight:
                    snapper.Anchor = TextAnchor.MiddleLeft;
                    snapper.Offset = new Vector2(defaultSpacing, 0);

                    pointImage.overrideSprite = leftPointSprite;
                    bubblePointSnapper.TargetAnchor = TextAnchor.MiddleLeft;
                    bubblePointSnapper.Anchor = TextAnchor.MiddleRight;
                    bubblePointSnapper.Offset = new Vector2(1, 0);

                    raycastSurface.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, -defaultSpacing, rectTransform.rect.width + defaultSpacing);
                    break;
                case TextAnchor.LowerCenter:
                    snapper.Anchor = TextAnchor.UpperCenter;
                    snapper.Offset = new Vector2(0, -defaultSpacing);

                    pointImage.overrideSprite = upPointSprite;
                    bubblePointSnapper.TargetAnchor = TextAnchor.UpperCenter;
                    bubblePointSnapper.Anchor = TextAnchor.LowerCenter;
                    bubblePointSnapper.Offset = new Vector2(0, -15);

                    raycastSurface.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, -defaultSpacing, rectTransform.rect.height + defaultSpacing);
                    break;
                case TextAnchor.UpperLeft:
                case TextAnchor.MiddleLeft:
                case TextAnchor.LowerLeft:
                    snapper.Anchor = TextAnchor.MiddleRight;
                    snapper.Offset = new Vector2(-defaultSpacing, 0);

                    pointImage.overrideSprite = rightPointSprite;
                    bubblePointSnapper.TargetAnchor = TextAnchor.MiddleRight;
                    bubblePointSnapper.Anchor = TextAnchor.MiddleLeft;
                    bubblePointSnapper.Offset = new Vector2(-1, 0);

                    raycastSurface.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Right, -defaultSpacing, rectTransform.rect.width + defaultSpacing);
                    break;
            }

            // Order matters: the arrow is placed relative to the balloon, so the balloon must be
            // positioned first.
            snapper.Snap();
            bubblePointSnapper.Snap();

            // Starts fully transparent; Show fades it in.
            canvasGroup.alpha = 0;
        }

        public void Show(bool animate = true)
        {
            // Kills any running fade on the group first, so a half-finished Hide cannot override
            // this fade.
            DOTween.Kill(canvasGroup);
            canvasGroup.DOFade(1, 0.3f);
        }

        public void Hide(bool animate = true)
        {
            DOTween.Kill(canvasGroup);
            canvasGroup.DOFade(0, 0.3f);
            // Raised as soon as the fade-out starts, not when it ends, so listeners tear down
            // while the balloon is still fading.
            OnPopupHidden.InvokeIfNotNull(this);
        }

        public void AnimatedVisible(bool visible)
        {
            Visible(visible);
        }

        public void Visible(bool visible, bool animate = true)
        {
            if (visible)
            {
                Show(animate);
            }
            else
            {
                Hide(animate);
            }
        }

        public void Dispose()
        {
            if (content != null)
            {
                // Only the content is recycled; the balloon object itself stays in place.
                content.Recycle();
            }
        }
    }
}
