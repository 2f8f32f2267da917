// Stand-in for the MaterialUI asset: ToastManager, which shows a short message. There is no
// screen here, so the message goes to the log.
using UnityEngine;

namespace MaterialUI
{
    public static class ToastManager
    {
        public static void Show(string content, Transform canvasHierarchy)
        {
            Debug.Log("[Toast] " + content);
        }
    }
}
