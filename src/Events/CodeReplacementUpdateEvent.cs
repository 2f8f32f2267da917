/*
 * Event payload for changing the replacement text of a code replacement entry, carrying the entry
 * with its replacement value before and after the change.
 */
using CardCreator.Logic;

namespace CardCreator.Events
{
    public class CodeReplacementUpdateEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 2431833740u;
        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "Code Replacement Update Event"; } }

        public CodeReplacementEntry CodeReplacer { get; private set; }
        /// <summary>
        /// The constructor takes the old value before the new one, and both are strings, so swapped
        /// arguments compile but invert the event's meaning.
        /// </summary>
        public string LastReplacement { get; private set; }
        public string NewReplacement { get; private set; }

        public CodeReplacementUpdateEvent(CodeReplacementEntry codeReplacer, string lastReplacement, string newReplacement)
        {
            CodeReplacer = codeReplacer;
            LastReplacement = lastReplacement;
            NewReplacement = newReplacement;
        }

        protected override BaseEventData CopySpecificData()
        {
            return new CodeReplacementUpdateEvent(CodeReplacer, LastReplacement, NewReplacement);
        }
    }
}
