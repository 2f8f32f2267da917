/*
 * Maps a panel type to a new, empty content object of the matching class.
 */
namespace CardCreator.Models
{
    public static class PanelContentFactory
    {
        public static IPanelContent CreatePanelContent(PanelType panelType)
        {
            switch (panelType)
            {
                case PanelType.None:
                    return new NonePanelContent();
                case PanelType.Text:
                    return new TextPanelContent();
                case PanelType.Image:
                    return new ImagePanelContent();
                case PanelType.Icon:
                    return new IconPanelContent();
                case PanelType.ScanCode:
                    return new ScanCodePanelContent();
                // A panel type without a case falls back to empty content rather than failing.
                default:
                    return new NonePanelContent();
            }
        }

        public static IPanelContent CreatePanelContent ( IPanelContentFormat panelContentFormat )
        {
            // Only the format's PanelType is used; nothing else from the format reaches the new
            // content.
            return CreatePanelContent ( panelContentFormat.PanelType );
        }
    } // End class
} // End namespace
