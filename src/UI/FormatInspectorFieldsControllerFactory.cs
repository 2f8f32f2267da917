/*
 * Maps a content format's PanelType to its fields controller: text, image, icon and scan code each
 * get their own class, and any other type gets a NoneFormatInspectorFieldsController, so a new
 * controller is always returned.
 */
using CardCreator.Models;
using UnityEngine;
using UnityEngine.UI;

namespace CardCreator.UI
{
    public static class FormatInspectorFieldsControllerFactory
    {
        public static FormatInspectorFieldsController CreateFieldsController(IPanelContentFormat contentFormat)
        {
            switch(contentFormat.PanelType)
            {
                case PanelType.Text:
                    return new TextFormatInspectorFieldsController();
                case PanelType.Image:
                    return new ImageFormatInspectorFieldsController();
                case PanelType.Icon:
                    return new IconFormatInspectorFieldsController();
                case PanelType.ScanCode:
                    return new ScanCodeFormatInspectorFieldsController();
                default:
                    return new NoneFormatInspectorFieldsController();
            }
        }
    }
}
