/*
 * Image display modes: illustration or icon.
 */
namespace CardCreator.Models
{
    public enum ImageMode
    {
        Illustration = 0,
        Icon = 1,
    }
}
