/*
 * Keeps one list of variable names that mirrors the custom text replacements and the inline
 * graphics. The constructor subscribes to both managers' events. Each add, remove, rename or clear
 * event then updates the entries of the matching type, Text or Image, so names stay in step with
 * their sources. Initialize swaps in a caller's list, which the handlers then edit directly.
 */
using Atto;
using CardCreator.Events;
using System.Collections.Generic;
using UnityEngine;

namespace CardCreator.Logic {
	public class VariableEntry {
		public VariableType Type { get; private set; }
		public string Code { get; set; }

		public VariableEntry(VariableType type, string code) {
			Type = type;
			Code = code;
		}
	}

	public class VariablesManager : Manager {

		private CodeReplacementManager replacementManager;
		private InlineGraphicsManager graphicsManager;

		/// <summary>
		/// Variables returns this same list object, so callers see later edits, and any changes
		/// they make affect the manager.
		/// </summary>
		private List<VariableEntry> variables;
		public List<VariableEntry> Variables {
			get { return variables; }
		}

		public VariablesManager() : base(true, false) {
			replacementManager = Core.Get<CodeReplacementManager>();
			graphicsManager = Core.Get<InlineGraphicsManager>();

			variables = new List<VariableEntry>();

			SubscribeListeners();
		}

		public void Initialize(List<VariableEntry> variables) {
			this.variables = variables;
		}

		/// <summary>
		/// Matches on code only and returns the first entry of either type, or null if none
		/// matches.
		/// </summary>
		public VariableEntry GetEntry(string name) {
			return variables.Find(x => x.Code == name);
		}

		private void SubscribeListeners() {
			replacementManager.Events.AddListener(OnAddReplacementEvent, CodeReplacementAddEvent.EVENT_TYPE);
			replacementManager.Events.AddListener(OnRemoveReplacementEvent, CodeReplacementRemoveEvent.EVENT_TYPE);
			replacementManager.Events.AddListener(OnRenameReplacementEvent, CodeReplacementRenameEvent.EVENT_TYPE);
			replacementManager.Events.AddListener(OnClearReplacementsEvent, CodeReplacementClearEvent.EVENT_TYPE);

			graphicsManager.Events.AddListener(OnAddGraphicEvent, InlineGraphicsAddEvent.EVENT_TYPE);
			graphicsManager.Events.AddListener(OnRemoveGraphicEvent, InlineGraphicsRemoveEvent.EVENT_TYPE);
			graphicsManager.Events.AddListener(OnRenameGraphicEvent, InlineGraphicsRenameEvent.EVENT_TYPE);
			graphicsManager.Events.AddListener(OnClearGraphicsEvent, InlineGraphicsClearEvent.EVENT_TYPE);
		}

		private void OnAddReplacementEvent(IEventData eventData) {
			CodeReplacementAddEvent replacementEvent = eventData as CodeReplacementAddEvent;

			// Only custom replacers become variables. The add, remove and rename handlers all
			// ignore built-in ones.
			if (replacementEvent.CodeReplacer.IsCustom) {
				variables.Add(new VariableEntry(VariableType.Text, replacementEvent.CodeReplacer.Code));
			}
		}

		private void OnRemoveReplacementEvent(IEventData eventData) {
			CodeReplacementRemoveEvent replacementEvent = eventData as CodeReplacementRemoveEvent;

			if (replacementEvent.CodeReplacer.IsCustom) {
				// The entry must exist: with no match, FindIndex returns -1 and RemoveAt throws
				// ArgumentOutOfRangeException.
				int index = variables.FindIndex(x => x.Type == VariableType.Text && x.Code == replacementEvent.CodeReplacer.Code);
				variables.RemoveAt(index);
			}
		}

		private void OnRenameReplacementEvent(IEventData eventData) {
			CodeReplacementRenameEvent replacementEvent = eventData as CodeReplacementRenameEvent;

			if (replacementEvent.CodeReplacer.IsCustom) {
				// Filtering by type lets a text variable and an image variable share a name. If
				// the old name is missing, Find returns null and the assignment throws.
				variables.Find(x => x.Type == VariableType.Text && x.Code == replacementEvent.LastCode).Code = replacementEvent.NewCode;
			}
		}

		private void OnClearReplacementsEvent(IEventData eventData) {
			// Clearing replacements leaves image variables untouched, just as clearing graphics
			// leaves text ones.
			variables.RemoveAll(x => x.Type == VariableType.Text);
		}

		private void OnAddGraphicEvent(IEventData eventData) {
			InlineGraphicsAddEvent graphicEvent = eventData as InlineGraphicsAddEvent;
			variables.Add(new VariableEntry(VariableType.Image, graphicEvent.InlineGraphic.Name));
		}

		private void OnRemoveGraphicEvent(IEventData eventData) {
			InlineGraphicsRemoveEvent graphicEvent = eventData as InlineGraphicsRemoveEvent;
			int index = variables.FindIndex(x => x.Type == VariableType.Image && x.Code == graphicEvent.InlineGraphic.Name);
			variables.RemoveAt(index);
		}

		private void OnRenameGraphicEvent(IEventData eventData) {
			InlineGraphicsRenameEvent graphicEvent = eventData as InlineGraphicsRenameEvent;
			variables.Find(x => x.Type == VariableType.Image && x.Code == graphicEvent.PreviousName).Code = graphicEvent.NewName;
		}

		private void OnClearGraphicsEvent(IEventData eventData) {
			variables.RemoveAll(x => x.Type == VariableType.Image);
		}
	}
}
