// Stand-in for the Atto library (Atto.FileBrowser): the file dialog service's base.
using System;

namespace Atto
{
    /// <summary>File dialog service, provided through Core. Answers through the callback.</summary>
    public abstract class FileBrowser
    {
        /// <summary>Asks for a file; the callback gets the answer and the chosen path.</summary>
        public virtual void OpenFile(string title, string filter, Action<FileBrowserResponseReason, string> callback)
        {
            OpenFile(title, filter, null, callback);
        }

        /// <summary>Asks for a file, starting in <paramref name="defaultPath"/>.</summary>
        public abstract void OpenFile(string title, string filter, string defaultPath, Action<FileBrowserResponseReason, string> callback);

        /// <summary>Asks for a folder; the callback gets the answer and the chosen path.</summary>
        public abstract void OpenFolder(string title, Action<FileBrowserResponseReason, string> callback);
    }
}
