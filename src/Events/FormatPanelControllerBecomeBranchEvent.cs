/*
 * Event carrying a single FormatPanelController under the become-branch id. The become-leaf event
 * holds the same field under a different id.
 */
using CardCreator.UI;

namespace CardCreator.Events
{
    public class FormatPanelControllerBecomeBranchEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 2382226229u;

        public override uint EventType => EVENT_TYPE;
        public override string Name => "Format Panel Controller Become Branch Event";

        public FormatPanelController PanelController { get; private set; }

        public FormatPanelControllerBecomeBranchEvent(FormatPanelController panelController)
        {
            PanelController = panelController;
        }

        /// <summary>
        /// The copy holds the same controller value, and no new controller is made.
        /// </summary>
        protected override BaseEventData CopySpecificData()
        {
            return new FormatPanelControllerBecomeBranchEvent(PanelController);
        }
    }
}
