/*
 * Contract for opening a path in a file explorer.
 */
namespace CardCreator.Services
{
    public interface FileExplorerOpener
    {
        void Open(string path);
    }
}
