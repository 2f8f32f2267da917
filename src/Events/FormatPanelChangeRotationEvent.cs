/*
 * Event payload for changing a panel's rotation within a card format, carrying the format, the
 * panel and the PanelRotationType before and after the change.
 */
using CardCreator.Models;

namespace CardCreator.Events
{
    public class FormatPanelChangeRotationEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 1005110608u;
        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "Format Panel Change Rotation Event"; } }

        public CardFormat Format { get; private set; }
        public FormatPanel Panel { get; private set; }
        public PanelRotationType LastRotation { get; private set; }
        public PanelRotationType Rotation { get; private set; }

        /// <summary>
        /// Takes the previous rotation before the new one; both share one type, so a swapped call
        /// still compiles.
        /// </summary>
        public FormatPanelChangeRotationEvent(CardFormat format, FormatPanel panel, PanelRotationType lastRotation, PanelRotationType rotation)
        {
            Format = format;
            Panel = panel;
            LastRotation = lastRotation;
            Rotation = rotation;
        }

        protected override BaseEventData CopySpecificData()
        {
            return new FormatPanelChangeRotationEvent(Format, Panel, LastRotation, Rotation);
        }
    }
}
