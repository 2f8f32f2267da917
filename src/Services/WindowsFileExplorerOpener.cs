/*
 * Opens Windows Explorer on a path, showing a directory as the root or selecting a file in its
 * folder; "C:/cards/a.png" becomes "/select,C:\cards\a.png".
 */
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using Debug = UnityEngine.Debug;


namespace CardCreator.Services
{
    public class WindowsFileExplorerOpener : FileExplorerOpener
    {
        public void Open(string path)
        {
            bool isDirectory = false;
            var alteredPath = path.Replace("/", "\\");
            if (Directory.Exists(alteredPath))
            {
                isDirectory = true;
            }
            try
            {
                string arguments = (isDirectory ? "/root," : "/select,") + alteredPath;
                Process.Start("explorer.exe", arguments);
            }
            catch (Win32Exception win32Exception)
            {
                // A failed process start is caught here and not rethrown.
                win32Exception.HelpLink = "";
            }
        }
    }
}
