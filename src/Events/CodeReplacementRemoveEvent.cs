/*
 * Event payload announcing that a code replacement entry was removed, carrying the removed entry
 * as its only data.
 */
using CardCreator.Logic;

namespace CardCreator.Events
{
    public class CodeReplacementRemoveEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 4198096887u;
        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "Code Replacement Remove Event"; } }

        public CodeReplacementEntry CodeReplacer { get; private set; }

        public CodeReplacementRemoveEvent(CodeReplacementEntry codeReplacer)
        {
            CodeReplacer = codeReplacer;
        }

        protected override BaseEventData CopySpecificData()
        {
            // The copy holds the same entry reference, not a clone of the entry.
            return new CodeReplacementRemoveEvent(CodeReplacer);
        }
    }
}
