/*
 * Rich text alignments: left, center, right or justify.
 */
namespace CardCreator.UI
{
    public enum RichTextAlignment
    {
        Left = 0,
        Center = 1,
        Right = 2,
        Justify = 3,
    }
}
