// Stand-in for the MaterialUI asset: ProgressIndicator (the bar of a linear progress dialog) and
// CircularProgressIndicator (the spinner). They keep their progress, 0 to 1; Show and Hide
// activate and deactivate the object.
using UnityEngine;

namespace MaterialUI
{
    public class ProgressIndicator : MonoBehaviour
    {
        [SerializeField]
        private float m_CurrentProgress;

        /// <summary>The progress last set, 0 to 1 (stand-in reading for tests).</summary>
        public float currentProgress
        {
            get { return m_CurrentProgress; }
        }

        /// <summary>Sets the progress (clamped to 0..1). Animation has nothing to draw here, so it is set at once.</summary>
        public void SetProgress(float progress, bool animated = true)
        {
            m_CurrentProgress = Mathf.Clamp01(progress);
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }

    public class CircularProgressIndicator : ProgressIndicator
    {
    }
}
