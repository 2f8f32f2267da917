/*
 * Chooses the fields controller subclass from the content's PanelType: Text, Image, Icon and
 * ScanCode each get their own, and any other value gets the None controller. The returned
 * controller is uninitialized, so callers must call Initialize before populating it.
 */
using CardCreator.Models;

namespace CardCreator.UI
{
    public static class CardInspectorFieldsControllerFactory
    {
        public static CardInspectorFieldsController CreateFieldsController(IPanelContent content)
        {
            CardInspectorFieldsController fieldsController;
            switch (content.PanelType)
            {
                case PanelType.Text:
                    fieldsController = new TextCardInspectorFieldsController();
                    break;
                case PanelType.Image:
                    fieldsController = new ImageCardInspectorFieldsController();
                    break;
                case PanelType.Icon:
                    fieldsController = new IconCardInspectorFieldsController();
                    break;
                case PanelType.ScanCode:
                    fieldsController = new ScanCodeCardInspectorFieldsController();
                    break;
                default:
                    fieldsController = new NoneCardInspectorFieldsController();
                    break;
            }

            return fieldsController;
        }
    }
}
