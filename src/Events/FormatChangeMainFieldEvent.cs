using System;
using CardCreator.Models;

namespace CardCreator.Events {
    /// <summary>
    /// Panels are referenced by Guid rather than by object. Either Guid may be empty if no panel
    /// was chosen.
    /// </summary>
    public class FormatChangeMainFieldEvent : BaseEventData {
		public static readonly uint EVENT_TYPE = 305339193;

        public override uint EventType { get { return EVENT_TYPE; }}
        public override string Name { get { return "Format Change Main Field Event"; }}

        public CardFormat Format { get; private set; }
        public Guid PreviousPanelId { get; private set; }
        public Guid PanelId { get; private set; }

        public FormatChangeMainFieldEvent(CardFormat format, Guid previousPanelId, Guid panelId) {
            Format = format;
            PreviousPanelId = previousPanelId;
            PanelId = panelId;
        }

        protected override BaseEventData CopySpecificData() {
            return new FormatChangeMainFieldEvent(Format, PreviousPanelId, PanelId);
        }
    }
}
