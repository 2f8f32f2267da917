/*
 * Event reporting a change in whether a project save is pending, carrying the new flag.
 */
namespace CardCreator.Events
{
    public class ProjectManagerOnSavePendingChangedEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 2232576311u;
        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "Project Manager On Save Pending Changed Event"; } }

        /// <summary>
        /// True means a save is pending and false means none is; the copy keeps the same flag.
        /// </summary>
        public bool SavePending { get; private set; }

        public ProjectManagerOnSavePendingChangedEvent(bool savePending)
        {
            SavePending = savePending;
        }

        protected override BaseEventData CopySpecificData()
        {
            return new ProjectManagerOnSavePendingChangedEvent(SavePending);
        }
    }
}
