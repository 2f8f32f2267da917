/*
 * Scope of an export request: everything, one set, or one card.
 */
namespace CardCreator.Models
{
    public enum ExportRequestType
    {
        All = 0,
        Set = 1,
        Card = 2,
    }
}
