/*
 * Event payload for merging panels on one side of a card format, carrying the panel that stays and
 * the array of panels that were removed.
 */
using CardCreator.Models;

namespace CardCreator.Events
{
    public class PanelMergeEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 495656857u;
        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "Panel Merge Event"; } }

        public CardFormat CardFormat { get; private set; }
        public CardSide CardSide { get; private set; }
        public FormatPanel RemainingPanel { get; private set; }
        /// <summary>
        /// The array is stored as given, and the copy passes the same array, so a later change to
        /// its elements shows through the original and every copy.
        /// </summary>
        public FormatPanel[] RemovedPanels { get; private set; }

        public PanelMergeEvent(CardFormat cardFormat, CardSide cardSide, FormatPanel remainingPanel, FormatPanel[] removedPanels)
        {
            CardFormat = cardFormat;
            CardSide = cardSide;
            RemainingPanel = remainingPanel;
            RemovedPanels = removedPanels;
        }

        protected override BaseEventData CopySpecificData()
        {
            return new PanelMergeEvent(CardFormat, CardSide, RemainingPanel, RemovedPanels);
        }
    }
}
