/*
 * Event payload announcing that a code replacement entry was added, carrying only that entry.
 */
using CardCreator.Logic;

namespace CardCreator.Events
{
    public class CodeReplacementAddEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 2897200038u;
        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "Code Replacement Add Event"; } }

        public CodeReplacementEntry CodeReplacer { get; private set; }

        public CodeReplacementAddEvent(CodeReplacementEntry codeReplacer)
        {
            CodeReplacer = codeReplacer;
        }

        protected override BaseEventData CopySpecificData()
        {
            // The copy shares the same entry object; only the event wrapper is new.
            return new CodeReplacementAddEvent(CodeReplacer);
        }
    }
}
