/*
 * Saves the current project either over its existing file or into a folder chosen in a file
 * browser. DoSave reuses CurrentSaveFile and falls back to DoSaveAs when there is none. When a
 * backup is active, DoSave waits for the user to accept an alert before saving. DoSaveAs shows a
 * loading dialog and opens a folder browser. It saves only after the dialog finishes hiding, using
 * the reason and path that the browser callback recorded.
 */
using CardCreator.Logic;
using I2.Loc;
using MaterialUI;
using UnityEngine;
using System;
using Atto;
using System.IO;

namespace CardCreator.Utils
{
    public static class ProjectUtils
    {
        /// <summary>
        /// Non-null while a Save As is in progress. DoSaveAs returns at once while it is set, and
        /// it is cleared when the loading dialog's hide animation ends.
        /// </summary>
        static MaterialDialog dialog = null;
        public static void DoSave()
        {
            var manager = Core.Get<ProjectManager>();
            var interfaceManager = Core.Get<InterfaceManager>();
            var backupManager = Core.Get<BackupManager>();
            if (manager.CurrentSaveFile != null)
            {
                System.Action save = () =>
                {
                    manager.SaveProject(manager.CurrentSaveFile.Directory.FullName, manager.CurrentSaveFile.FullName);
                    interfaceManager.ShowToast(ScriptLocalization.Process(ScriptLocalization.Project.Saved, new string[] { manager.CurrentSaveFile.FullName }));
                };
                // Here the save runs only from the alert's accept callback. Before the file is
                // written, that callback clears the backup and stores the in-memory backup.
                if (backupManager.IsBackupActive)
                {
                    DialogManager.ShowAlert(ScriptLocalization.Collection.SaveBackupWarning,
                        () =>
                        {
                            backupManager.Clear();
                            manager.SaveCurrentMemoryBackup();
                            save();
                        },
                        ScriptLocalization.Common.Accept,
                        ScriptLocalization.Common.Save, null, null,
                        ScriptLocalization.Common.Cancel);
                }
                else
                {
                    save();
                }
            }
            else
            {
                DoSaveAs("Save Project");
            }
        }
        public static void DoSaveAs(string messageTitle = "Save Project As")
        {
            var manager = Core.Get<ProjectManager>();
            var interfaceManager = Core.Get<InterfaceManager>();
            var fileBrowser = Core.Get<FileBrowser>();
            if (dialog != null) return;
            FileBrowserResponseReason fileBrowserResultReason = FileBrowserResponseReason.Cancel;
            string fileBrowserResultPath = "";

            dialog = interfaceManager.ShowCircularLoadingDialog("", true);
            // Runs after the browser callback has hidden the dialog and stored the reason and
            // path, so those locals are set by the time they are read. The field is cleared first,
            // which allows a new Save As even if this save throws.
            dialog.callbackHideAnimationOver = () =>
            {
                dialog = null;
                if (fileBrowserResultReason == FileBrowserResponseReason.Ok)
                {
                    DirectoryInfo selectedFolder = new DirectoryInfo(fileBrowserResultPath);
                    try
                    {
                        var fullPath = selectedFolder.FullName;
                        Core.Get<VersionManager>().CreateFolderStructure(fullPath);
                        // The project file is named after the chosen folder, so the folder MyDeck
                        // gets MyDeck/MyDeck.cc. The backup is written to its data subfolder.
                        manager.SaveProject(fullPath, fullPath + "/" + new DirectoryInfo(fullPath).Name + ".cc");
                        manager.BackupSave(fullPath, fullPath + "/data");
                        interfaceManager.ShowToast(ScriptLocalization.Process(ScriptLocalization.Project.Saved, new string[] { manager.CurrentSaveFile.FullName }));
                    }
                    catch (Exception e)
                    {
                        // A failure is logged and shown as a toast naming the folder; the
                        // exception is not passed to the caller.
                        Debug.LogException(e);
                        interfaceManager.ShowToast(ScriptLocalization.Process(ScriptLocalization.Project.ErrorSaving, new string[] { selectedFolder.FullName }));
                    }
                }
            };

            fileBrowser.OpenFolder(LocalizationManager.GetTranslation("File/SaveProject"), (FileBrowserResponseReason reason, string path) =>
            {
                dialog.Hide();
                fileBrowserResultReason = reason;
                fileBrowserResultPath = path;
            });
        }
    }
}
