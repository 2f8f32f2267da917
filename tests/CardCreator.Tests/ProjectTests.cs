/*
 * Tests the project lifecycle by driving the application's own managers: creating, saving,
 * resaving, opening, converting old zip projects, the recent-projects list, automatic and restored
 * backups, quitting, and refused or failed saves and opens. The helpers build a project by queuing
 * commands on the history manager. They answer file-browser questions through a queue, capture
 * Unity log output, and read entries from backup zips. Every manager is reached through Core.Get,
 * so all tests share the same instances. Most tests therefore begin with a fresh project, and the
 * tests rely on running one after another rather than in parallel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Atto;
using CardCreator.Logic;
using CardCreator.Models;
using CardCreator.Services;
using CardCreator.Utils;
using I2.Loc;
using MaterialUI;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace CardCreator.Tests
{
    /// <summary>
    /// xUnit runs classes in the same named collection one at a time, which these tests need
    /// because each one changes the shared managers returned by Core.Get.
    /// </summary>
    [Collection("Program")]
    public class ProjectTests
    {
        /// <summary>
        /// Each access calls Core.Get again, so the tests always reach whatever instance Core
        /// currently holds rather than a reference cached earlier.
        /// </summary>
        static ProjectManager PM => Core.Get<ProjectManager>();
        static CollectionManager Collection => Core.Get<CollectionManager>();
        static HistoryManager History => Core.Get<HistoryManager>();

        /// <summary>
        /// A new project (SplashView.NewDeck), then a card set on a new blueprint
        /// (CollectionListController.RequestAddCardSet) whose front panel is made a text panel, and
        /// the text of the set's first card.
        /// </summary>
        static CardSet NewProjectWithSet(string setName, string cardText)
        {
            // Clearing the project first empties the format and card set lists, so the [0] indexes
            // below refer to exactly what this helper creates.
            PM.NewProject(ScriptLocalization.Common.Unnamed);
            // The same id is given to NewFormat and AddCardSet, binding the new set to the new
            // blueprint; both commands go into one grouped history action.
            Guid formatId = Guid.NewGuid();
            History.EnqueueAction(CommandCatalog.GetGroupedCommand(
                CommandCatalog.NewFormat("Blue", "", formatId), CommandCatalog.AddCardSet(setName, formatId)));
            // The root panel of the first front layer becomes a text panel, which is what lets
            // SetText and CardText treat the card's first front panel as TextPanelContent.
            History.EnqueueAction(CommandCatalog.SetPanelContentType(PM.Formats[0].FrontLayers[0].RootPanels[0].Id, PanelType.Text));
            // Index 0 is the new set, because NewProject left the list empty.
            CardSet set = Collection.CardCollection.CardSetList[0];
            SetText(set, cardText);
            ProgramFixture.Frames(1);
            return set;
        }

        /// <summary>
        /// Edits the first card's first front panel, which mirrors the blueprint root panel made a
        /// text panel above; a panel of any other kind fails the cast inside the update.
        /// </summary>
        static void SetText(CardSet set, string text)
        {
            History.EnqueueAction(CommandCatalog.UpdatePanelContent<TextPanelContent>(
                set.CardList[0].FrontLayers[0].Panels[0].Id, c => c.Text.Value = text));
        }

        /// <summary>
        /// Always reads through the current collection rather than a kept CardSet, so it still
        /// works after opening or restoring a project rebuilds the lists.
        /// </summary>
        static string CardText() =>
            ((TextPanelContent)Collection.CardCollection.CardSetList[0].CardList[0].FrontLayers[0].Panels[0].PanelContent).Text.Value;

        /// <summary>ProjectUtils.DoSave (ActionButtonActions.SaveProject); the file browser answers with folder.</summary>
        static string Save(string folder = null)
        {
            // With no folder, nothing is queued, so the browser gets no answer: a project that
            // already has a save file is written in place, and one without a save file is not
            // saved at all.
            if (folder != null) StandaloneFileBrowser.QueuedPaths.Enqueue(folder);
            return Logged(() =>
            {
                ProjectUtils.DoSave();
                ProgramFixture.Frames(2);
            });
        }

        /// <summary>
        /// ActionButtonActions.LoadProject: the file browser answers with path, and the upgrade
        /// question for an old project is answered "Load".
        /// </summary>
        static string OpenFromAppBar(string path)
        {
            // LoadProject is an instance method of a component, so a throwaway GameObject hosts
            // it; the object is destroyed once the log has been captured.
            var bar = new GameObject("ActionButtons").AddComponent<CardCreator.UI.ActionButtonActions>();
            StandaloneFileBrowser.QueuedPaths.Enqueue(path);
            string log = Logged(() =>
            {
                bar.LoadProject();
                ProgramFixture.Frames(1);
                // The alert only appears when the project needs upgrading; for a current project
                // nothing is found and nothing is clicked.
                var upgrade = UnityEngine.Object.FindObjectOfType<DialogAlert>();
                if (upgrade != null) upgrade.AffirmativeButtonClicked();
                ProgramFixture.Frames(1);
            });
            UnityEngine.Object.Destroy(bar.gameObject);
            return log;
        }

        /// <summary>
        /// Gathers every Unity log message raised while the action runs, one per line; the finally
        /// block unsubscribes even if the action throws, so callbacks don't pile up across tests.
        /// </summary>
        static string Logged(Action action)
        {
            var log = new StringBuilder();
            Application.LogCallback callback = (text, stack, type) => log.AppendLine(text);
            Application.logMessageReceived += callback;
            try { action(); }
            finally { Application.logMessageReceived -= callback; }
            return log.ToString();
        }

        static string[] ZipEntries(string zip)
        {
            // Returns each entry's full path inside the zip, so a name like "project.json" is
            // matched only if it sits at the zip's root.
            using (var archive = ZipFile.OpenRead(zip)) return archive.Entries.Select(e => e.FullName).ToArray();
        }

        /// <summary>
        /// Joins the text of every entry whose path begins with the prefix; for example,
        /// "cardsets/" gathers all card set JSON, so a card's text can be searched in one string.
        /// </summary>
        static string ZipText(string zip, string folder)
        {
            using (var archive = ZipFile.OpenRead(zip))
                return string.Concat(archive.Entries.Where(e => e.FullName.StartsWith(folder))
                    .Select(e => new StreamReader(e.Open()).ReadToEnd()));
        }

        /// <summary>Job 1: a new project replaces the open one with an empty, unsaved project.</summary>
        [Fact]
        public void NewProjectStartsEmpty()
        {
            NewProjectWithSet("Old", "x");
            // The old id and a non-default CardSpacing of 9 are recorded so the test can show that
            // NewProject replaces both.
            Guid oldId = PM.Id;
            Core.Get<ExportManager>().SetExportSettings(new PrintSettings { CardSpacing = 9 });
            bool raised = false;
            CardCreator.Events.EventListener listener = e => raised = true;
            PM.Events.AddListener(listener, CardCreator.Events.ProjectManagerOnNewProjectEvent.EVENT_TYPE);

            PM.NewProject(ScriptLocalization.Common.Unnamed);
            // The listener is removed straight away so it cannot fire again in later tests that
            // share the same ProjectManager.
            PM.Events.RemoveListener(listener, CardCreator.Events.ProjectManagerOnNewProjectEvent.EVENT_TYPE);

            Assert.True(raised);
            Assert.Equal("Unnamed", PM.Name);
            Assert.Equal(PM.Id, PM.Info.Id);
            Assert.NotEqual(oldId, PM.Id);
            Assert.Empty(PM.Formats);
            Assert.Empty(Collection.CardCollection.CardSetList);
            // Comparing with a freshly constructed PrintSettings shows that the spacing of 9 was
            // reset to the default.
            Assert.Equal(new PrintSettings().CardSpacing, Core.Get<ExportManager>().PrintSettings.CardSpacing);
            Assert.False(PM.SavePending);
            Assert.Null(PM.CurrentSaveFile);
        }

        /// <summary>Job 2: the first save asks for an empty folder and writes the folder project and a backup.</summary>
        [Fact]
        public void FirstSaveWritesFolderProject()
        {
            CardSet set = NewProjectWithSet("Heroes", "Alice");
            // The commands queued by the helper are what mark the project as needing a save.
            Assert.True(PM.SavePending);
            string folder = ProgramFixture.NewFolder("first");
            // The folder's last segment names the project file, so a folder ending in "first" gets
            // "first/first.cc".
            string name = Path.GetFileName(folder);

            string log = Save(folder);

            string cc = folder + "/" + name + ".cc";
            Assert.Contains("Project saved: " + cc, log);
            Assert.Equal(cc, PM.CurrentSaveFile.FullName);
            Assert.False(PM.SavePending);
            // The .cc file is only a small JSON marker whose "info" field names the folder format;
            // the project content lives under data/.
            Assert.Equal("Card Creator project folder", (string)JObject.Parse(File.ReadAllText(cc))["info"]);
            foreach (string dir in new[] { "assets/images", "assets/icon_gallery", "assets/images_inline", "output", "temp" })
                Assert.True(Directory.Exists(folder + "/" + dir), dir);
            // The .lock file marks backups/ as a backups folder; the last test relies on a .lock
            // beside an old project blocking its upgrade.
            Assert.True(File.Exists(folder + "/backups/.lock"));
            JObject project = JObject.Parse(File.ReadAllText(folder + "/data/project.json"));
            Assert.Equal(PM.Id.ToString(), (string)project["project_id"]);
            Assert.True(File.Exists(folder + "/data/blueprints/" + PM.Formats[0].Id + ".json"));
            string setJson = File.ReadAllText(folder + "/data/cardsets/" + set.Id + ".json");
            Assert.Contains("Heroes", setJson);
            Assert.Contains("Alice", setJson);
            foreach (string file in new[] { "variables", "export", "workspace" })
                Assert.True(File.Exists(folder + "/data/" + file + ".json"), file);
            // Exactly one zip must exist, so the first save makes one backup, and that backup
            // holds both project.json at its root and the card set text.
            string zip = Assert.Single(Directory.GetFiles(folder + "/backups", "*.zip"));
            Assert.Contains("project.json", ZipEntries(zip));
            Assert.Contains("Alice", ZipText(zip, "cardsets/"));
            // The saved project goes to the front of the recent list.
            Assert.Equal(cc, Core.Get<RecentProjectsManager>().Projects[0].Path);
        }

        /// <summary>Job 3: saving again writes the change and copies an image from outside into assets/images.</summary>
        [Fact]
        public void SaveCopiesOutsideImageIntoProject()
        {
            CardSet set = NewProjectWithSet("Heroes", "Alice");
            string folder = ProgramFixture.NewFolder("resave");
            Save(folder);
            // A 2×2 PNG is written in a separate folder, so the image starts outside the project.
            string picture = ProgramFixture.NewFolder("outside") + "/pic.png";
            File.WriteAllBytes(picture, new Texture2D(2, 2).EncodeToPNG());
            Guid backPanel = PM.Formats[0].BackLayers[0].RootPanels[0].Id;
            History.EnqueueAction(CommandCatalog.SetPanelContentType(backPanel, PanelType.Image));
            // The back panel's image is set to the absolute outside path; the save is expected to
            // copy it in and rewrite the reference.
            History.EnqueueAction(CommandCatalog.UpdatePanelContentFormat<ImagePanelContentFormat>(backPanel, c => c.Image = picture));
            SetText(set, "Bob");
            Assert.True(PM.SavePending);

            // No folder is queued, because the project already has a save file from the first save
            // and is written in place.
            string log = Save();

            Assert.Contains("Project saved: ", log);
            Assert.False(PM.SavePending);
            Assert.Equal(File.ReadAllBytes(picture), File.ReadAllBytes(folder + "/assets/images/pic.png"));
            // After saving, the blueprint in memory stores the %PROJECT% token instead of the
            // outside path, and the same token is written to the blueprint JSON.
            Assert.Equal("%PROJECT%/pic.png", ((ImagePanelContentFormat)PM.Formats[0].GetPanel(backPanel).PanelContentFormat).Image);
            Assert.Contains("%PROJECT%/pic.png", File.ReadAllText(folder + "/data/blueprints/" + PM.Formats[0].Id + ".json"));
            Assert.Contains("Bob", File.ReadAllText(folder + "/data/cardsets/" + set.Id + ".json"));
        }

        /// <summary>Job 4: a saved project opens with its blueprints, card sets, variables and export settings;
        /// a card set whose blueprint is gone is left out.</summary>
        [Fact]
        public void OpenRestoresSavedProject()
        {
            CardSet set = NewProjectWithSet("Heroes", "Alice");
            // The code replacer "hero" → "Alice" is checked after opening, both as a custom string
            // and as an entry in the variables list.
            History.EnqueueAction(CommandCatalog.AddCodeReplacer("hero", "Alice"));
            // Every field is moved off its default so that the JSON comparison after opening
            // catches any setting that was not saved or read back.
            var print = new PrintSettings
            {
                OutputFormatType = FormatType.Png, OutputImageHeight = 2000, ImageQuality = 55, PaperFormat = CardCreator.PDF.PaperFormat.AnsiB,
                RotatedPaper = true, ScaleOverride = 0.5f, CardSpacing = 7, PrintFaceType = PrintType.Front, ImageFileNameFormat = "%n",
                IntercalatePages = true, TabletopSimulatorSize = new Vector2Int(5, 4), ExportOptions = ExportOptions.PDF,
            };
            Core.Get<ExportManager>().SetExportSettings(print);
            string folder = ProgramFixture.NewFolder("open");
            Save(folder);
            // The id, blueprint id and path are captured before NewProject replaces the open
            // project.
            Guid id = PM.Id, formatId = PM.Formats[0].Id;
            string path = PM.CurrentSaveFile.FullName;
            string setFile = File.ReadAllText(folder + "/data/cardsets/" + set.Id + ".json");
            // The stray file copies the real set but swaps both its own id and its blueprint id
            // for new GUIDs, so it points to a blueprint that doesn't exist; Assert.Single below
            // shows that it is dropped when the project opens.
            File.WriteAllText(folder + "/data/cardsets/stray.json", setFile.Replace(set.Id.ToString(), Guid.NewGuid().ToString()).Replace(formatId.ToString(), Guid.NewGuid().ToString()));
            // Replacing the open project makes sure the values checked afterwards come from disk,
            // not from memory.
            PM.NewProject(ScriptLocalization.Common.Unnamed);

            OpenFromAppBar(path);

            Assert.Equal(id, PM.Id);
            Assert.Equal(path, PM.CurrentSaveFile.FullName);
            Assert.Equal(path, PM.LatestOpenedProject.FullName);
            Assert.Equal(formatId, Assert.Single(PM.Formats).Id);
            Assert.Equal("Heroes", Assert.Single(Collection.CardCollection.CardSetList).Name);
            Assert.Equal("Alice", CardText());
            Assert.Equal("Alice", Core.Get<CodeReplacementManager>().GetCustomString("hero"));
            Assert.Contains(Core.Get<VariablesManager>().Variables, v => v.Code == "hero");
            // Both settings objects are serialized to JSON and compared as text, which compares
            // every serialized field at once.
            Assert.Equal(JObject.FromObject(print).ToString(), JObject.FromObject(Core.Get<ExportManager>().PrintSettings).ToString());
            Assert.False(PM.SavePending);
            Assert.Equal(path, Core.Get<RecentProjectsManager>().Projects[0].Path);
        }

        // An old zip project at the oldest versions the converters take: project 0 (no id, formats
        // at the root), format 0, collection 0, variables 0, code replacements 0.
        static readonly Guid F = Guid.NewGuid(), L = Guid.NewGuid(), P = Guid.NewGuid(), S = Guid.NewGuid(), B = Guid.NewGuid(), I = Guid.NewGuid();

        /// <summary>
        /// Writes a zip named "Old Game.cc" with one legacy XML entry per file, plus art.png beside
        /// the zip rather than inside it; the conversion is expected to copy that image into
        /// assets/images.
        /// </summary>
        static string OldZipProject(string folder)
        {
            var files = new Dictionary<string, string>
            {
                ["projectInfo.cci"] = "<info compatibilityVersion=\"0\"/>",
                [F + ".ccf"] = $@"<format id=""{F}"" compatibilityVersion=""0""><name>Old Blueprint</name><description/>
<mainPanelId>{P}</mainPanelId><layoutSettings><width>60</width><height>90</height></layoutSettings>
<layers><frontLayers><layer id=""{L}""><layerName>Front</layerName><padding>0</padding><spacing>0</spacing><panels>
<panel id=""{P}""><panelName>Title</panelName><isEnabled>True</isEnabled><anchorMin>(0,0)</anchorMin><anchorMax>(1,1)</anchorMax>
<isFlipped>False</isFlipped><splitMode>None</splitMode><panelContentFormat panelType=""Text""><font>Lato</font>
<preferredFontSize>23</preferredFontSize><color>#000000FF</color><defaultValue>Name</defaultValue><textAnchor>MiddleCenter</textAnchor>
</panelContentFormat><children/></panel></panels></layer></frontLayers><backLayers><layer id=""{B}""><layerName>Back</layerName>
<padding>0</padding><spacing>0</spacing><panels><panel id=""{I}""><panelName>Art</panelName><isEnabled>True</isEnabled>
<anchorMin>(0,0)</anchorMin><anchorMax>(1,1)</anchorMax><isFlipped>False</isFlipped><splitMode>None</splitMode>
<panelContentFormat panelType=""Image""><defaultImage>%PROJECT%/art.png</defaultImage><defaultMask/><defaultTint>#FFFFFFFF</defaultTint>
</panelContentFormat><children/></panel></panels></layer></backLayers></layers></format>",
                ["collection.ccc"] = $@"<collection compatibilityVersion=""0""><name>Old Game</name><cardSets>
<cardSet id=""{S}""><name>Monsters</name><blueprintId>{F}</blueprintId><cardList><card id=""{Guid.NewGuid()}"">
<cardSetId>{S}</cardSetId><formatId>{F}</formatId><amount>3</amount><frontLayers><layer id=""{Guid.NewGuid()}"">
<formatLayerId>{L}</formatLayerId><panels><panel id=""{Guid.NewGuid()}""><formatPanelId>{P}</formatPanelId>
<panelContent panelType=""Text""><text>&lt;size=46&gt;Orc&lt;/size&gt;</text></panelContent></panel></panels></layer>
</frontLayers><backLayers><layer id=""{Guid.NewGuid()}""><formatLayerId>{B}</formatLayerId><panels><panel id=""{Guid.NewGuid()}"">
<formatPanelId>{I}</formatPanelId><panelContent panelType=""Image""><uri>%PROJECT%/art.png</uri><zoom>2</zoom><offset>(5,5)</offset>
<maskUri/><tint>#FF0000FF</tint></panelContent></panel></panels></layer></backLayers></card></cardList></cardSet></cardSets></collection>",
                ["data/variables.ccv"] = "<variables compatibilityVersion=\"0\"/>",
                ["data/codeReplacement.cccr"] = "<codeReplacements compatibilityVersion=\"0\"><codeReplacement><code>hero</code><value>Alice</value></codeReplacement></codeReplacements>",
                ["data/inlineGraphics.ccig"] = $"<inlineGraphics compatibilityVersion=\"0\"><inlineGraphic id=\"{Guid.NewGuid()}\"><name>coin</name><tint>#FFFFFFFF</tint><offset>(0,0)</offset><scale>(1,1)</scale></inlineGraphic></inlineGraphics>",
            };
            // The file name "Old Game" is expected to become the project name and the name of the
            // folder the project is converted into.
            string path = folder + "/Old Game.cc";
            File.WriteAllBytes(folder + "/art.png", new Texture2D(2, 2).EncodeToPNG());
            // Each entry gets its own StreamWriter, disposed before the next entry is made, so its
            // text is flushed into the archive.
            using (var archive = ZipFile.Open(path, ZipArchiveMode.Create))
                foreach (var file in files)
                    using (var writer = new StreamWriter(archive.CreateEntry(file.Key).Open()))
                        writer.Write(file.Value);
            return path;
        }

        /// <summary>Job 5: an old zip project is converted into a folder project that opens with its content.</summary>
        [Fact]
        public void OldZipProjectIsConvertedAndOpens()
        {
            PM.NewProject(ScriptLocalization.Common.Unnamed);
            string folder = ProgramFixture.NewFolder("legacy");
            string path = OldZipProject(folder);
            // This zip needs an upgrade, unlike the missing file in OpeningMissingProjectFails,
            // where the same check returns false.
            Assert.True(Core.Get<VersionManager>().ProjectUpgradeRequired(path));

            OpenFromAppBar(path);

            // The conversion makes a sibling folder named after the file and removes the original
            // zip; the original survives only as a *_legacy.cc copy in backups.
            Assert.Equal(folder + "/Old Game/Old Game.cc", PM.CurrentSaveFile.FullName);
            Assert.False(File.Exists(folder + "/Old Game.cc"));
            Assert.Single(Directory.GetFiles(folder + "/Old Game/backups", "*_legacy.cc"));
            Assert.Single(Directory.GetFiles(folder + "/Old Game/backups", "*.zip"));
            Assert.Equal("Old Game", PM.Name);
            CardFormat format = Assert.Single(PM.Formats);
            Assert.Equal(F, format.Id);
            Assert.Equal("Old Blueprint", format.Name);
            Assert.Equal(90f, format.LayoutSettings.Height);
            var text = (TextPanelContentFormat)format.GetPanel(P).PanelContentFormat;
            Assert.Equal("Name", text.DefaultValue);
            Assert.Equal(25, text.PreferredFontSize); // version 4 scales 23 up
            Assert.Equal(1f, text.LineSpacing);       // version 5 adds it
            Assert.Equal(PanelRotationType.Rot0, format.GetPanel(P).Rotation);
            Assert.Equal("%PROJECT%/art.png", ((ImagePanelContentFormat)format.GetPanel(I).PanelContentFormat).Image);
            Assert.True(File.Exists(folder + "/Old Game/assets/images/art.png"));
            CardSet set = Assert.Single(Collection.CardCollection.CardSetList);
            Assert.Equal("Monsters", set.Name);
            Assert.Equal(3, set.CardList[0].Amount);
            Assert.Equal("<size=50>Orc</size>", CardText()); // collection version 4 scales sizes
            var image = (ImagePanelContent)set.CardList[0].BackLayers[0].Panels[0].PanelContent;
            Assert.Equal("%PROJECT%/art.png", image.Uri);
            Assert.Equal(2f, image.Zoom.Value);               // version 5 marks it set
            // The old offset (5,5) does not survive, while the zoom of 2 and the red tint do.
            Assert.Equal(Vector2.zero, image.Offset.Value);   // version 6 resets it
            Assert.Equal("#FF0000FF", image.Tint.Value.ToHexadecimal()); // version 3 marks a coloured tint set
            Assert.Equal("Alice", Core.Get<CodeReplacementManager>().GetCustomString("hero"));
            Assert.Contains(Core.Get<VariablesManager>().Variables, v => v.Code == "hero");
            Assert.NotNull(Core.Get<InlineGraphicsManager>().Get("coin"));
        }

        /// <summary>Job 6: the recent list is stored in PlayerPrefs, read back on the next start, newest first, files that went missing dropped.</summary>
        [Fact]
        public void RecentProjectsAreKeptAndPruned()
        {
            // No project is created here; the test works on the recent list alone, through its
            // PlayerPrefs storage.
            var recent = Core.Get<RecentProjectsManager>();
            string folder = ProgramFixture.NewFolder("recent");
            string a = folder + "/a.cc", b = folder + "/b.cc";
            File.WriteAllText(a, "{}");
            File.WriteAllText(b, "{}");
            recent.AddOrUpdateProject(a);
            recent.AddOrUpdateProject(b);
            // Adding a again moves it rather than duplicating it, so a appears once and is the
            // newest entry.
            recent.AddOrUpdateProject(a);
            Assert.Single(recent.Projects, p => p.Path == a);

            recent.Save();
            // The stored key carries a "db_" prefix in front of the "recentProjectsId" name that
            // DataBase.Save is given in QuitSavesRecentListAndCopiesLog.
            string stored = PlayerPrefs.GetString("db_recentProjectsId");
            Assert.Contains(a, stored);
            Assert.Contains(b, stored);
            File.Delete(b);
            // The list is emptied before Load, so what follows comes only from the stored string;
            // b is deleted first so that Load has a missing file to drop.
            recent.Projects.Clear();
            recent.Load();

            Assert.Equal(a, recent.Projects[0].Path);
            Assert.DoesNotContain(recent.Projects, p => p.Path == b);

            // At most ten are kept: the oldest goes.
            for (int i = 0; i < 11; i++) recent.AddOrUpdateProject(folder + "/" + i + ".cc");
            Assert.Equal(10, recent.Projects.Count);
            Assert.Equal(folder + "/10.cc", recent.Projects[0].Path);
            Assert.DoesNotContain(recent.Projects, p => p.Path == folder + "/0.cc");
            recent.Load();
        }

        /// <summary>Job 7: with unsaved changes, a backup is zipped once the 300 s interval has passed on the frame loop.</summary>
        [Fact]
        public void AutomaticBackupAfterInterval()
        {
            CardSet set = NewProjectWithSet("Heroes", "Alice");
            string folder = ProgramFixture.NewFolder("auto");
            Save(folder);
            // A second backup copy goes under the user data folder, keyed by the project name
            // (Unnamed here) and the project id.
            string userBackups = Application.persistentDataPath + "/backups/Unnamed/" + PM.Id;
            // The zips made by the first save are deleted from both places, so only the automatic
            // backup can be counted.
            foreach (string zip in Directory.GetFiles(folder + "/backups", "*.zip").Concat(Directory.GetFiles(userBackups))) File.Delete(zip);
            SetText(set, "Bob");

            // Each frame passes 100 s: two frames reach 200 s, short of the 300 s interval, so no
            // zip yet; the third frame reaches 300 s and the backup is written.
            ProgramFixture.Frames(2, 100f);
            Assert.Empty(Directory.GetFiles(folder + "/backups", "*.zip"));
            ProgramFixture.Frames(1, 100f);

            string backup = Assert.Single(Directory.GetFiles(folder + "/backups", "*.zip"));
            Assert.Contains("Bob", ZipText(backup, "cardsets/"));
            Assert.Single(Directory.GetFiles(userBackups, "*.zip"));
            // The temp/data staging folder used to build the zip is removed afterwards.
            Assert.False(Directory.Exists(folder + "/temp/data"));
            // The backup does not save the project: the card set file still lacks "Bob", and the
            // project still needs a save.
            Assert.DoesNotContain("Bob", File.ReadAllText(folder + "/data/cardsets/" + set.Id + ".json"));
            Assert.True(PM.SavePending);

            // No new change: the interval passes again without a backup.
            File.Delete(backup);
            // Four frames of 100 s pass the interval again, but with no change since the last
            // backup, nothing is zipped.
            ProgramFixture.Frames(4, 100f);
            Assert.Empty(Directory.GetFiles(folder + "/backups", "*.zip"));
        }

        /// <summary>Job 8: a backup is listed and restored; unsaved work is first kept as a backup after the alert's answer.</summary>
        [Fact]
        public void RestoreBackupKeepsUnsavedWork()
        {
            CardSet set = NewProjectWithSet("Heroes", "Alice");
            string folder = ProgramFixture.NewFolder("restore");
            Save(folder);
            string old = Directory.GetFiles(folder + "/backups", "*.zip")[0];
            // The right side is evaluated before old is assigned, so the original file is moved
            // and old then holds the new path; the old date makes it the last entry in the list.
            File.Move(old, old = folder + "/backups/2000-01-01_00-00-00.zip");
            SetText(set, "Bob");
            Save();
            SetText(set, "Carol");
            var backups = Core.Get<BackupManager>();

            // The first entry is the current save file, marked as latest, and the renamed, oldest
            // zip comes last.
            BackupData[] list = backups.GetBackups();
            Assert.True(list[0].IsLatest);
            Assert.Equal(PM.CurrentSaveFile.FullName, list[0].Path);
            Assert.Equal(old, list.Last().Path);

            // Loading asks through an alert first, so the card keeps "Carol" until the affirmative
            // answer is given.
            backups.LoadBackup(list.Last());
            Assert.Equal("Carol", CardText());
            UnityEngine.Object.FindObjectOfType<DialogAlert>().AffirmativeButtonClicked();
            ProgramFixture.Frames(1);

            Assert.Equal("Alice", CardText());
            Assert.True(backups.IsBackupActive);
            Assert.False(PM.SavePending);
            Assert.Equal(folder + "/" + Path.GetFileName(folder) + ".cc", PM.CurrentSaveFile.FullName);
            // The temp/backup folder used for the restore is removed, and the unsaved "Carol"
            // state has been zipped into backups.
            Assert.False(Directory.Exists(folder + "/temp/backup"));
            Assert.Contains(Directory.GetFiles(folder + "/backups", "*.zip"), z => ZipText(z, "cardsets/").Contains("Carol"));

            // Saving a restored backup asks first; once accepted the restored state replaces the saved one.
            Save();
            // Saving while a backup is active raises an alert; only after it is accepted is the
            // restored "Alice" written over the saved "Bob".
            UnityEngine.Object.FindObjectOfType<DialogAlert>().AffirmativeButtonClicked();
            ProgramFixture.Frames(1);
            Assert.False(backups.IsBackupActive);
            Assert.Contains("Alice", File.ReadAllText(folder + "/data/cardsets/" + set.Id + ".json"));

            // A backup of the memory leaves the project unsaved.
            SetText(Collection.CardCollection.CardSetList[0], "Dan");
            PM.SaveCurrentMemoryBackup();
            Assert.True(PM.SavePending);
        }

        /// <summary>Job 9: quitting with nothing unsaved saves the recent list and copies the log into the project.</summary>
        [Fact]
        public void QuitSavesRecentListAndCopiesLog()
        {
            NewProjectWithSet("Heroes", "Alice");
            string folder = ProgramFixture.NewFolder("quit");
            Save(folder);
            string path = PM.CurrentSaveFile.FullName;
            PM.LoadProject(path);
            // The stored recent list is overwritten with an empty one, so finding the path
            // afterwards shows that quitting wrote it.
            Core.Get<DataBase>().Save("recentProjectsId", new List<RecentProjectData>());
            Assert.False(PM.SavePending);

            // Quitting is expected to set EngineLoop.HasQuit, write the recent list and copy the
            // session log into temp/logs.
            Application.Quit();

            Assert.True(EngineLoop.HasQuit);
            Assert.Contains(path, PlayerPrefs.GetString("db_recentProjectsId"));
            string log = Assert.Single(Directory.GetFiles(folder + "/temp/logs", "*.txt"));
            // The copied log holds this session's messages, including the save done earlier in the
            // test.
            Assert.Contains("Project saved: " + path, File.ReadAllText(log));
        }

        /// <summary>Save as into a folder that isn't empty is refused, and a cancelled folder question saves nothing.</summary>
        [Fact]
        public void SaveAsRefusesNonEmptyFolder()
        {
            NewProjectWithSet("Heroes", "Alice");
            string folder = ProgramFixture.NewFolder("full");
            // One file is enough to make the folder non-empty.
            File.WriteAllText(folder + "/keep.txt", "mine");

            string log = Save(folder);

            Assert.Contains("The folder " + folder + " is not empty", log);
            Assert.Contains("The project could not be saved in " + folder, log);
            // Nothing was written: the folder still holds only the user's file, and the project
            // has no save file.
            Assert.Equal(new[] { folder + "/keep.txt" }, Directory.GetFileSystemEntries(folder));
            Assert.Null(PM.CurrentSaveFile);
            Assert.True(PM.SavePending);

            // The second Save has no folder queued and no save file to write to, so the save is
            // cancelled without logging a toast.
            Assert.DoesNotContain("[Toast]", Save());
            Assert.Null(PM.CurrentSaveFile);
        }

        /// <summary>A project file that doesn't exist fails to open (SplashView then shows "could not be loaded").</summary>
        [Fact]
        public void OpeningMissingProjectFails()
        {
            NewProjectWithSet("Heroes", "Alice");
            string path = ProgramFixture.NewFolder("missing") + "/gone.cc";

            // A missing file needs no upgrade, so opening it goes straight to LoadProject, which
            // throws.
            Assert.False(Core.Get<VersionManager>().ProjectUpgradeRequired(path));
            Assert.ThrowsAny<Exception>(() => PM.LoadProject(path));
            Assert.Null(PM.CurrentSaveFile);
            Assert.DoesNotContain(Core.Get<RecentProjectsManager>().Projects, p => p.Path == path);
        }

        /// <summary>An old zip project inside a backups folder (next to its .lock) is not upgraded.</summary>
        [Fact]
        public void OldProjectInsideBackupsIsNotUpgraded()
        {
            PM.NewProject(ScriptLocalization.Common.Unnamed);
            string folder = ProgramFixture.NewFolder("backups");
            // A .lock like the one a first save puts in backups/ makes this folder count as a
            // backups folder.
            File.WriteAllText(folder + "/.lock", "");
            string path = OldZipProject(folder);

            string log = OpenFromAppBar(path);

            Assert.Contains("Old projects can't be upgraded inside the backups folder", log);
            // The refusal leaves the zip where it was, makes no converted folder, and opens
            // nothing.
            Assert.True(File.Exists(path));
            Assert.False(Directory.Exists(folder + "/Old Game"));
            Assert.Null(PM.CurrentSaveFile);
        }
    }
}
