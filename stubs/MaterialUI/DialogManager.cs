// Stand-in for the MaterialUI asset: DialogManager, which makes dialogs. Alerts, prompts and
// progress dialogs are built in code (a GameObject with a DialogAlert / DialogPrompt /
// DialogProgress) under one dialog root object, and Show writes their title and body to the
// log; a test finds an open one with Object.FindObjectOfType<DialogAlert>() and presses its
// buttons (the hide callbacks then run on the next frame). Custom dialogs come from
// prefabs under Resources, as in MaterialUI; prefabs are scene data and are not written here,
// so a missing prefab gives null.
using System;
using UnityEngine;

namespace MaterialUI
{
    public static class DialogManager
    {
        private static GameObject s_Root;

        /// <summary>The object the dialogs are made under.</summary>
        internal static Transform Root
        {
            get
            {
                if (s_Root == null)
                {
                    s_Root = UIFactory.CreateObject("DialogManager", null);
                }

                return s_Root.transform;
            }
        }

        /// <summary>Shows an alert; the dismissive button appears when it has a text or a callback.</summary>
        public static DialogAlert ShowAlert(string bodyText, Action onAffirmativeButtonClicked, string affirmativeButtonText,
            string titleText, ImageData icon = null, Action onDismissiveButtonClicked = null, string dismissiveButtonText = null)
        {
            DialogAlert dialog = Create<DialogAlert>("DialogAlert");
            dialog.Initialize(bodyText, onAffirmativeButtonClicked, affirmativeButtonText, titleText, icon,
                onDismissiveButtonClicked, dismissiveButtonText);
            dialog.Show();
            return dialog;
        }

        /// <summary>Makes a prompt, hidden until the caller initializes and shows it.</summary>
        public static DialogPrompt CreatePrompt()
        {
            DialogPrompt dialog = Create<DialogPrompt>("DialogPrompt");
            _ = dialog.firstInputField;
            _ = dialog.secondInputField;
            return Hidden(dialog);
        }

        /// <summary>Shows a modal dialog with a progress bar and the body text.</summary>
        public static DialogProgress ShowProgressLinear(string bodyText)
        {
            DialogProgress dialog = Create<DialogProgress>("DialogProgressLinear");
            dialog.Initialize(bodyText);
            dialog.ShowModal();
            return dialog;
        }

        /// <summary>Makes a dialog with a spinner, hidden until the caller initializes and shows it.</summary>
        public static DialogProgress CreateProgressCircular()
        {
            DialogProgress dialog = Create<DialogProgress>("DialogProgressCircular");
            dialog.UseCircularIndicator();
            return Hidden(dialog);
        }

        /// <summary>
        /// Instantiates the dialog prefab at the Resources path and returns its T, hidden until
        /// shown. A modal dialog stays open on a background click. A missing prefab gives null.
        /// </summary>
        public static T CreateCustomDialog<T>(string dialogPrefabPath, bool modal) where T : MaterialDialog
        {
            GameObject prefab = Resources.Load<GameObject>(dialogPrefabPath);
            if (prefab == null)
            {
                Debug.LogWarning("MaterialUI: no dialog prefab at Resources/" + dialogPrefabPath + ".");
                return null;
            }

            GameObject instance = UnityEngine.Object.Instantiate(prefab, Root, false);
            T dialog = instance.GetComponent<T>();
            if (dialog == null)
            {
                Debug.LogWarning("MaterialUI: the prefab at Resources/" + dialogPrefabPath + " has no " + typeof(T).Name + ".");
                return null;
            }

            dialog.isModal = modal;
            return Hidden(dialog);
        }

        private static T Create<T>(string name) where T : MaterialDialog
        {
            T dialog = UIFactory.CreateChild<T>(name, Root);
            dialog.Initialize();
            return dialog;
        }

        private static T Hidden<T>(T dialog) where T : MaterialDialog
        {
            dialog.gameObject.SetActive(false);
            return dialog;
        }
    }
}
