/*
 * Event pairing a FormatPanelController with the FormatLayerController passed alongside it, both
 * fixed at construction.
 */
using CardCreator.UI;

namespace CardCreator.Events
{
    public class NewFormatPanelControllerEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 3765786228u;

        public override uint EventType => EVENT_TYPE;
        public override string Name => "New Format Panel Controller Event";

        public FormatLayerController LayerController { get; private set; }
        public FormatPanelController PanelController { get; private set; }

        /// <summary>
        /// The layer comes before the panel in this parameter list, the reverse of the format panel
        /// pointer events, which lead with the panel controller.
        /// </summary>
        public NewFormatPanelControllerEvent(
            FormatLayerController layerController,
            FormatPanelController panelController)
        {
            LayerController = layerController;
            PanelController = panelController;
        }

        protected override BaseEventData CopySpecificData()
        {
            return new NewFormatPanelControllerEvent(LayerController, PanelController);
        }
    }
}
