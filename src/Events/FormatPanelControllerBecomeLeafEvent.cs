/*
 * Event carrying a single FormatPanelController under the become-leaf id. The become-branch event
 * holds the same field under a different id.
 */
using CardCreator.UI;

namespace CardCreator.Events
{
    public class FormatPanelControllerBecomeLeafEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 1643072491u;

        public override uint EventType => EVENT_TYPE;
        public override string Name => "Format Panel Controller Become Leaf Event";

        public FormatPanelController PanelController { get; private set; }

        public FormatPanelControllerBecomeLeafEvent(FormatPanelController panelController)
        {
            PanelController = panelController;
        }

        /// <summary>
        /// The copy holds the same controller value, and no new controller is made.
        /// </summary>
        protected override BaseEventData CopySpecificData()
        {
            return new FormatPanelControllerBecomeLeafEvent(PanelController);
        }
    }
}
