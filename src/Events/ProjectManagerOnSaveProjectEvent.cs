/*
 * Event signalling a project save in the project manager; it holds no data, so its copy is simply
 * a new instance from the parameterless constructor.
 */
namespace CardCreator.Events
{
    public class ProjectManagerOnSaveProjectEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 2442642469u;
        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "Project Manager On Save Event"; } }

        public ProjectManagerOnSaveProjectEvent() { }

        protected override BaseEventData CopySpecificData()
        {
            return new ProjectManagerOnSaveProjectEvent();
        }
    }
}
