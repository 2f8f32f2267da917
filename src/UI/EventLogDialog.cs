/*
 * Shows the events held by EventLogManager as a list, or a placeholder text when there are none,
 * and closes on OK after running the caller's callback. Awake resolves the manager and wires the
 * button, so Initialize can rely on both.
 */
using System;
using Atto;
using CardCreator.Logic;
using MaterialUI;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace CardCreator.UI
{
    public class EventLogDialog : StackableDialog
    {
        [SerializeField] private EventListController eventListController;
        [SerializeField] private MaterialButton affirmativeButton;
        [SerializeField] private Text emptyText;
        
        private EventLogManager eventLogManager;

        private Action onAffirmativeClicked;

        private void Awake()
        {
            eventLogManager = Core.Get<EventLogManager>();
            
            SubscribeListeners();
        }

        public void Initialize(Action onAffirmativeClicked)
        {
            this.onAffirmativeClicked = onAffirmativeClicked;

            // An empty log shows only the placeholder and builds no slots.
            if (eventLogManager.Events.Count == 0)
            {
                emptyText.gameObject.SetActive(true);
                return;
            }
            
            emptyText.gameObject.SetActive(false);
            eventListController.Initialize(eventLogManager.Events);
        }

        private void SubscribeListeners()
        {
            affirmativeButton.buttonObject.onClick.AddListener(OnOkButtonClicked);
        }
        
        private void OnOkButtonClicked()
        {
            // The callback runs before Hide; a null callback is skipped.
            onAffirmativeClicked.InvokeIfNotNull();
            Hide();
        }
    }
}
