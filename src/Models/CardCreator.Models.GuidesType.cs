/*
 * Levels of guide drawing: none, external or complete.
 */
namespace CardCreator.Models
{
    public enum GuidesType
    {
        None = 0,
        External = 1,
        Complete = 2,
    }
}
