/*
 * Event payload for changing the code of a code replacement entry, carrying the entry plus the
 * code before and after the change so a listener gets both values.
 */
using CardCreator.Logic;

namespace CardCreator.Events
{
    public class CodeReplacementRenameEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 3960566619u;
        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "Code Replacement Rename Event"; } }

        public CodeReplacementEntry CodeReplacer { get; private set; }
        /// <summary>
        /// Code value before the change; the constructor takes it before the new code, and both are
        /// strings.
        /// </summary>
        public string LastCode { get; private set; }
        public string NewCode { get; private set; }

        public CodeReplacementRenameEvent(CodeReplacementEntry codeReplacer, string lastCode, string newCode)
        {
            CodeReplacer = codeReplacer;
            LastCode = lastCode;
            NewCode = newCode;
        }

        protected override BaseEventData CopySpecificData()
        {
            return new CodeReplacementRenameEvent(CodeReplacer, LastCode, NewCode);
        }
    }
}
