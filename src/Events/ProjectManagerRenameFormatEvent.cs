/*
 * Event payload for renaming a card format in the project manager, carrying the format and its
 * name before and after the change.
 */
using CardCreator.Logic;
using CardCreator.Models;

namespace CardCreator.Events
{
    public class ProjectManagerRenameFormatEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 3988982204u;
        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "Project Manager Rename Format Event"; } }

        public CardFormat Format { get; private set; }
        public string LastFormatName { get; private set; }
        public string FormatName { get; private set; }

        /// <summary>
        /// The old name precedes the new name; both are strings, so swapped arguments compile but
        /// reverse the event.
        /// </summary>
        public ProjectManagerRenameFormatEvent(CardFormat format, string lastFormatName, string formatName)
        {
            Format = format;
            LastFormatName = lastFormatName;
            FormatName = formatName;
        }

        protected override BaseEventData CopySpecificData()
        {
            return new ProjectManagerRenameFormatEvent(Format, LastFormatName, FormatName);
        }
    }
}
