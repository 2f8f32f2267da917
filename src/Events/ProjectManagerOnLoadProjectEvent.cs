/*
 * Event signalling a project load in the project manager; it carries no data, so copying creates a
 * new empty instance through the explicit parameterless constructor.
 */
namespace CardCreator.Events
{
    public class ProjectManagerOnLoadProjectEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 3050586183u;
        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "Project Manager On Load Event"; } }

        public ProjectManagerOnLoadProjectEvent() { }

        protected override BaseEventData CopySpecificData()
        {
            return new ProjectManagerOnLoadProjectEvent();
        }
    }
}
