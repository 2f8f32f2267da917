// Stand-in for the MaterialUI asset: SnackbarManager, which shows a message with an action
// link. There is no screen here, so the message and the link's text go to the log; nobody
// clicks, so the action does not run.
using System;
using UnityEngine;

namespace MaterialUI
{
    public static class SnackbarManager
    {
        public static void Show(string content, string actionName, Action onActionButtonClicked)
        {
            Show(content, 0f, actionName, onActionButtonClicked);
        }

        public static void Show(string content, float duration, string actionName, Action onActionButtonClicked)
        {
            string action = string.IsNullOrEmpty(actionName) ? "" : " [" + actionName + "]";
            Debug.Log("[Snackbar] " + content + action);
        }
    }
}
