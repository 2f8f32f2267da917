/*
 * Reference dialog listing every code replacement known to CodeReplacementManager, one row per
 * entry with its code and description in the manager's order. OK runs the caller's callback, if
 * set, and hides the dialog. Awake resolves the manager and wires the button before Initialize
 * fills the list.
 */
using System;
using System.Collections.Generic;
using Atto;
using CardCreator.Logic;
using MaterialUI;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace CardCreator.UI
{
    public class SpecialVariablesDialog : MaterialDialog
    {
        [Header("Prefabs")]
        [SerializeField] private CodeEntryController entryPrefab;
        
        [Header("References")]
        [SerializeField] private RectTransform entriesContainer;
        [SerializeField] private MaterialButton affirmativeButton;

        private CodeReplacementManager replacementManager;
        
        private Action onAffirmativeClicked;

        private void Awake()
        {
            replacementManager = Core.Get<CodeReplacementManager>();
            
            SubscribeListeners();
        }
        
        public void Initialize(Action onAffirmativeClicked)
        {
            this.onAffirmativeClicked = onAffirmativeClicked;

            List<CodeReplacementEntry> entries = replacementManager.GetAllReplacers();
            for (int i = 0; i < entries.Count; i++)
            {
                AddEntry(entries[i].Code, entries[i].Description);
            }
        }

        private void AddEntry(string code, string description)
        {

            CodeEntryController entry = Instantiate(entryPrefab);
            // The row is parented after creation with worldPositionStays false so it takes the
            // container's layout.
            entry.transform.SetParent(entriesContainer, false);
            entry.Initialize(code, description);
        }

        private void OnOkButtonClicked()
        {
            onAffirmativeClicked.InvokeIfNotNull();
            Hide();
        }

        private void SubscribeListeners()
        {
            affirmativeButton.buttonObject.onClick.AddListener(OnOkButtonClicked);
        }
    }
}
