/*
 * Panel content kinds: none, text, image, icon or scan code.
 */
namespace CardCreator.Models
{
    public enum PanelType
    {
        None = 0,
        Text = 1,
        Image = 2,
        Icon = 3,
        ScanCode = 4,
    }
}
