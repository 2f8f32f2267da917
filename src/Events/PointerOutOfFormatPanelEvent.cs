/*
 * Event naming only the FormatPanelController involved. Unlike the enter and over events, it
 * carries no position or pointer data.
 */
using CardCreator.UI;

namespace CardCreator.Events
{
    public class PointerOutOfFormatPanelEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 1876135143u;

        public override uint EventType => EVENT_TYPE;
        public override string Name => "Pointer Out Of Format Panel Event";

        public FormatPanelController PanelController { get; private set; }

        public PointerOutOfFormatPanelEvent(FormatPanelController panelController)
        {
            PanelController = panelController;
        }

        /// <summary>
        /// The copy holds the same controller value and nothing else.
        /// </summary>
        protected override BaseEventData CopySpecificData()
        {
            return new PointerOutOfFormatPanelEvent(PanelController);
        }
    }
}
