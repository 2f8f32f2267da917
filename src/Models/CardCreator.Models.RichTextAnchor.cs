/*
 * Rich text anchors: three vertical rows of four horizontal modes, so each value is row × 4 +
 * column, e.g. MiddleRight = 1 × 4 + 2 = 6.
 */
namespace CardCreator.Models
{
    public enum RichTextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        UpperJustify = 3,
        MiddleLeft = 4,
        MiddleCenter = 5,
        MiddleRight = 6,
        MiddleJustify = 7,
        LowerLeft = 8,
        LowerCenter = 9,
        LowerRight = 10,
        LowerJustify = 11,
    }
}
