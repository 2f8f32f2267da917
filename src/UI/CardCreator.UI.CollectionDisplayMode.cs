/*
 * Collection display modes: thumbnails or data.
 */
namespace CardCreator.UI
{
    public enum CollectionDisplayMode
    {
        Thumbnail = 0,
        Data = 1,
    }
}
