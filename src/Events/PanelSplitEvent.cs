/*
 * Event payload for splitting a panel on one side of a card format, carrying the original panel
 * and the two panels that result from the split.
 */
using CardCreator.Models;

namespace CardCreator.Events
{
    public class PanelSplitEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 2388925827u;
        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "Panel Split Event"; } }

        public CardFormat CardFormat { get; private set; }
        public CardSide CardSide { get; private set; }
        public FormatPanel SplittedPanel { get; private set; }
        public FormatPanel FirstPanel { get; private set; }
        public FormatPanel SecondPanel{ get; private set; }

        /// <summary>
        /// Three FormatPanel arguments follow the side in a fixed order: the split panel, then the
        /// first result, then the second; they share one type, so a mix-up still compiles.
        /// </summary>
        public PanelSplitEvent(CardFormat cardFormat, CardSide cardSide, FormatPanel splittedPanel,
            FormatPanel firstPanel, FormatPanel secondPanel)
        {
            CardFormat = cardFormat;
            CardSide = cardSide;
            SplittedPanel = splittedPanel;
            FirstPanel = firstPanel;
            SecondPanel = secondPanel;
        }

        protected override BaseEventData CopySpecificData()
        {
            return new PanelSplitEvent(CardFormat, CardSide, SplittedPanel, FirstPanel, SecondPanel);
        }
    }
}
