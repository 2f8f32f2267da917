/*
 * Cursor shapes: default, horizontal resize, vertical resize and hand.
 */
namespace CardCreator.Logic
{
    public enum CursorType
    {
        Default = 0,
        HorizontalResize = 1,
        VerticalResize = 2,
        Hand = 3,
    }
}
