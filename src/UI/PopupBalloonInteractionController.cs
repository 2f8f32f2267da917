/*
 * Hides a popup balloon once the pointer has left both the balloon and its target. Initialize adds
 * an InteractionNotifier to each, plus a clear Image where none existed. Every exit sets a hide
 * flag and starts a check one frame later, which an enter on either object cancels. No hide
 * happens while the content reports lost focus. When the balloon raises OnPopupHidden, the added
 * components and listeners are removed and the references dropped.
 */
using CardCreator.Utils;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace CardCreator.UI
{
    public class PopupBalloonInteractionController
    {
        private PopupBalloon popup;
        private RectTransform target;
        private IPopupContent content;

        private InteractionNotifier popupNotifier;
        private InteractionNotifier targetNotifier;

        /// <summary>
        /// These flags record whether an Image was added, so teardown removes only the images this
        /// class created.
        /// </summary>
        private bool removePopupImage;
        private bool removeTargetImage;
        private bool hidePopup;
        private bool contentHasFocus;

        public void Initialize(PopupBalloon popup, RectTransform target, IPopupContent content)
        {
            this.popup = popup;
            this.target = target;
            this.content = content;

            popup.OnPopupHidden.AddListener(OnPopupHidden);

            popupNotifier = SetupInteractionHandling(popup.gameObject, out removePopupImage);
            targetNotifier = SetupInteractionHandling(target.gameObject, out removeTargetImage);

            // An enter on either object cancels a pending hide; an exit from either object
            // schedules one.
            targetNotifier.OnPointerEnterTransform.AddListener(OnPointerEnterTarget);
            targetNotifier.OnPointerExitTransform.AddListener(OnPointerExitsTarget);
            popupNotifier.OnPointerEnterTransform.AddListener(OnPointerEnterPopup);
            popupNotifier.OnPointerExitTransform.AddListener(OnPointerExitsPopup);

            content.OnContentLosesFocus.AddListener(OnContentLosesFocus);
            content.OnContentRegainsFocus.AddListener(OnContentRegainsFocus);

            // Focus is assumed until the content reports otherwise.
            contentHasFocus = true;
        }

        private void OnPointerEnterTarget(UnityEngine.EventSystems.PointerEventData eventData)
        {
            hidePopup = false;
        }

        private void OnPointerExitsTarget(UnityEngine.EventSystems.PointerEventData eventData)
        {
            hidePopup = true;
            // Moving from the target onto the balloon fires this exit and the balloon's enter in
            // the same frame. The one-frame wait lets that enter clear hidePopup before the check
            // runs.
            popup.StartCoroutine(WaitToHide());
        }

        private void OnPointerEnterPopup(UnityEngine.EventSystems.PointerEventData eventData)
        {
            hidePopup = false;
        }

        private void OnPointerExitsPopup(UnityEngine.EventSystems.PointerEventData eventData)
        {
            hidePopup = true;
            popup.StartCoroutine(WaitToHide());
        }

        private void OnContentLosesFocus()
        {
            contentHasFocus = false;
        }

        private void OnContentRegainsFocus()
        {
            contentHasFocus = true;
        }

        private void OnPopupHidden(PopupBalloon popup)
        {
            popup.OnPopupHidden.RemoveListener(OnPopupHidden);

            GameObject.Destroy(popup.GetComponent<InteractionNotifier>());
            GameObject.Destroy(target.GetComponent<InteractionNotifier>());

            // only remove the image if it wasn't there before initialization.
            if (removePopupImage)
                GameObject.Destroy(popup.GetComponent<Image>());
            if (removeTargetImage)
                GameObject.Destroy(target.GetComponent<Image>());

            content.OnContentLosesFocus.RemoveListener(OnContentLosesFocus);
            content.OnContentRegainsFocus.RemoveListener(OnContentRegainsFocus);

            popup.StopCoroutine(WaitToHide());
            popup = null;
            target = null;
            content = null;
        }

        private IEnumerator WaitToHide()
        {
            yield return null;

            // popup is null once teardown has run, so a check still pending after the popup hid
            // does nothing.
            if (hidePopup && contentHasFocus && popup != null)
            {
                popup.Hide();
            }
        }

        private InteractionNotifier SetupInteractionHandling(GameObject go, out bool imageAdded)
        {
            InteractionNotifier notifier = go.AddComponent<InteractionNotifier>();
            //add the image only if there was no other interactive component, which should imply a color invisible anyway.
            if (go.GetComponent<Image>() == null)
            {
                imageAdded = true;
                // A fully transparent Image still receives raycasts, so the object gets pointer
                // events with no visible change.
                go.AddComponent<Image>().color = Color.clear;
            }
            else // otherwise the image, if there, should be of interest.
            {
                imageAdded = false;
            }

            return notifier;
        }
    }
}
