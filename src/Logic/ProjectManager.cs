/*
 * Holds the in-memory state of one card project (info, id, name and card formats) and moves it to
 * and from a folder of JSON files. SaveProject updates image paths and then has SerializeProject
 * write project, blueprint, card set, variables, export and workspace files under a data folder.
 * LoadProject and LoadBackup read that layout back through DeserializeProject and hand the pieces
 * to the other managers in LoadProjectData. Edit events from the format, collection, graphics,
 * replacement and panel-material managers mark the project dirty through SetSavePending. OnUpdate
 * combines that flag with a countdown to write timed zip backups through BackupSave.
 * RemoveCurrentData runs first in NewProject and LoadProject so data from the previous project is
 * not mixed in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Atto;
using CardCreator.Events;
using CardCreator.Logic;
using CardCreator.Models;
using CardCreator.Serialization;
using CardCreator.Services;
using CardCreator.UI;
using DG.Tweening;
using Ionic.Zip;
using UnityEngine;

/// <summary>
/// Manager created to control all the project information and handle load and save operations.
/// </summary>
namespace CardCreator.Logic
{
    public class ProjectManager : Manager
    {
        /// <summary>
        /// Seconds between timed backups. OnUpdate subtracts Time.deltaTime from the countdown, so
        /// 300 means five minutes of frames.
        /// </summary>
        private static readonly float TimeBetweenAutoSaves = 300f;

        //---------------------------------------------------
        // PROPERTIES
        //---------------------------------------------------

        public Guid Id { get; private set; }

        /// <summary>
        /// Project Information.
        /// </summary>
        public ProjectInfo Info { get; private set; }

        /// <summary>
        /// Name of the whole project as a file.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Name of the whole project as a file without extension.
        /// </summary>
        public string NameWithoutExtension => Name.Replace(".cc", string.Empty);

        public EventSystem Events { get; private set; }

        /// <summary>
        /// List that contains the file formats of the project.
        /// </summary>
        public List<CardFormat> Formats { get; private set; }

        /// <summary>
        /// Drives the unsaved-changes state. It only changes through SetSavePending, which raises
        /// ProjectManagerOnSavePendingChangedEvent when the value actually flips.
        /// </summary>
        public bool SavePending { get; private set; }
        /// <summary>
        /// The project file that saving and auto-backup work against. While it is null, OnUpdate
        /// makes no backups and GetBackupsFolder returns null.
        /// </summary>
        public FileInfo CurrentSaveFile { get; private set; }
        public FileInfo LatestOpenedProject { get; private set; }

        // System Managers
        private DataBase dataBase;
        private FontManager fontManager;
        private FormatManager formatManager;
        private CollectionManager collectionManager;
        private VariablesManager variablesManager;
        private InlineGraphicsManager graphicsManager;
        private CodeReplacementManager replacementManager;
        private PanelMaterialManager panelMaterialManager;
        private EventLogManager eventLogManager;
        private BackupManager backupManager;
        private RecentProjectsManager recentProjectsManager;

        /// <summary>
        /// Countdown in seconds to the next timed backup. It keeps going below zero while nothing
        /// is pending, so the first edit after the interval triggers a backup on the very next
        /// frame.
        /// </summary>
        private float timeToNextAutoSave;
        /// <summary>
        /// Set together with SavePending by SetSavePending, but cleared on its own by BackupSave.
        /// After a backup, no new one is made until another edit, even though SavePending still
        /// shows unsaved changes.
        /// </summary>
        private bool autoSavePending;


        //---------------------------------------------------
        // INIT
        //---------------------------------------------------

        public ProjectManager() : base(doNotDestroyOnLoad: false, addMonoBehaviourHelper: true)
        {
            Events = new EventSystem(tween: false);
            Formats = new List<CardFormat>();

            // Grab necessary managers:
            dataBase = Core.Get<DataBase>();
            fontManager = Core.Get<FontManager>();
            formatManager = Core.Get<FormatManager>();
            collectionManager = Core.Get<CollectionManager>();
            variablesManager = Core.Get<VariablesManager>();
            graphicsManager = Core.Get<InlineGraphicsManager>();
            replacementManager = Core.Get<CodeReplacementManager>();
            panelMaterialManager = Core.Get<PanelMaterialManager>();
            eventLogManager = Core.Get<EventLogManager>();
            backupManager = Core.Get<BackupManager>();
            recentProjectsManager = Core.Get<RecentProjectsManager>();

            // Both setup calls use the manager fields, so they must stay after all the Core.Get
            // assignments above.
            LoadInitialData();
            SubscribeEvents();
        }

        //---------------------------------------------------
        // UPDATE
        //---------------------------------------------------

        protected override void OnUpdate()
        {
            base.OnUpdate();

            // There are no timed backups for a project that has never been saved or loaded,
            // because the backup paths are built from this file's folder.
            if (CurrentSaveFile == null) { return; }

            timeToNextAutoSave -= Time.deltaTime;

            // Both conditions are needed. Example: 400 seconds pass with no edits, so the
            // countdown sits at -100 and nothing happens. On the first edit, autoSavePending turns
            // true and the backup runs that frame, then the countdown restarts at 300.
            if (timeToNextAutoSave <= 0 && autoSavePending)
            {
                string projectRootPath = CurrentSaveFile.Directory.FullName;
                string projectDataPath = projectRootPath + "/temp/data";

                if (!Directory.Exists(projectRootPath + "/temp/"))
                {
                    Directory.CreateDirectory(projectRootPath + "/temp/");
                }

                if (!Directory.Exists(projectDataPath))
                {
                    Directory.CreateDirectory(projectDataPath);
                }

                // The current memory state is written to a scratch temp/data folder rather than
                // the real data folder, so the saved project on disk is not touched by an
                // auto-backup.
                SerializeProject(projectDataPath + "/");
                // Zips the scratch data into the project's backups folder and the per-user backups
                // root. This also clears autoSavePending.
                BackupSave(projectRootPath, projectDataPath);
                // The scratch folder is removed recursively once zipped, so each timed backup
                // starts from an empty temp/data.
                Directory.Delete(projectDataPath, true);

                timeToNextAutoSave = TimeBetweenAutoSaves;
            }
        }

        //---------------------------------------------------
        // METHODS
        //---------------------------------------------------

        public void NewProject(string projectName)
        {
            // Clearing also nulls CurrentSaveFile, so a new project makes no timed backups until
            // it is first saved.
            RemoveCurrentData();

            // Initialize graphics with no graphics, to always have the default icons
            graphicsManager.Initialize(null);

            // Starting Data
            this.Name = projectName;
            // A fresh Guid is what keeps this project's per-user backups apart from those of any
            // other project with the same name (see GetBackupDirectory).
            this.Id = Guid.NewGuid();
            Info = new ProjectInfo(Id)
            {
                Name = this.Name,
                CreationVersion = Application.version,
                CreationDate = DateTime.Now
            };

            // Export settings go back to a default PrintSettings, so the previous project's print
            // options are not carried over.
            Core.Get<ExportManager>().SetExportSettings(new PrintSettings());

            Events.TriggerEvent(new ProjectManagerOnNewProjectEvent());
        }

        public void RenameFormat(Guid formatId, string name)
        {
            // Only the first format with this id is renamed. An unknown id does nothing: there is
            // no event and the project is not marked dirty.
            var format = Formats.Find(x => x.Id == formatId);
            if (format != null)
            {
                string originalName = format.Name;
                format.Name = name;

                // The event carries both the old and the new name, so listeners can update
                // anything still keyed by the old one.
                Events.TriggerEvent(new ProjectManagerRenameFormatEvent(format, originalName, name));
                SetSavePending(true);
            }
        }

        /// <summary>
        /// Creates a new CardFormat and adds it to the current project options.
        /// </summary>
        public CardFormat NewFormat(string name, string description, Guid id = default(Guid))
        {
            // The format is not added here. It reaches Formats through OnNewFormatCreated when
            // formatManager raises NewFormatEvent.
            return formatManager.NewFormat(name, description, id);
        }

        /// <summary>
        /// Inserts an already created CardFormat into the project, usually used with a duplicate format that has not been added yet.
        /// </summary>
        public void InsertFormat(CardFormat format, int index)
        {
            // A format already in the list is ignored, so it is never listed twice. The index must
            // be within 0..Count, or List.Insert throws ArgumentOutOfRangeException.
            if (!Formats.Contains(format))
            {
                Formats.Insert(index, format);
                Events.TriggerEvent(new ProjectManagerNewFormatEvent(format, index));

                SetSavePending(true);
            }
        }

        /// <summary>
        /// Duplicates an already created CardFormat and inserts the copy right after the original.
        /// </summary>
        /// <returns>The duplicated format, or null if no format has the given id.</returns>
        public CardFormat DuplicateFormat(Guid formatId, Guid newFormatId)
        {
            CardFormat result = null;
            CardFormat formatInfo = Formats.Find(x => x.Id == formatId);
            if (formatInfo != null)
            {
                result = formatInfo.Duplicate();
                // The copy takes the caller's id instead of keeping the original's, so both can be
                // saved as separate blueprints/<id>.json files.
                result.SetId(newFormatId);

                int index = Formats.IndexOf(formatInfo);
                // Example: with Formats [A, B, C], duplicating B (index 1) gives [A, B, B', C],
                // and index 2 is reported to listeners.
                Formats.Insert(index + 1, result);

                Events.TriggerEvent(new ProjectManagerNewFormatEvent(result, index + 1));
                // Two events are raised: the generic new-format one with the insert position, then
                // a duplicate-specific one.
                Events.TriggerEvent(new ProjectManagerDuplicateFormatEvent(result));

                SetSavePending(true);
            }

            return result;
        }

        /// <summary>
        /// Tries to find a CardFormat with the given id and remove it from the current project if it is unused.
        /// </summary>
        public void RemoveFormat(Guid formatId)
        {
            // A format that is still the blueprint of any card set is kept. In that case the
            // method returns silently, with no event and no dirty flag.
            var usingCardset = collectionManager.CardCollection.FindCardSet(x => x.BlueprintId == formatId);

            if (usingCardset == null)
            {
                var format = Formats.Find(x => x.Id == formatId);
                if (format != null)
                {
                    Formats.Remove(format);
                    Events.TriggerEvent(new ProjectManagerRemoveFormatEvent(format));

                    SetSavePending(true);
                }
            }
        }

        public FormatLayer FindFormatLayer(Predicate<FormatLayer> match)
        {
            FormatLayer formatLayer = null;
            // Formats are searched in list order and the loop stops at the first format whose
            // GetLayer finds a match. The result is null when nothing matches or the list is
            // empty.
            for (int i = 0; formatLayer == null && i < Formats.Count; i++)
            {
                formatLayer = Formats[i].GetLayer(match);
            }

            return formatLayer;
        }

        public FormatPanel FindFormatPanel(Predicate<FormatPanel> match)
        {
            FormatPanel formatPanel = null;
            // Same search as FindFormatLayer, for panels: the first match in list order, or null.
            for (int i = 0; formatPanel == null && i < Formats.Count; i++)
            {
                formatPanel = Formats[i].GetPanel(match);
            }

            return formatPanel;
        }

        public void SaveProject(string directoryPath, string filePath)
        {
            // Before switching to the new file, any changes not yet backed up are captured by
            // zipping the data folder of the previous save. This happens while that data is still
            // on disk.
            if (autoSavePending && CurrentSaveFile != null)
            {
                string currentSaveFolderPath = CurrentSaveFile.Directory.FullName;
                BackupSave(currentSaveFolderPath, currentSaveFolderPath + "/data");
            }


            CurrentSaveFile = new FileInfo(filePath);
            // Backslashes become forward slashes so the root matches the '/'-joined asset paths
            // passed to ImagePathUpdater below.
            string projectRootPath = CurrentSaveFile.Directory.FullName.Replace('\\', '/');

            ImagePathUpdater.ClearCache();
            // Image paths of blueprints, card sets and inline graphics are updated against the new
            // project root before serializing, so the written JSON holds paths for this location.
            ImagePathUpdater.UpdateBlueprintImagePaths(Formats, projectRootPath, projectRootPath + "/assets/images");
            ImagePathUpdater.UpdateCardsetImagePaths(collectionManager.CardCollection.CardSetList, projectRootPath, projectRootPath + "/assets/images");
            ImagePathUpdater.UpdateInlineGraphicImagePaths(graphicsManager.GetAll(), projectRootPath);

            // Data goes under the directoryPath argument rather than next to filePath.
            // SaveCurrentMemoryBackup relies on this to write into a temp folder while
            // CurrentSaveFile still names the real project.
            SerializeProject(directoryPath + "/data/");

            // Clears both SavePending and autoSavePending, so a save also cancels a pending timed
            // backup.
            SetSavePending(false);

            dataBase.Save("splashScreenLoadDeckInitialDirectoryId", CurrentSaveFile.Directory.FullName);
            // The recent-projects entry uses the full file path. The save event fires only after
            // all files are written.
            recentProjectsManager.AddOrUpdateProject(CurrentSaveFile.FullName);
            Events.TriggerEvent(new ProjectManagerOnSaveProjectEvent());
        }

        /// <summary>
        /// directoryPath must end with a slash, because file and folder names are appended to it
        /// directly. Every file is serialized with the matching latest version number from
        /// VersionManager.
        /// </summary>
        private void SerializeProject(string directoryPath)
        {
            VersionManager versionManager = Core.Get<VersionManager>();
            var projectData = ProjectSerializerJSON.Serialize(versionManager.LatestProjectVersion, Info);
            File.WriteAllText(directoryPath + "project.json", projectData);

            // BLUEPRINTS SERIALIZATION

            //Create blueprint folder or delete old json files
            if (!Directory.Exists(directoryPath + "blueprints/"))
            {
                Directory.CreateDirectory(directoryPath + "blueprints/");
            }
            else
            {
                DirectoryInfo info = new DirectoryInfo(directoryPath + "blueprints/");
                FileInfo[] fileInfo = info.GetFiles();

                // Old .json blueprint files are deleted before writing. Without this, a removed
                // format's file would stay behind and DeserializeProject, which loads every .json
                // in the folder, would bring it back.
                var jsonFiles = new List<FileInfo>(Array.FindAll(fileInfo, x => x.Name.EndsWith(".json")));

                foreach (var file in jsonFiles)
                {
                    File.Delete(file.FullName);
                }
            }

            //Write new json files
            foreach (var format in Formats)
            {
                var blueprintData = BlueprintSerializerJSON.Serialize(versionManager.LatestBlueprintVersion, format);
                // One file per format, named by its Id, so renaming a format never changes its
                // file name.
                File.WriteAllText(directoryPath + "blueprints/" + format.Id + ".json", blueprintData);
            }

            // CARDSETS SERIALIZATION

            //Create cardsets folder or delete old json files
            if (!Directory.Exists(directoryPath + "cardsets/"))
            {
                Directory.CreateDirectory(directoryPath + "cardsets/");
            }
            else
            {
                DirectoryInfo info = new DirectoryInfo(directoryPath + "cardsets/");
                FileInfo[] fileInfo = info.GetFiles();

                // Cleared for the same reason as blueprints: a removed card set must not leave a
                // stale file that loading would pick up again.
                var jsonFiles = new List<FileInfo>(Array.FindAll(fileInfo, x => x.Name.EndsWith(".json")));

                foreach (var file in jsonFiles)
                {
                    File.Delete(file.FullName);
                }
            }

            //Write new json files
            int hintOrderCounter = 0;
            foreach (var cardSet in collectionManager.CardCollection.CardSetList)
            {
                // The counter is pre-incremented, so the first card set gets 1. Example: sets A,
                // B, C are written with 1, 2, 3. DeserializeProject sorts by this value to restore
                // the list order, since files are named by Id.
                var cardSetData = CardSetSerializerJSON.Serialize(versionManager.LatestCardSetVersion, cardSet, ++hintOrderCounter);
                File.WriteAllText(directoryPath + "cardsets/" + cardSet.Id + ".json", cardSetData);
            }

            //Create variables file
            var variablesData = VariablesSerializerJSON.Serialize(versionManager.LatestVariablesVersion, variablesManager.Variables,
                replacementManager.GetAllCustomReplacers(), graphicsManager.GetAll());
            // Variables, custom code replacers and inline graphics all share variables.json.
            // DeserializeProject splits them back into three lists from this one file.
            File.WriteAllText(directoryPath + "variables.json", variablesData);

            // Create export file
            var exportManager = Core.Get<ExportManager>();
            var exportData = ExportSettingsSerializerJSON.Serialize(
                versionManager.LatestExportSettingsVersion, exportManager.PrintSettings);
            File.WriteAllText(directoryPath + "export.json", exportData);

            // Create workspace file
            WorkspaceSettings workspaceSettings = new WorkspaceSettings();
            // A newly constructed WorkspaceSettings is what gets written here, not the settings
            // read at load time.
            var workspaceSettingsData = WorkspaceSettingsSerializerJSON.Serialize(
                versionManager.LatestWorkspaceSettingsVersion, workspaceSettings);
            File.WriteAllText(directoryPath + "workspace.json", workspaceSettingsData);
        }

        public void SaveCurrentMemoryBackup()
        {
            // CurrentSaveFile is used before the try, so calling this with no saved project throws
            // to the caller instead of being logged.
            var saveDirectory = Directory.CreateDirectory(CurrentSaveFile.Directory.FullName + "/temp/currentbackup/data");
            // Cached because the SaveProject call below clears the pending flag. Restoring it
            // keeps the unsaved state exactly as it was before the backup.
            bool savePending = SavePending;

            try
            {
                // SaveProject is given the temp folder as its directory, so data goes to
                // temp/currentbackup/data. CurrentSaveFile and the image paths still point at the
                // real project file. The real data folder is unchanged, so the project stays as
                // unsaved as it was.
                SaveProject(saveDirectory.Parent.FullName, CurrentSaveFile.FullName);
                SetSavePending(savePending);
                // Zips the temp copy into the backups locations. This runs after SetSavePending,
                // so autoSavePending ends up false even when changes are still unsaved.
                BackupSave(CurrentSaveFile.Directory.FullName, saveDirectory.FullName);
            }
            catch (Exception ex)
            {
                Debug.LogError("Save Memory Backup Error: " + ex.Message);
            }
            finally
            {
                // Deletes the whole temp/currentbackup folder on success or failure, so no partial
                // copy is left for the next call.
                Directory.Delete(saveDirectory.Parent.FullName, true);
            }
        }

        public void LoadBackup(string backupPath)
        {
            // The zip is extracted under the current project's temp folder, so a project must be
            // open (CurrentSaveFile set) before restoring.
            var backupDirectory = Directory.CreateDirectory(CurrentSaveFile.Directory.FullName + "/temp/backup/data");

            try
            {
                using (ZipFile file = ZipFile.Read(backupPath))
                {
                    // BackupSave puts project.json and the other settings files at the zip root,
                    // and blueprints and card sets in their own folders. Extracting into
                    // temp/backup/data therefore recreates the data layout that DeserializeProject
                    // reads.
                    file.ExtractAll(backupDirectory.FullName, ExtractExistingFileAction.OverwriteSilently);

                    // RemoveCurrentData nulls both file references, so they are cached here and
                    // restored after loading. This way later saves still target the real project
                    // file rather than the temp folder.
                    var computerFileCached = this.CurrentSaveFile;
                    var latestOpenedFileCached = this.LatestOpenedProject;
                    RemoveCurrentData();
                    this.LatestOpenedProject = latestOpenedFileCached;
                    // The parent temp/backup folder is passed because DeserializeProject appends
                    // "/data" itself. If this throws, the current project has already been cleared
                    // and the error is only logged.
                    LoadProjectData(DeserializeProject(backupDirectory.Parent.FullName));
                    // Restored data counts as unsaved-free, and any dirty flags raised by the
                    // managers' Initialize calls are reset.
                    SetSavePending(false);

                    recentProjectsManager.AddOrUpdateProject(backupDirectory.FullName);

                    // Recover previous save cache.
                    this.LatestOpenedProject = latestOpenedFileCached;
                    this.CurrentSaveFile = computerFileCached;
                    Events.TriggerEvent(new ProjectManagerOnLoadProjectEvent());
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Restore Backup Error: " + ex.Message);
            }
            finally
            {
                // The temp/backup folder is always removed, whether the restore succeeded or
                // failed.
                Directory.Delete(backupDirectory.Parent.FullName, true);
            }
        }

        public void LoadProject(string filePath)
        {
            string projectFolderPath = new FileInfo(filePath).Directory.FullName;

            // Clearing first also nulls CurrentSaveFile, so OnUpdate cannot start a backup halfway
            // through the load.
            RemoveCurrentData();

            LatestOpenedProject = new FileInfo(filePath);

            // If deserializing throws, the exception propagates with the old project already
            // cleared and CurrentSaveFile left null.
            LoadProjectData(DeserializeProject(projectFolderPath));

            this.CleanOldLogFiles(projectFolderPath);
            this.RefreshProjectFolders(projectFolderPath);

            // Runs after the managers are initialized, so any edit events they raised while
            // loading do not leave the project marked unsaved.
            SetSavePending(false);
            // CurrentSaveFile is set last, which re-enables timed backups only for a fully loaded
            // project.
            CurrentSaveFile = new FileInfo(filePath);
            recentProjectsManager.AddOrUpdateProject(CurrentSaveFile.FullName);

            Events.TriggerEvent(new ProjectManagerOnLoadProjectEvent());
        }

        public void DiscardChanges()
        {
            // Only the flags are reset. In-memory data is not reverted, and no backup will be made
            // for the discarded changes.
            SetSavePending(false);
        }

        private DeserializedProject DeserializeProject(string projectFolderPath)
        {
            //---------------------------------------
            // 1. Deserialize project information
            //---------------------------------------
            ProjectInfo info = null;

            var blueprintsData = new List<CardFormat>();
            var cardSetsData = new List<CardSet>();
            var variablesData = new List<VariableEntry>();
            var graphicsData = new List<InlineGraphic>();
            var replacementsData = new List<CodeReplacementEntry>();
            var panelMaterials = new List<PanelMaterial>();
            var printSettingsData = new PrintSettings();
            var workspaceSettingsData = new WorkspaceSettings();

            string dataPath = projectFolderPath + "/data";

            // Check if there is a data folder
            if (!Directory.Exists(dataPath))
            {
                // The data folder and a readable project.json are required and throw. Every other
                // file is optional and falls back to empty lists or default settings.
                throw new Exception("No data folder directory found");
            }

            string projectFilePath = dataPath + "/project.json";
            if (!File.Exists(projectFilePath))
            {
                throw new Exception("No project.json found");
            }

            info = ProjectSerializerJSON.Deserialize(File.ReadAllText(projectFilePath));
            if (info == null)
            {
                throw new Exception("No valid project.json file");
            }

            // Load the blueprint files if the blueprints folder exists
            DirectoryInfo blueprintsDirectory = new DirectoryInfo(dataPath + "/blueprints");
            if (blueprintsDirectory.Exists)
            {
                var files = new List<FileInfo>(Array.FindAll(blueprintsDirectory.GetFiles(), x => x.Name.EndsWith(".json")));
                foreach (var file in files)
                {
                    // Every .json file in the folder is parsed, and the deserializer appends the
                    // formats it finds to blueprintsData.
                    BlueprintSerializerJSON.Deserialize(File.ReadAllText(file.FullName), blueprintsData);
                }
            }
            else
            {
                // A missing blueprints folder is created, which leaves an empty format list rather
                // than failing.
                Directory.CreateDirectory(dataPath + "/blueprints");
            }

            DirectoryInfo cardSetsDirectory = new DirectoryInfo(dataPath + "/cardsets");
            if (cardSetsDirectory.Exists)
            {
                var files = new List<FileInfo>(Array.FindAll(cardSetsDirectory.GetFiles(), x => x.Name.EndsWith(".json")));
                foreach (var file in files)
                {
                    // Card sets are read after blueprints because blueprintsData is passed in.
                    // Reordering these two blocks would hand the card set deserializer an empty
                    // blueprint list.
                    CardSetSerializerJSON.Deserialize(File.ReadAllText(file.FullName), cardSetsData, blueprintsData);
                }

                // Restores the saved order, since GetFiles returns files in file-system order.
                // Example: files holding hint orders 3, 1, 2 end up sorted as 1, 2, 3.
                cardSetsData.Sort((CardSet a, CardSet b) => a.HintOrderIndex.CompareTo(b.HintOrderIndex));
            }
            else
            {
                Directory.CreateDirectory(dataPath + "/cardsets");
            }

            var cardsCollection = new CardCollection(cardSetsData);

            // Optional variables
            string projectVarsFilePath = dataPath + "/variables.json";
            if (File.Exists(projectVarsFilePath))
            {
                VariablesSerializerJSON.Deserialize(File.ReadAllText(projectVarsFilePath), variablesData, replacementsData, graphicsData);
            }

            string exportSettingsFilePath = dataPath + "/export.json";
            if (File.Exists(exportSettingsFilePath))
            {
                printSettingsData = ExportSettingsSerializerJSON.Deserialize(File.ReadAllText(exportSettingsFilePath));
            }

            // The export preview UI, if one exists in the scene, is updated as soon as the export
            // settings are read. This happens during deserialization, before LoadProjectData.
            // FindObjectOfType returns null when there is none, and ?. then skips the update.
            var exportPreview = FindObjectOfType<ExportPreviewController>()?.OutputScreenView;
            if (exportPreview != null)
            {
                exportPreview.SetImageFormat((int)printSettingsData.OutputFormatType);
                exportPreview.SetImageHeight(printSettingsData.OutputImageHeight.ToString());
                exportPreview.SetImageQuality(printSettingsData.ImageQuality);
                exportPreview.SetSize((int)printSettingsData.PaperFormat);
                exportPreview.SetRotation(printSettingsData.RotatedPaper);
                exportPreview.SetScaleOverride(printSettingsData.ScaleOverride);
                exportPreview.SetCardSpacing(printSettingsData.CardSpacing);
                exportPreview.SetPrintFaces(printSettingsData.PrintFaceType);
                exportPreview.SetIntercalatePages(printSettingsData.IntercalatePages);
                exportPreview.SetTabletopSimulatorSize(printSettingsData.TabletopSimulatorSize);
            }

            // The export manager also takes the loaded (or default) print settings here. This is
            // the only place where loading sets them.
            Core.Get<ExportManager>()?.SetExportSettings(printSettingsData);

            string workspaceSettingsFilePath = dataPath + "/workspace.json";
            if (File.Exists(workspaceSettingsFilePath))
            {
                workspaceSettingsData = WorkspaceSettingsSerializerJSON.Deserialize(File.ReadAllText(workspaceSettingsFilePath));
            }

            // Everything is returned as one DeserializedProject, so no project state is changed
            // until LoadProjectData runs.
            return new DeserializedProject(blueprintsData, cardsCollection, variablesData, graphicsData, replacementsData, panelMaterials,
                info, workspaceSettingsData);
        }

        private void LoadProjectData(DeserializedProject project)
        {
            this.Info = project.Info;
            // Id and Name come from the stored project info, so backups of a loaded project keep
            // the id it was created with.
            this.Id = this.Info.Id;
            this.Name = this.Info.Name;

            // AddRange appends to the existing list, which relies on RemoveCurrentData having
            // cleared Formats beforehand.
            this.Formats.AddRange(project.Formats);

            collectionManager.Initialize(project.Collection);
            graphicsManager.Initialize(project.InlineGraphics);
            replacementManager.Initialize(project.CodeReplacements);
            variablesManager.Initialize(project.Variables);
            panelMaterialManager.Initialize(project.PanelMaterials);

            var collectionListController = FindObjectOfType<CollectionListController>();
            if (collectionListController != null)
            {
                // The saved card zoom only reaches the collection list UI if that controller
                // exists in the scene.
                collectionListController.SetCurrentCardSize(project.WorkspaceSettings.CardCollectionZoom);
            }
        }

        private void CleanOldLogFiles(string projectFolderPath)
        {
            var logsPath = projectFolderPath + "/temp/logs";
            if (!Directory.Exists(logsPath))
            {
                return;
            }

            var folder = new DirectoryInfo(logsPath);
            var allFiles = new List<FileInfo>(Array.FindAll(folder.GetFiles(), x => x.Name.EndsWith(".txt")));

            // The list is walked from the end, and only .txt files in temp/logs are considered.
            for (int i = allFiles.Count - 1; i >= 0; i--)
            {
                var daysPassedSinceFileCreated = (DateTime.UtcNow - allFiles[i].LastWriteTimeUtc).TotalDays;
                // Age is measured from the last write time in UTC. Example: a log written 4 days
                // ago gives 4 > 3 and is deleted, while one written exactly 3 days ago is kept.
                if (daysPassedSinceFileCreated > 3)
                {
                    Debug.Log("Deleted old log file: " + allFiles[i].Name);
                    allFiles[i].Delete();
                }
            }
        }

        private void RefreshProjectFolders(string projectFolderPath)
        {
            if (!Directory.Exists(projectFolderPath + "/backups"))
            {
                Directory.CreateDirectory(projectFolderPath + "/backups");
            }

            // A hidden .lock file is created in the backups folder only when it is missing.
            if (!File.Exists(projectFolderPath + "/backups/.lock"))
            {
                File.Create(projectFolderPath + "/backups/.lock");
                File.SetAttributes(projectFolderPath + "/backups/.lock", FileAttributes.Hidden);
            }

            if (!Directory.Exists(projectFolderPath + "/assets"))
            {
                Directory.CreateDirectory(projectFolderPath + "/assets");
            }

            if (!Directory.Exists(projectFolderPath + "/assets/icon_gallery"))
            {
                Directory.CreateDirectory(projectFolderPath + "/assets/icon_gallery");
            }

            if (!Directory.Exists(projectFolderPath + "/assets/images"))
            {
                Directory.CreateDirectory(projectFolderPath + "/assets/images");
            }

            if (!Directory.Exists(projectFolderPath + "/assets/images_inline"))
            {
                Directory.CreateDirectory(projectFolderPath + "/assets/images_inline");
            }

            if (!Directory.Exists(projectFolderPath + "/output"))
            {
                Directory.CreateDirectory(projectFolderPath + "/output");
            }

            if (!Directory.Exists(projectFolderPath + "/temp"))
            {
                Directory.CreateDirectory(projectFolderPath + "/temp");
            }
        }

        public string GetBackupsRoot()
        {
            // This is a per-user root under Unity's persistent data path, shared by all projects.
            // GetBackupDirectory splits it by project name and id.
            return string.Format(@"{0}/backups/", Application.persistentDataPath);
        }

        public string GetBackupsFolder()
        {
            // Returns null when the project has never been saved or loaded, so callers must check
            // before building paths.
            if (CurrentSaveFile == null)
            {
                return null;
            }

            return CurrentSaveFile.Directory.FullName + "/backups";
        }

        //---------------------------------------------------
        // EVENT LISTENERS
        //---------------------------------------------------

        private void OnNewFormatCreated(IEventData eventData)
        {
            NewFormatEvent receiver = eventData as NewFormatEvent;
            // This is the only way formats created through formatManager enter the list, and it
            // does not mark the project dirty. InsertFormat and DuplicateFormat add to the list
            // directly.
            Formats.Add(receiver.Format);
        }

        //---------------------------------------------------
        // BACKUP
        //---------------------------------------------------

        private void SetDirty(IEventData eventData)
        {
            // One handler is shared by all the edit events subscribed in SubscribeEvents, and the
            // event data is ignored.
            SetSavePending(true);
        }

        /// <summary>
        /// Layout: &lt;root&gt;&lt;name&gt;/&lt;guid&gt;/, so backups of same-named projects stay
        /// apart.
        /// </summary>
        private string GetBackupDirectory(string fileName, Guid guid)
        {
            return string.Format(@"{0}{1}/{2}/", GetBackupsRoot(), fileName, guid.ToString());
        }

        private string GetBackupFilePath(string fileName, Guid guid)
        {
            // Example: Name "Deck.cc" gives <root>Deck.cc/<guid>/Deck.cc (<time>).zip. The time
            // text comes from ToCompactReadableFormat.
            return string.Format(@"{0}{1} ({2}).zip", GetBackupDirectory(fileName, guid), fileName, DateTime.Now.ToCompactReadableFormat());
        }

        public void BackupSave(string projectRootPath, string projectDataPath)
        {
            // Cleared before any check, so even a call that returns early below cancels the
            // pending timed backup.
            autoSavePending = false;

            string backupsFolder = projectRootPath + "/backups";

            if (!Directory.Exists(projectRootPath + "/backups"))
            {
                Directory.CreateDirectory(backupsFolder);
            }

            // With no data folder, only the backups folder is created and no zip is written.
            if (!Directory.Exists(projectDataPath))
            {
                return;
            }

            //Get data files
            var blueprintFiles = new DirectoryInfo(projectDataPath + "/blueprints").GetFiles();
            // Both folders must exist under the data path, or GetFiles throws. SerializeProject
            // always creates them.
            var cardSetFiles = new DirectoryInfo(projectDataPath + "/cardsets").GetFiles();

            //Save in a zip
            using (ZipFile zip = new ZipFile())
            {
                // Root files go to the zip root and blueprints and card sets go into named
                // folders, mirroring the data layout so LoadBackup can extract it straight back.
                zip.AddFile(projectDataPath + "/project.json", "");

                if (File.Exists(projectDataPath + "/variables.json"))
                {
                    zip.AddFile(projectDataPath + "/variables.json", "");
                }

                if (File.Exists(projectDataPath + "/export.json"))
                {
                    zip.AddFile(projectDataPath + "/export.json", "");
                }

                if (File.Exists(projectDataPath + "/workspace.json"))
                {
                    zip.AddFile(projectDataPath + "/workspace.json", "");
                }

                foreach (var file in blueprintFiles)
                {
                    zip.AddFile(file.FullName, "blueprints");
                }

                foreach (var file in cardSetFiles)
                {
                    zip.AddFile(file.FullName, "cardsets");
                }

                // The first copy goes into the project's own backups folder, named by the current
                // time.
                zip.Save(backupsFolder + "/" + DateTime.Now.ToFileFriendlyFormat() + ".zip");

                // Update local backup
                if (!Directory.Exists(GetBackupsRoot() + Name))
                {
                    Directory.CreateDirectory(GetBackupsRoot() + Name);
                }

                if (!Directory.Exists(GetBackupDirectory(Name, Id)))
                {
                    Directory.CreateDirectory(GetBackupDirectory(Name, Id));
                }

                // The same zip is saved a second time under the per-user backups root, keyed by
                // project name and id.
                zip.Save(GetBackupFilePath(Name, Id));
            }
        }

        private void SetSavePending(bool savePending)
        {
            // autoSavePending always follows the argument, even when SavePending does not change.
            // Calling SetSavePending(true) twice raises one event, but re-arms timed backups both
            // times.
            autoSavePending = savePending;

            bool shouldDispatchEvent = SavePending != savePending;
            SavePending = savePending;

            if (shouldDispatchEvent)
            {
                // Listeners are told only on a real change, e.g. going from false to true, and
                // never on repeated calls with the same value.
                Events.TriggerEvent(new ProjectManagerOnSavePendingChangedEvent(savePending));
            }
        }

        //---------------------------------------------------
        // SET UP
        //---------------------------------------------------

        private void LoadInitialData()
        {
            // Load initial blueprint only if the blueprint is not empty (First time app has been launched)
            if (formatManager.CardFormat != null)
            {
                // The format manager's current format is added only when it is not null.
                Formats.Add(formatManager.CardFormat);
            }

            monoBehaviourHelper.gameObject.AddComponent<QuitPrevention>();
        }

        private void SubscribeEvents()
        {
            // NewFormatEvent appends the format, and every other subscription marks the project
            // dirty. Any edit event type missing from this list will neither show unsaved changes
            // nor trigger timed backups.
            formatManager.Events.AddListener(OnNewFormatCreated, NewFormatEvent.EVENT_TYPE);
            formatManager.Events.AddListener(SetDirty, FormatChangeMainFieldEvent.EVENT_TYPE);
            formatManager.Events.AddListener(SetDirty, CardFormatChangeDimensionsEvent.EVENT_TYPE);
            formatManager.Events.AddListener(SetDirty, FormatChangeGridSizeEvent.EVENT_TYPE);

            formatManager.Events.AddListener(SetDirty, NewFormatLayerEvent.EVENT_TYPE);
            formatManager.Events.AddListener(SetDirty, FormatLayerRemoveEvent.EVENT_TYPE);
            formatManager.Events.AddListener(SetDirty, FormatLayerChangeIndexEvent.EVENT_TYPE);
            formatManager.Events.AddListener(SetDirty, FormatLayerChangePaddingEvent.EVENT_TYPE);
            formatManager.Events.AddListener(SetDirty, FormatLayerChangeNameEvent.EVENT_TYPE);

            formatManager.Events.AddListener(SetDirty, FormatPanelSetPanelMaterialEvent.EVENT_TYPE);
            formatManager.Events.AddListener(SetDirty, FormatPanelChangeNameEvent.EVENT_TYPE);
            formatManager.Events.AddListener(SetDirty, CardFormatChangePanelSortOrderEvent.EVENT_TYPE);
            formatManager.Events.AddListener(SetDirty, FormatPanelChangeIsEditableEvent.EVENT_TYPE);
            formatManager.Events.AddListener(SetDirty, FormatPanelChangeRotationEvent.EVENT_TYPE);
            formatManager.Events.AddListener(SetDirty, FormatPanelChangeEnableEvent.EVENT_TYPE);
            formatManager.Events.AddListener(SetDirty, ResizePanelEvent.EVENT_TYPE);
            formatManager.Events.AddListener(SetDirty, FormatPanelUpdateContentEvent.EVENT_TYPE);

            formatManager.Events.AddListener(SetDirty, FormatChangeSplitSpacingEvent.EVENT_TYPE);
            formatManager.Events.AddListener(SetDirty, NewFormatPanelEvent.EVENT_TYPE);
            formatManager.Events.AddListener(SetDirty, PanelSplitEvent.EVENT_TYPE);
            formatManager.Events.AddListener(SetDirty, PanelMergeEvent.EVENT_TYPE);

            // Collection edits, from whole collections down to single cards, amounts and panel
            // settings, all mark the project dirty.
            collectionManager.Events.AddListener(SetDirty, NewCardCollectionEvent.EVENT_TYPE);

            collectionManager.Events.AddListener(SetDirty, CardCollectionNewCardSetEvent.EVENT_TYPE);
            collectionManager.Events.AddListener(SetDirty, CardCollectionMoveCardSetEvent.EVENT_TYPE);
            collectionManager.Events.AddListener(SetDirty, CardCollectionRemoveCardSetEvent.EVENT_TYPE);
            collectionManager.Events.AddListener(SetDirty, CardCollectionRenameCardSetEvent.EVENT_TYPE);

            collectionManager.Events.AddListener(SetDirty, CardCollectionAddCardEvent.EVENT_TYPE);
            collectionManager.Events.AddListener(SetDirty, CardCollectionRemoveCardEvent.EVENT_TYPE);
            collectionManager.Events.AddListener(SetDirty, CardCollectionMoveCardEvent.EVENT_TYPE);

            collectionManager.Events.AddListener(SetDirty, CardCollectionPanelSetEnabledEvent.EVENT_TYPE);
            collectionManager.Events.AddListener(SetDirty, CardCollectionChangePanelPaddingEvent.EVENT_TYPE);
            collectionManager.Events.AddListener(SetDirty, CardCollectionChangePanelRotationEvent.EVENT_TYPE);

            collectionManager.Events.AddListener(SetDirty, CardPanelUpdateContentEvent.EVENT_TYPE);
            collectionManager.Events.AddListener(SetDirty, CardCollectionPasteCardEvent.EVENT_TYPE);

            collectionManager.Events.AddListener(SetDirty, CardCollectionUpdateAmountEvent.EVENT_TYPE);

            // Inline graphics, code replacements and panel materials also mark the project dirty
            // through their own managers' events.
            graphicsManager.Events.AddListener(SetDirty, InlineGraphicsAddEvent.EVENT_TYPE);
            graphicsManager.Events.AddListener(SetDirty, InlineGraphicsEditEvent.EVENT_TYPE);
            graphicsManager.Events.AddListener(SetDirty, InlineGraphicsRemoveEvent.EVENT_TYPE);
            graphicsManager.Events.AddListener(SetDirty, InlineGraphicsRenameEvent.EVENT_TYPE);
            graphicsManager.Events.AddListener(SetDirty, InlineGraphicsChangeTintEvent.EVENT_TYPE);
            graphicsManager.Events.AddListener(SetDirty, InlineGraphicsClearEvent.EVENT_TYPE);

            replacementManager.Events.AddListener(SetDirty, CodeReplacementAddEvent.EVENT_TYPE);
            replacementManager.Events.AddListener(SetDirty, CodeReplacementRemoveEvent.EVENT_TYPE);
            replacementManager.Events.AddListener(SetDirty, CodeReplacementRenameEvent.EVENT_TYPE);
            replacementManager.Events.AddListener(SetDirty, CodeReplacementUpdateEvent.EVENT_TYPE);
            replacementManager.Events.AddListener(SetDirty, CodeReplacementClearEvent.EVENT_TYPE);

            panelMaterialManager.Events.AddListener(SetDirty, PanelMaterialAddEvent.EVENT_TYPE);
            panelMaterialManager.Events.AddListener(SetDirty, PanelMaterialClearEvent.EVENT_TYPE);
        }

        private void RemoveCurrentData()
        {
            // Both file references are nulled first, so OnUpdate cannot back up while the data is
            // being torn down.
            this.LatestOpenedProject = null;
            this.CurrentSaveFile = null;

            // Clear current collections
            // Remove from the end, as it is more efficient than removing from the beginning indexOf normal loop
            var cardSets = collectionManager.CardCollection.CardSetList;
            // Card sets are removed one at a time through collectionManager, from the last one
            // down. The loop ends only if RemoveCardSet shrinks this same list.
            while (cardSets.Count > 0)
            {
                collectionManager.RemoveCardSet(cardSets[cardSets.Count - 1].Id);
            }

            fontManager.Clear();
            Formats.Clear();
            graphicsManager.Clear();
            replacementManager.Clear();
            panelMaterialManager.Clear();
            eventLogManager.Clear();
            backupManager.Clear();

            // Reset necessary data for a new project without triggering the New Project Event
            CurrentSaveFile = null;
            // Restarts the backup countdown from the full interval for the next project.
            timeToNextAutoSave = TimeBetweenAutoSaves;
            IconImageManager.ClearCache();

            // Runs last, so any remove events above that are wired to SetDirty do not leave the
            // empty project marked unsaved.
            SetSavePending(false);
        }
    }
}
