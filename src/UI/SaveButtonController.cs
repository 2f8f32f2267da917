/*
 * Colors a save icon by the project manager's SavePending flag: the color is tweened over 0.5 s
 * shortly after the object is enabled and whenever the save-pending event fires, and set instantly
 * when it is disabled. The event listener is held only while the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using MaterialUI;
using DG.Tweening;
using CardCreator.Utils;
using CardCreator.Logic;
using CardCreator.Events;

namespace CardCreator.UI
{
    public class SaveButtonController: MonoBehaviour
    {        
        [Header("Configuration")]
        public Color normalColor;
        public Color savePendingColor;

        [Header("References")]
        [SerializeField] private VectorImage icon;

        /// <summary>
        /// Each new color tween is handed to this one SafeTween rather than started on its own.
        /// </summary>
        private SafeTween colorTween = new SafeTween(SafeTween.SafeTweenPriority.New, SafeTween.SafeTweenMode.Kill);

        private ProjectManager projectManager;

        void Awake()
        {
            // Fetched in Awake so it is ready when OnEnable subscribes.
            projectManager = Atto.Core.Get<ProjectManager>();
        }

        private void OnEnable()
        {
            SubscribeListeners();
            // The 0.1 s delayed call is looked up by method name, so renaming TweenUpdateColor
            // breaks it without a compile error.
            Invoke("TweenUpdateColor", 0.1f);
        }

        private void OnDisable()
        {
            UnsubscribeListeners();
            // Sets the final color at once, with no tween.
            UpdateColor();
        }

        private void SubscribeListeners()
        { 
            projectManager.Events.AddListener(OnSavePendingChanged, ProjectManagerOnSavePendingChangedEvent.EVENT_TYPE);
        }

        private void UnsubscribeListeners()
        {
            projectManager.Events.RemoveListener(OnSavePendingChanged, ProjectManagerOnSavePendingChangedEvent.EVENT_TYPE);
        }

        private void TweenUpdateColor()
        {
            colorTween.Set(icon.DOColor(projectManager.SavePending ? savePendingColor : normalColor, 0.5f));
        }

        private void UpdateColor()
        {
            icon.color = projectManager.SavePending ? savePendingColor : normalColor;
        }

        /// <summary>
        /// The event data is ignored; the color is read from SavePending itself.
        /// </summary>
        private void OnSavePendingChanged(IEventData eventData)
        {
            TweenUpdateColor(); 
        }
    }
}
