/*
 * Screen kinds: none, custom, split format, collection and export.
 */
namespace CardCreator.UI
{
    public enum ScreenType
    {
        None = 0,
        Custom = 1,
        SplitFormat = 2,
        Collection = 3,
        Export = 4,
    }
}
