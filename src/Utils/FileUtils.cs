/*
 * Wraps System.IO existence checks and probes whether a file can be opened exclusively. The list
 * versions stop at the first file that matches.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace CardCreator.Utils
{
    public class FileUtils
    {
        public static bool ExistDirectory(string path)
        {
            return Directory.Exists(path);
        }

        public static void CreateDirectory(string path)
        {
            Directory.CreateDirectory(path);
        }

        public static bool ExistFile(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// A missing file counts as not locked. The probe first opens the file for exclusive
        /// read-write. If that access is denied, it retries with exclusive read only before
        /// deciding, so a file that is only read-only is not reported as locked. Any other open
        /// failure counts as locked. The finally block closes whichever stream did open.
        /// </summary>
        public static bool IsFileLocked(string FileName)
        {
            if (!ExistFile(FileName))
            {
                return false;
            }

            FileStream fs = null;
            try
            {
                fs = File.Open(FileName, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            }
            catch (System.UnauthorizedAccessException)
            {
                try
                {
                    fs = File.Open(FileName, FileMode.Open, FileAccess.Read, FileShare.None);
                }
                catch (System.Exception)
                {
                    Debug.LogWarning("File " + FileName + " is locked.");
                    return true;
                }
            }
            catch (System.Exception)
            {
                Debug.LogWarning("File " + FileName + " is locked.");
                return true;
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                }
            }
            return false;
        }

        /// <summary>
        /// True if any one of the files exists, not all of them; an empty list gives false.
        /// </summary>
        public static bool ExistFiles(List<string> files)
        {
            foreach (var filePath in files)
            {
                if (ExistFile(filePath))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// An empty list gives false; checking stops at the first locked file, and each lock found
        /// logs a warning.
        /// </summary>
        public static bool IsAnyFileLocked(List<string> files)
        {
            foreach (var filePath in files)
            {
                if (IsFileLocked(filePath))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
