/*
 * Split modes: none, horizontal or vertical.
 */
namespace CardCreator.Models
{
    public enum SplitMode
    {
        None = 0,
        Horizontal = 1,
        Vertical = 2,
    }
}
