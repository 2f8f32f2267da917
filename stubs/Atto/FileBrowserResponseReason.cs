// Stand-in for the Atto library (Atto.FileBrowserResponseReason): how a file dialog was answered.
namespace Atto
{
    public enum FileBrowserResponseReason
    {
        Ok,
        Cancel
    }
}
