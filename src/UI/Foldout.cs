using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CardCreator.UI
{

    /// <summary>
    /// A simple component to add foldout functionality.
    /// </summary>
    public class Foldout : MonoBehaviour
    {

        #region Types
        /// <summary>
        /// A simple event to communicate the status of the foldout.
        /// </summary>
        public delegate void FoldoutDelegate();
        #endregion

        #region Properties
        /// <summary>
        /// Is the foldout start on the folded state?
        /// </summary>
        public bool IsFolded
        {
            // Setting either property reapplies the folded state instantly with no tween, unlike
            // Toggle.
            get => isFolded;
            set
            {
                isFolded = value;
                RefreshComponents();
            }
        }
        /// <summary>
        /// The indentation of the children under the foldout header.
        /// </summary>
        public int Indentation
        {
            get => indentation;
            set
            {
                indentation = value;
                RefreshComponents();
            }
        }
        #endregion

        #region Editor Settings
        [Header("References")]
        /// <summary>
        /// The button that toggles the fold of the foldout header and children.
        /// </summary>
        [SerializeField]
        private Button toggleButton;
        /// <summary>
        /// The visual indicator of the fold state.
        /// </summary>
        [SerializeField]
        private RectTransform statusIndicator;
        /// <summary>
        /// The layout element that controls the content height.
        /// </summary>
        [SerializeField]
        private LayoutElement contentLayout;
        /// <summary>
        /// The vertical layout component childs.
        /// </summary>
        [SerializeField]
        private HorizontalOrVerticalLayoutGroup contentLayoutGroup;
        /// <summary>
        /// The container of the header (always visible) of the foldout.
        /// </summary>
        [SerializeField]
        private RectTransform headerContainer;
        /// <summary>
        /// The content (hideable) container of the foldout.
        /// </summary>
        [SerializeField]
        private RectTransform contentContainer;

        [Header("Settings")]
        /// <summary>
        /// Is the foldout start on the folded state?
        /// </summary>
        [SerializeField]
        private bool isFolded;
        /// <summary>
        /// The time in seconds that quick fold operations will take. 
        /// The time can be increased or decreased depending of the distance. 
        /// If you open a section that is very near on the fold state, 
        /// will take less than this constant time, the operation speed 
        /// will be constant not the operation time. 
        /// {(remainingHeigth / totalHeigth) * tweenTime = elapsedTime}
        /// </summary>
        [SerializeField]
        private float tweenTime;
        /// <summary>
        /// The indentation value of the content respecting the header.
        /// </summary>
        [SerializeField]
        private int indentation;
        #endregion

        #region Events
        /// <summary>
        /// Method to execute when the foldout is about to start folding.
        /// </summary>
        public FoldoutDelegate OnPrepareToFold = () => { };
        /// <summary>
        /// Method to execute when the foldout finishes the folding operation.
        /// </summary>
        public FoldoutDelegate OnFold = () => { };
        /// <summary>
        /// Method to execute when the foldout is about to start unfolding.
        /// </summary>
        public FoldoutDelegate OnPrepareToUnfold = () => { };
        /// <summary>
        /// Method to execute when the foldout is finishes the unfolding operation.
        /// </summary>
        public FoldoutDelegate OnUnfold = () => { };
        #endregion

        /// <summary>
        /// The Tween reference of the current tweening operation.
        /// </summary>
        private Sequence tweenSequence;

        #region MonoBehaviour Methods
        private void Reset()
        {
            // Default duration for a complete fold or unfold; interrupted operations take a
            // fraction of it.
            tweenTime = 0.3f;
        }

        private void OnValidate()
        {
            // Keeps the layout, indicator rotation and padding in sync while values are edited in
            // the inspector.
            RefreshComponents();
        }

        private void Awake()
        {
            toggleButton.onClick.AddListener(Toggle);
        }
        #endregion

        /// <summary>
        /// Execute a complete fold/unfold loop. 
        /// If the foldout is unfolded, it will first fold it and 
        /// then unfold with the animation or viceversa.
        /// </summary>
        [ContextMenu("Toggle")]
        public void Toggle()
        {
            // Unfold and Fold read the pre-toggle state only through their own logic, so the flag
            // is flipped after starting the tween, not when it finishes.
            if (isFolded)
            {
                Unfold();
            }
            else
            {
                Fold();
            }
            isFolded = !isFolded;
        }

        /// <summary>
        /// Get the height of the folded foldout (the header height).
        /// </summary>
        /// <returns>The height in unity units.</returns>
        public float GetFoldedHeight()
        {
            return headerContainer.rect.height;
        }

        /// <summary>
        /// Operation to unfold the foldout.
        /// </summary>
        private void Unfold()
        {
            OnPrepareToUnfold();
            // If a tween is still running, its elapsed share scales the new duration. For example,
            // with tweenTime 0.3 and a previous tween 40% done, the reverse takes 0.12 seconds.
            // With no running tween the full time is used.
            float elapsedPercentage = StopSequence(tweenSequence);
            float duration = tweenTime * elapsedPercentage;

            float unfoldedHeight = LayoutUtility.GetPreferredHeight(contentContainer);
            var unfoldedSize = new Vector2(contentLayout.preferredWidth, unfoldedHeight);

            // The layout group is disabled so that it does not override the tweened preferred
            // height while the animation runs.
            contentLayoutGroup.enabled = false;

            tweenSequence = DOTween.Sequence()
                .Join(contentLayout.DOPreferredSize(unfoldedSize, duration).SetEase(Ease.OutQuint))
                .Join(statusIndicator.DOLocalRotate(new Vector3(0, 0, -90), duration).SetEase(Ease.OutQuint))
                .OnComplete(() =>
                {
                    contentLayoutGroup.enabled = true;
                    // A preferred height of -1 hands sizing back to the layout group, so content
                    // added after unfolding still resizes the section.
                    contentLayout.preferredHeight = -1;
                    OnUnfold();
                });
        }

        /// <summary>
        /// Operation to fold the foldout header.
        /// </summary>
        private void Fold()
        {
            OnPrepareToFold();
            float elapsedPercentage = StopSequence(tweenSequence);
            float duration = tweenTime * elapsedPercentage;

            // The current content height is written first, giving the tween a concrete start value
            // instead of -1.
            contentLayout.preferredHeight = LayoutUtility.GetPreferredHeight(contentContainer);
            var foldedSize = new Vector2(contentLayout.preferredWidth, 0);

            // The layout group stays disabled after folding, so the content remains clipped at
            // zero height until the next unfold.
            contentLayoutGroup.enabled = false;

            tweenSequence = DOTween.Sequence()
                .Join(contentLayout.DOPreferredSize(foldedSize, duration).SetEase(Ease.OutQuint))
                .Join(statusIndicator.DOLocalRotate(new Vector3(0, 0, 0), duration).SetEase(Ease.OutQuint))
                .OnComplete(() =>
                {
                    OnFold();
                });
        }

        /// <summary>
        /// Consistently update the components to reflect this script settings.
        /// </summary>
        private void RefreshComponents()
        {
            // Null checks let this run from OnValidate before the references are assigned.
            if (contentLayout != null && contentLayoutGroup != null)
            {
                if (isFolded)
                {
                    contentLayoutGroup.enabled = false;
                    contentLayout.preferredHeight = 0;
                }
                else
                {
                    contentLayoutGroup.enabled = true;
                    contentLayout.preferredHeight = -1;
                }
            }
            if (statusIndicator != null)
            {
                if (isFolded)
                {
                    statusIndicator.localEulerAngles = Vector3.zero;
                }
                else
                {
                    statusIndicator.localEulerAngles = new Vector3(0, 0, -90);
                }
            }
            if (contentLayoutGroup != null)
            {
                contentLayoutGroup.padding.left = indentation;
                // Changing the padding does not relayout by itself, so a rebuild is requested.
                LayoutRebuilder.MarkLayoutForRebuild(contentLayoutGroup.transform as RectTransform);
            }
        }

        /// <summary>
        /// Abort a sequence. No callbacks will be called after the sequence's 
        /// elapsed percentage calc when aborting. The remaining sequence is calculted as 
        /// 1 - sequence.ElapsedPercentage()
        /// </summary>
        /// <param name="sequence"></param>
        /// <returns>The elapsed % of the operation before stopping.</returns>
        private float StopSequence(Sequence sequence)
        {
            float elapsedPercentage = 1.0f;
            // A sequence that is finished or missing counts as fully elapsed (1), which gives the
            // next operation its full duration.
            if (sequence != null && sequence.IsPlaying())
            {
                elapsedPercentage = sequence.ElapsedPercentage(true);
                // The sequence is killed without completing, so its OnComplete callback, including
                // OnFold or OnUnfold, never runs for the aborted operation.
                sequence.Kill();
            }
            return elapsedPercentage;
        }
    }
}
