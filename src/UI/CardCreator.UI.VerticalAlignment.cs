/*
 * Vertical alignments: top, middle or bottom.
 */
namespace CardCreator.UI
{
    public enum VerticalAlignment
    {
        Top = 0,
        Middle = 1,
        Bottom = 2,
    }
}
