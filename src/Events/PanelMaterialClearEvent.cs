/*
 * Event signalling that the panel materials are cleared; it carries no data, so copying just makes
 * a new empty instance.
 */
namespace CardCreator.Events
{
    public class PanelMaterialClearEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 1324423077u;
        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "Panel Material Clear Event"; } }

        protected override BaseEventData CopySpecificData()
        {
            return new PanelMaterialClearEvent();
        }
    }
}
