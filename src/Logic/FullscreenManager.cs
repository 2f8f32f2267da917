/*
 * Switches between a 1920x1080 fullscreen mode and a 480-pixel-high window, with F11 bound to the
 * toggle when the manager is constructed.
 */
using UnityEngine;

namespace CardCreator.Logic
{
    public class FullscreenManager : Manager
    {
        public bool IsFullScreen => Screen.fullScreen;
        /// <summary>
        /// 1.7777778 is 16:9, so the windowed width is 480 * 1.7777778 = 853.33, truncated to 853
        /// pixels.
        /// </summary>
        private float preferredAspect = 1.7777778f;

        public FullscreenManager()
        {
            Atto.Core.Get<InputManager>().AddInputListener(ToggleFullscreen, KeyCode.F11);
        }

        public void ToggleFullscreen()
        {
            if (IsFullScreen)
            {
                Screen.SetResolution((int)(480 * preferredAspect), 480, false);
            }
            else
            {
                Screen.SetResolution(1920, 1080, true);
            }
        }
    }
}
