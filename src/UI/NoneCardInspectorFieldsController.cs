/*
 * Inspector controller for panels with nothing to edit: the inspector stays hidden, no field is
 * selected, and populate and refresh do nothing.
 */
using CardCreator.Models;

namespace CardCreator.UI
{
    public class NoneCardInspectorFieldsController : CardInspectorFieldsController
    {
        public override bool ShowInspector => false;
        public override InspectorField DefaultSelectedField => null;
        public override void PopulateFieldsContainer(){}
        
        public override void RefreshFields(IPanelContent content, IPanelContentFormat contentFormat){}
    }
}
