/*
 * Event payload announcing that a panel material was added, carrying only that material.
 */
using CardCreator.Models;

namespace CardCreator.Events
{
    public class PanelMaterialAddEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 468703372u;
        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "Panel Material Add Event"; } }

        public PanelMaterial PanelMaterial { get; private set; }

        public PanelMaterialAddEvent(PanelMaterial panelMaterial)
        {
            PanelMaterial = panelMaterial;
        }

        protected override BaseEventData CopySpecificData()
        {
            // The copy shares the material object with the original event.
            return new PanelMaterialAddEvent(PanelMaterial);
        }
    }
}
