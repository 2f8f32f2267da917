// Stand-in for the MaterialUI asset: ProgressIndicator (the bar of a linear progress dialog) and
// CircularProgressIndicator (the spinner). Nothing draws them here; Show and Hide activate and
// deactivate the object.
using UnityEngine;

namespace MaterialUI
{
    public class ProgressIndicator : MonoBehaviour
    {
        /// <summary>Nothing draws the bar here, so the progress is not kept.</summary>
        public void SetProgress(float progress, bool animated = true)
        {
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
