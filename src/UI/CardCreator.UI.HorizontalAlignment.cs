/*
 * Horizontal alignments: left, center or right.
 */
namespace CardCreator.UI
{
    public enum HorizontalAlignment
    {
        Left = 0,
        Center = 1,
        Right = 2,
    }
}
