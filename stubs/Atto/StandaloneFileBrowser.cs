// Stand-in for the Atto library (Atto.StandaloneFileBrowser): the native file dialog.
using System;
using System.Collections.Generic;

namespace Atto
{
    /// <summary>
    /// No dialog opens here. Each question is logged and answered at once with the next path a
    /// test has put in <see cref="QueuedPaths"/>: (Ok, path), or (Cancel, null) when none is queued.
    /// </summary>
    public class StandaloneFileBrowser : FileBrowser
    {
        /// <summary>Stand-in only: the answers to give, in order, one per question.</summary>
        public static readonly Queue<string> QueuedPaths = new Queue<string>();

        public StandaloneFileBrowser()
        {
        }

        public override void OpenFile(string title, string filter, string defaultPath, Action<FileBrowserResponseReason, string> callback)
        {
            Answer("OpenFile title='" + title + "' filter='" + filter + "' defaultPath='" + defaultPath + "'", callback);
        }

        public override void OpenFolder(string title, Action<FileBrowserResponseReason, string> callback)
        {
            Answer("OpenFolder title='" + title + "'", callback);
        }

        private static void Answer(string question, Action<FileBrowserResponseReason, string> callback)
        {
            bool found = QueuedPaths.Count > 0;
            string path = found ? QueuedPaths.Dequeue() : null;

            UnityEngine.Debug.Log("StandaloneFileBrowser: " + question + " -> "
                + (found ? "Ok '" + path + "'" : "Cancel (no path queued)"));

            if (callback != null)
            {
                if (found)
                {
                    callback(FileBrowserResponseReason.Ok, path);
                }
                else
                {
                    callback(FileBrowserResponseReason.Cancel, null);
                }
            }
        }
    }
}
