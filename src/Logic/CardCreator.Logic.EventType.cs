/*
 * Message levels numbered from error through warning to log.
 */
namespace CardCreator.Logic
{
    public enum EventType
    {
        Error = 0,
        Warning = 1,
        Log = 2,
    }
}
