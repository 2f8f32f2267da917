/*
 * Which panel is handled: the first, the second or both.
 */
namespace CardCreator.UI
{
    public enum HandledPanel
    {
        First = 0,
        Second = 1,
        Both = 2,
    }
}
