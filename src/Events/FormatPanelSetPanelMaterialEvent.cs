/*
 * Event payload for assigning a panel material definition to a panel of a card format, carrying
 * the format, the panel and the definition before and after the assignment.
 */
using CardCreator.Models;

namespace CardCreator.Events
{
    public class FormatPanelSetPanelMaterialEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 1880143213u;
        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "Format Panel Set Panel Material Event"; } }

        public CardFormat Format { get; private set; }
        public FormatPanel FormatPanel { get; private set; }
        public PanelMaterialDefinition LastDefinition { get; private set; }
        public PanelMaterialDefinition Definition { get; private set; }

        public FormatPanelSetPanelMaterialEvent(CardFormat format, FormatPanel formatPanel, PanelMaterialDefinition lastDefinition, PanelMaterialDefinition definition)
        {
            Format = format;
            FormatPanel = formatPanel;
            LastDefinition = lastDefinition;
            Definition = definition;
        }

        protected override BaseEventData CopySpecificData()
        {
            // The copy shares both definition objects and the panel with the original rather than
            // duplicating them.
            return new FormatPanelSetPanelMaterialEvent(Format, FormatPanel, LastDefinition, Definition);
        }
    }
}
