/*
 * Event signalling that the code replacement entries are cleared; it carries no data, so copying
 * just creates a fresh empty instance.
 */
namespace CardCreator.Events
{
    public class CodeReplacementClearEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 2141514423u;
        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "Code Replacement Clear Event"; } }

        protected override BaseEventData CopySpecificData()
        {
            return new CodeReplacementClearEvent();
        }
    }
}
