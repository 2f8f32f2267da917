// Stand-in for the MaterialUI asset: MaterialScreen (one screen, with its index) and ScreenView,
// which shows one of its screens at a time. The transition has nothing to draw here, so
// Transition activates the screen with that index, deactivates the other screens, and raises
// onScreenBeginTransition then onScreenEndTransition with the index.
using UnityEngine;
using UnityEngine.Events;

namespace MaterialUI
{
    public class MaterialScreen : MonoBehaviour
    {
        [SerializeField]
        private int m_ScreenIndex = 0;

        public int screenIndex
        {
            get { return m_ScreenIndex; }
        }
    }

    public class ScreenView : MonoBehaviour
    {
        [SerializeField]
        private UnityEvent<int> m_OnScreenBeginTransition = new UnityEvent<int>();

        [SerializeField]
        private UnityEvent<int> m_OnScreenEndTransition = new UnityEvent<int>();

        public UnityEvent<int> onScreenBeginTransition
        {
            get { return m_OnScreenBeginTransition; }
        }

        public UnityEvent<int> onScreenEndTransition
        {
            get { return m_OnScreenEndTransition; }
        }

        public void Transition(int screenIndex)
        {
            m_OnScreenBeginTransition.Invoke(screenIndex);
            foreach (MaterialScreen screen in GetComponentsInChildren<MaterialScreen>(true))
            {
                screen.gameObject.SetActive(screen.screenIndex == screenIndex);
            }

            m_OnScreenEndTransition.Invoke(screenIndex);
        }
    }
}
