/*
 * Maps a PanelType to a new content format with that type's parameterless defaults; None and any
 * unlisted value fall back to NonePanelContentFormat.
 */
namespace CardCreator.Models
{
    public static class PanelContentFormatFactory
    {
        public static IPanelContentFormat CreatePanelContent(PanelType panelType)
        {
            switch (panelType)
            {
                case PanelType.Text:
                    // Building a text format loads the fallback font through FontManager.
                    return new TextPanelContentFormat();
                case PanelType.Image:
                    return new ImagePanelContentFormat();
                case PanelType.Icon:
                    return new IconPanelContentFormat();
                case PanelType.ScanCode:
                    return new ScanCodePanelContentFormat();
                case PanelType.None:
                default:
                    return new NonePanelContentFormat();
            }
        }
    }
}
