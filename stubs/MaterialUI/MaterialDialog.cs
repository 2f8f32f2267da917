// Stand-in for the MaterialUI asset: MaterialDialog, the base of every dialog, and the
// DialogAnimator that shows and hides it. Nothing is drawn here, so an animation is one frame
// long: Show activates the dialog at once and runs callbackShowAnimationOver on the next frame;
// Hide deactivates it at once and, on the next frame, runs callbackHideAnimationOver and then
// destroys the dialog when destroyOnHide. (The project relies on that order: it hides a dialog
// and only then stores the result that the hide callback reads.)
using System;
using System.Collections;
using UnityEngine;

namespace MaterialUI
{
    /// <summary>Shows and hides a dialog; while the dialog is shown a background object lies right under it.</summary>
    public class DialogAnimator
    {
        private readonly MaterialDialog m_Dialog;
        private GameObject m_Background;

        internal DialogAnimator(MaterialDialog dialog)
        {
            m_Dialog = dialog;
        }

        /// <summary>The background behind the dialog, made on Show and removed on Hide.</summary>
        public GameObject background
        {
            get { return m_Background; }
        }

        internal void AnimateShow(Action onAnimationOver)
        {
            if (m_Background == null)
            {
                Transform dialogTransform = m_Dialog.transform;
                m_Background = UIFactory.CreateObject("DialogBackground", dialogTransform.parent);
                if (dialogTransform.parent != null)
                {
                    m_Background.transform.SetSiblingIndex(dialogTransform.GetSiblingIndex());
                }
            }

            DialogAnimationRunner.RunNextFrame(onAnimationOver);
        }

        internal void AnimateHide(Action onAnimationOver)
        {
            if (m_Background != null)
            {
                m_Background.SetActive(false);
                UnityEngine.Object.Destroy(m_Background);
                m_Background = null;
            }

            DialogAnimationRunner.RunNextFrame(onAnimationOver);
        }
    }

    /// <summary>Runs the end of dialog animations on the next frame, from the dialog root object.</summary>
    internal sealed class DialogAnimationRunner : MonoBehaviour
    {
        public static void RunNextFrame(Action action)
        {
            DialogAnimationRunner runner = DialogManager.Root.gameObject.GetAddComponent<DialogAnimationRunner>();
            runner.StartCoroutine(AfterOneFrame(action));
        }

        private static IEnumerator AfterOneFrame(Action action)
        {
            yield return null;
            action();
        }
    }

    public class MaterialDialog : MonoBehaviour
    {
        [SerializeField]
        private bool m_DestroyOnHide = true;

        private CanvasGroup m_CanvasGroup;
        private DialogAnimator m_DialogAnimator;
        private bool m_IsModal;
        private bool m_IsShown;
        private int m_AnimationCount;

        /// <summary>Runs once the dialog has been shown (on the frame after Show).</summary>
        public Action callbackShowAnimationOver;

        /// <summary>Runs once the dialog has been hidden (on the frame after Hide).</summary>
        public Action callbackHideAnimationOver;

        /// <summary>Whether the dialog is destroyed once hidden (otherwise it is only deactivated).</summary>
        public bool destroyOnHide
        {
            get { return m_DestroyOnHide; }
            set { m_DestroyOnHide = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        public CanvasGroup canvasGroup
        {
            get
            {
                if (m_CanvasGroup == null)
                {
                    m_CanvasGroup = gameObject.GetAddComponent<CanvasGroup>();
                }

                return m_CanvasGroup;
            }
        }

        public DialogAnimator dialogAnimator
        {
            get
            {
                if (m_DialogAnimator == null)
                {
                    m_DialogAnimator = new DialogAnimator(this);
                }

                return m_DialogAnimator;
            }
        }

        /// <summary>Whether a click on the background leaves the dialog open.</summary>
        internal bool isModal
        {
            get { return m_IsModal; }
            set { m_IsModal = value; }
        }

        /// <summary>Readies the dialog's own parts (its CanvasGroup and animator).</summary>
        public void Initialize()
        {
            _ = canvasGroup;
            _ = dialogAnimator;
        }

        /// <summary>Activates the dialog and writes it to the log; callbackShowAnimationOver runs on the next frame.</summary>
        public void Show()
        {
            Initialize();
            gameObject.SetActive(true);
            canvasGroup.alpha = 1f;
            canvasGroup.interactable = true;
            canvasGroup.blocksRaycasts = true;
            m_IsShown = true;

            string description = DescribeForLog();
            if (description != null)
            {
                Debug.Log(description);
            }

            int animation = ++m_AnimationCount;
            dialogAnimator.AnimateShow(() =>
            {
                if (this != null && m_IsShown && animation == m_AnimationCount)
                {
                    callbackShowAnimationOver.InvokeIfNotNull();
                }
            });
        }

        /// <summary>Shows the dialog so that a background click doesn't close it.</summary>
        public void ShowModal()
        {
            m_IsModal = true;
            Show();
        }

        /// <summary>
        /// Deactivates the dialog; on the next frame callbackHideAnimationOver runs and the dialog
        /// is destroyed when destroyOnHide. A dialog that is not shown stays as it is.
        /// </summary>
        public virtual void Hide()
        {
            if (!m_IsShown)
            {
                return;
            }

            m_IsShown = false;
            canvasGroup.interactable = false;
            canvasGroup.blocksRaycasts = false;
            gameObject.SetActive(false);

            int animation = ++m_AnimationCount;
            dialogAnimator.AnimateHide(() =>
            {
                if (this == null || m_IsShown || animation != m_AnimationCount)
                {
                    return;
                }

                callbackHideAnimationOver.InvokeIfNotNull();
                if (m_DestroyOnHide && !m_IsShown)
                {
                    Destroy(gameObject);
                }
            });
        }

        /// <summary>A click on the background hides the dialog unless it is modal.</summary>
        public virtual void OnBackgroundClick()
        {
            if (!m_IsModal)
            {
                Hide();
            }
        }

        /// <summary>What Show writes to the log; null writes nothing.</summary>
        internal virtual string DescribeForLog()
        {
            return null;
        }
    }
}
