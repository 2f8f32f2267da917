/*
 * Event payload for the project manager adding a card format, carrying the format and an integer
 * index that travels with it unchanged.
 */
using System;
using CardCreator.Logic;
using CardCreator.Models;

namespace CardCreator.Events
{
    public class ProjectManagerNewFormatEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 3300214198u;
        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "Project Manager New Format Event"; } }
        public CardFormat Format { get; private set; }
        /// <summary>
        /// Stored exactly as passed, and the copy keeps the same value.
        /// </summary>
        public int Index { get; private set; }

        public ProjectManagerNewFormatEvent(CardFormat format, int index)
        {
            Format = format;
            Index = index;
        }

        protected override BaseEventData CopySpecificData()
        {
            return new ProjectManagerNewFormatEvent(Format, Index);
        }
    }
}
