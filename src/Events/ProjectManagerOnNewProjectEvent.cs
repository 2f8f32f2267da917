/*
 * Event signalling a new project in the project manager; it carries no data, and its copy is a
 * fresh instance from the parameterless constructor.
 */
namespace CardCreator.Events
{
    public class ProjectManagerOnNewProjectEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 3050621611u;
        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "Project Manager On Load Event"; } }

        public ProjectManagerOnNewProjectEvent() { }

        protected override BaseEventData CopySpecificData()
        {
            return new ProjectManagerOnNewProjectEvent();
        }
    }
}
