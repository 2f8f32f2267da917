/*
 * Event signalling that the inline graphics are cleared; it carries no data, so copying just makes
 * a new empty instance.
 */
namespace CardCreator.Events
{
    public class InlineGraphicsClearEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 594406073u;
        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "Inline Graphics Clear Event"; } }

        protected override BaseEventData CopySpecificData()
        {
            return new InlineGraphicsClearEvent();
        }
    }
}
