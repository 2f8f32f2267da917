using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Atto;
using CardCreator.Events;
using CardCreator.Logic;
using CardCreator.Models;
using CardCreator.PDF;
using CardCreator.UI;
using CardCreator.Utils;
using I2.Loc;
using Newtonsoft.Json.Linq;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using RSG;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace CardCreator.Tests
{
    /// <summary>
    /// Jobs 28-30, 32 and 33: export settings, the export of images, PDF and tabletop sheets,
    /// renaming cards in a tabletop save, preferences, and the event log.
    /// </summary>
    [Collection("Program")]
    public class OutputTests
    {
        static ProjectManager Project => Core.Get<ProjectManager>();
        static CollectionManager Collection => Core.Get<CollectionManager>();
        static ExportManager Export => Core.Get<ExportManager>();

        /// <summary>SplashView.NewDeck, then a set on a new blueprint holding the given number of cards.</summary>
        static CardSet NewProjectWithSet(int cards)
        {
            Project.NewProject(ScriptLocalization.Common.Unnamed);
            ProgramFixture.Frames(1);
            return AddSet(cards);
        }

        /// <summary>A set on a new blueprint of the given size (the default blueprint's when none).</summary>
        static CardSet AddSet(int cards, float width = 0, float height = 0)
        {
            Guid blueprint = Guid.NewGuid();
            Project.NewFormat(ScriptLocalization.Collection.NewBlueprint, "", blueprint);
            if (width > 0)
            {
                Core.Get<FormatManager>().SetWidth(width);
                Core.Get<FormatManager>().SetHeight(height);
            }
            CardSet set = Collection.AddCardSet(ScriptLocalization.Common.Unnamed, blueprint);
            while (set.CardList.Count < cards)
            {
                Collection.AddCard(set.Id);
            }
            return set;
        }

        /// <summary>Saves into an empty folder as DoSaveAs does; returns the project file.</summary>
        static string Save()
        {
            string folder = ProgramFixture.NewFolder("output");
            Core.Get<VersionManager>().CreateFolderStructure(folder);
            string file = folder + "/" + new DirectoryInfo(folder).Name + ".cc";
            Project.SaveProject(folder, file);
            ProgramFixture.Frames(1);
            return file;
        }

        /// <summary>The export screen, inactive: its scene references (buttons, preview) are absent.</summary>
        static OutputScreenView OutputScreen()
        {
            GameObject screen = new GameObject("OutputScreen");
            screen.SetActive(false);
            return screen.AddComponent<OutputScreenView>();
        }

        static List<string> Log(Action action)
        {
            List<string> lines = new List<string>();
            Application.LogCallback handler = (message, trace, type) => lines.Add(message);
            Application.logMessageReceived += handler;
            try
            {
                action();
            }
            finally
            {
                Application.logMessageReceived -= handler;
            }
            return lines;
        }

        /// <summary>The colour the test paints a card's side with: one per card and side, none black.</summary>
        static Color32 Paint(CardInfo card, CardSide side)
        {
            int i = Collection.CardCollection.CardSetList.SelectMany(s => s.CardList).ToList().IndexOf(card);
            byte shade = (byte)(30 + 40 * i);
            return side == CardSide.Front ? new Color32(shade, 200, 90, 255) : new Color32(90, shade, 200, 255);
        }

        static void AssertColour(Color32 expected, Color actual)
        {
            Color32 colour = actual;
            Assert.True(Math.Abs(expected.r - colour.r) < 16 && Math.Abs(expected.g - colour.g) < 16 && Math.Abs(expected.b - colour.b) < 16,
                "expected " + expected + ", found " + colour);
        }

        static Texture2D Decode(byte[] bytes)
        {
            Texture2D texture = new Texture2D(2, 2);
            Assert.True(texture.LoadImage(bytes));
            return texture;
        }

        static readonly FieldInfo GeneratorField = typeof(CardPreviewManager).GetField("generator", BindingFlags.NonPublic | BindingFlags.Instance);
        static readonly FieldInfo RequestsField = typeof(ThumbnailGenerator).GetField("requests", BindingFlags.NonPublic | BindingFlags.Instance);

        /// <summary>
        /// Saves the project, asks for the print of all cards (PrintPanelView's "All"), lets the
        /// test choose on the export screen, presses its export button and runs frames until the
        /// export completes; returns the export's folder. The card images come from the scene's
        /// ThumbnailGenerator, which renders them with a camera: here the program's own generator,
        /// kept inactive (no render), queues the requests and the test answers each with an image
        /// it paints, at the size the generator renders (or as answer does).
        /// </summary>
        static string ExportAll(Action<OutputScreenView> choose, Action<Promise<Texture2D>, Texture2D> answer = null, bool completes = true)
        {
            string folder = Path.GetDirectoryName(Save());
            OutputUtils.RequestPrint();
            OutputScreenView screen = OutputScreen();
            choose(screen);
            GameObject scene = new GameObject("ThumbnailGenerator");
            ThumbnailGenerator generator = scene.AddComponent<ThumbnailGenerator>();
            scene.SetActive(false);
            CardPreviewManager previews = Core.Get<CardPreviewManager>();
            object sceneGenerator = GeneratorField.GetValue(previews);
            GeneratorField.SetValue(previews, generator);
            bool complete = false;
            Action<bool> onComplete = ok => complete = ok;
            Export.OnExportComplete += onComplete;
            try
            {
                screen.DoExportPDF();
                for (int i = 0; i < 100 && !complete; i++)
                {
                    IList requests = (IList)RequestsField.GetValue(generator);
                    object[] pending = requests.Cast<object>().ToArray();
                    requests.Clear();
                    foreach (object request in pending)
                    {
                        Type type = request.GetType();
                        CardInfo card = (CardInfo)type.GetField("card").GetValue(request);
                        LayoutSettings layout = Project.Formats.Find(f => f.Id == card.FormatId).LayoutSettings;
                        float scale = (float)type.GetField("maxCardSize").GetValue(request) / Mathf.Max(layout.Width, layout.Height);
                        Texture2D image = new Texture2D(Mathf.CeilToInt(layout.Width * scale), Mathf.CeilToInt(layout.Height * scale));
                        image.SetPixels32(Enumerable.Repeat(Paint(card, (CardSide)type.GetField("side").GetValue(request)), image.width * image.height).ToArray());
                        (answer ?? ((promise, texture) => promise.Resolve(texture)))((Promise<Texture2D>)type.GetField("promise").GetValue(request), image);
                    }
                    ProgramFixture.Frames(1, 0.5f);
                }
            }
            finally
            {
                Export.OnExportComplete -= onComplete;
                GeneratorField.SetValue(previews, sceneGenerator);
                if (!complete)
                {
                    // Closing the progress dialog cancels the export.
                    Object.FindObjectOfType<MaterialUI.DialogProgress>()?.Hide();
                }
                Object.Destroy(scene);
                Object.Destroy(screen.gameObject);
                ProgramFixture.Frames(1);
            }
            Assert.True(complete == completes, completes ? "the export did not complete" : "the export was not cancelled");
            return Directory.GetDirectories(folder + "/output").Single();
        }

        /// <summary>The card images a PDF page draws, in drawing order: centre colour and lower-left corner.</summary>
        static List<(Color32 colour, float x, float y)> PageCards(PdfPage page, out int guideLines)
        {
            string content = Encoding.ASCII.GetString(page.Contents.CreateSingleContent().Stream.UnfilteredValue);
            PdfDictionary images = page.Resources.Elements.GetDictionary("/XObject");
            guideLines = Regex.Matches(content, @" l\s+S").Count;
            return Regex.Matches(content, @"cm /(\w+) Do").Cast<Match>().Select(m =>
            {
                string[] matrix = content.Substring(0, m.Index).Split(' ').Reverse().Skip(1).Take(2).ToArray();
                Texture2D image = Decode(((PdfDictionary)images.Elements.GetReference("/" + m.Groups[1].Value).Value).Stream.Value);
                return (DataTests.Pixel(image, image.width / 2, image.height / 2), float.Parse(matrix[1]), float.Parse(matrix[0]));
            }).ToList();
        }

        /// <summary>
        /// Job 28: the export screen's setters change the print settings (clamped where the screen
        /// clamps), the export request for all cards or for one set gives its pages, unique and
        /// total cards, and the settings are saved in export.json and read back on open.
        /// </summary>
        [Fact]
        public void ExportSettingsAreSetSavedAndReadBack()
        {
            CardSet first = NewProjectWithSet(2);
            Collection.UpdateCardAmount(first.CardList[0].Id, 10);
            Collection.UpdateCardAmount(first.CardList[1].Id, 9);
            CardSet second = AddSet(1);
            OutputUtils.RequestPrint();
            Assert.Equal(4, Export.ExportCardData.ExportOutput.TotalPages);

            OutputScreenView screen = OutputScreen();
            screen.SetImageFormat((int)FormatType.Png);
            screen.SetDpi("300"); // 88.9 mm is 3.5 in
            Assert.Equal(1050, Export.PrintSettings.OutputImageHeight);
            screen.SetImageHeight("5000");
            screen.SetImageQuality(2);
            screen.SetSize((int)PaperFormat.IsoA3);
            screen.SetCardSpacing(0);
            screen.SetScaleOverride(9);
            Assert.Equal(4f, screen.ScaleOverride);
            screen.SetScaleOverride(1);
            screen.SetPrintFaces(PrintType.Front);
            screen.SetIntercalatePages(true);
            screen.SetTabletopSimulatorSize(new Vector2(12.7f, 1));
            screen.SetImageFileNameFormat("%i");
            screen.SetExportOptions(ExportOptions.PDF | ExportOptions.Tabletop);
            // A3 without spacing holds 4 x 4 cards: 20 cards on 2 pages.
            Assert.Equal(16, Export.GetMaxCardsPerSheet(0));
            Assert.Equal((3, 20, 2), (Export.UniqueCardCount(), Export.CardCount(), screen.TotalPageNumber()));
            OutputUtils.RequestPrint(first);
            Assert.Equal((2, 19, 2), (Export.UniqueCardCount(), Export.CardCount(), screen.TotalPageNumber()));
            OutputUtils.RequestPrint(second);
            Assert.Equal((1, 1, 1), (Export.UniqueCardCount(), Export.CardCount(), screen.TotalPageNumber()));
            Object.Destroy(screen.gameObject);

            string file = Save();
            JObject saved = JObject.Parse(File.ReadAllText(Path.GetDirectoryName(file) + "/data/export.json"));
            Assert.Equal(("png", 2400, "isoa3", "(10,2)"), ((string)saved["image_format"], (int)saved["image_height"], (string)saved["paper_size"], (string)saved["tts_grid"]));
            Assert.Equal((false, true, true), ((bool)saved["export_images"], (bool)saved["export_pdf"], (bool)saved["export_tts"]));

            Project.NewProject(ScriptLocalization.Common.Unnamed);
            Assert.Equal(PaperFormat.IsoA4, Export.PrintSettings.PaperFormat);
            Project.LoadProject(file);
            ProgramFixture.Frames(1);
            PrintSettings read = Export.PrintSettings;
            Assert.Equal((FormatType.Png, 2400, 2, PaperFormat.IsoA3, 0, 1f), (read.OutputFormatType, read.OutputImageHeight, read.ImageQuality, read.PaperFormat, read.CardSpacing, read.ScaleOverride));
            Assert.Equal((PrintType.Front, true, new Vector2Int(10, 2), "%i", ExportOptions.PDF | ExportOptions.Tabletop),
                (read.PrintFaceType, read.IntercalatePages, read.TabletopSimulatorSize, read.ImageFileNameFormat, read.ExportOptions));
            Project.NewProject(ScriptLocalization.Common.Unnamed);
        }

        /// <summary>
        /// Job 29: with every option on, the export writes each card's front and back image, a
        /// front and a back PDF (opened by a PDF reader) and tabletop sheets of card images, all
        /// from the card images the ThumbnailGenerator gives.
        /// </summary>
        [Fact]
        public void ExportWritesImagesPdfAndTabletopSheets()
        {
            CardSet set = NewProjectWithSet(2);
            string output = ExportAll(screen => { });
            string[] images = Directory.GetFiles(output + "/images").Select(Path.GetFileName).OrderBy(x => x).ToArray();
            Assert.Equal(new[] { "0 - Unnamed (Back).jpg", "0 - Unnamed (Front).jpg", "1 - Unnamed (Back).jpg", "1 - Unnamed (Front).jpg" }, images);
            AssertColour(Paint(set.CardList[1], CardSide.Back), DataTests.Pixel(Decode(File.ReadAllBytes(output + "/images/1 - Unnamed (Back).jpg")), 300, 500));

            string name = Path.GetFileName(output);
            foreach (string side in new[] { "front", "back" })
            {
                PdfDocument pdf = PdfReader.Open(output + "/pdf/" + name + "_" + side + ".pdf", PdfDocumentOpenMode.Import);
                Assert.Equal((1, 595.0, 842.0), (pdf.PageCount, pdf.Pages[0].Width.Point, pdf.Pages[0].Height.Point));
                Assert.Equal(2, PageCards(pdf.Pages[0], out _).Count);
            }

            Assert.Equal(new[] { "1b.jpg", "1f.jpg" }, Directory.GetFiles(output + "/tts").Select(Path.GetFileName).OrderBy(x => x));
            Texture2D sheet = Decode(File.ReadAllBytes(output + "/tts/1f.jpg"));
            int cellWidth = sheet.width / 10, cellHeight = sheet.height / 7;
            Assert.Equal((4090, 4011), (sheet.width, sheet.height));
            AssertColour(Paint(set.CardList[0], CardSide.Front), DataTests.Pixel(sheet, cellWidth / 2, sheet.height - cellHeight / 2));
            AssertColour(Paint(set.CardList[1], CardSide.Front), DataTests.Pixel(sheet, cellWidth * 3 / 2, sheet.height - cellHeight / 2));
            AssertColour(Color.black, DataTests.Pixel(sheet, sheet.width - cellWidth / 2, cellHeight / 2));
            AssertColour(Paint(set.CardList[0], CardSide.Back), DataTests.Pixel(Decode(File.ReadAllBytes(output + "/tts/1b.jpg")), cellWidth / 2, sheet.height - cellHeight / 2));
        }

        /// <summary>
        /// A card image that fails ends the images, the PDF and the tabletop sheets with the error
        /// toast, and the export goes on to its end; closing the dialog while the PDF waits cancels
        /// the export and puts back the print type the PDF had switched.
        /// </summary>
        [Fact]
        public void FailedCardImagesAndACancelEndTheExport()
        {
            NewProjectWithSet(1);
            List<string> log = Log(() => ExportAll(screen => { }, (promise, texture) => promise.Reject(new Exception("no camera"))));
            Assert.Equal(6, log.Count(l => l == "[Toast] Export failed: no camera"));

            ExportAll(screen =>
            {
                screen.SetPrintFaces(PrintType.Back);
                screen.SetExportOptions(ExportOptions.PDF);
            }, (promise, texture) => { }, false);
            Assert.Equal((false, PrintType.Front), (Export.IsExporting, Export.PrintSettings.PrintType));
        }

        /// <summary>A border drawn on a page of the program's PDF back end lies inside the page, its margin in millimetres.</summary>
        [Fact]
        public void PageBorderLiesInsideThePage()
        {
            string path = ProgramFixture.NewFolder("border") + "/border.pdf";
            IPdfDocument doc = Core.Get<IPdfFactory>().Create("Border", "Test");
            doc.AddPage(PaperFormat.IsoA4, false).DrawBorder(10);
            doc.SavePDF(path);
            PdfPage page = PdfReader.Open(path, PdfDocumentOpenMode.Import).Pages[0];
            string content = Encoding.ASCII.GetString(page.Contents.CreateSingleContent().Stream.UnfilteredValue);
            Assert.Contains("28 28 536 785 re", content);
        }

        /// <summary>
        /// Cards per sheet: each card takes its size plus the spacing (and bleed) on both sides;
        /// rotating the paper swaps its sides; a card too large still gets one per sheet. Cut
        /// guide crosses are sized from the spacing.
        /// </summary>
        [Fact]
        public void CardsPerSheetFollowPaperCardSizeSpacingAndBleed()
        {
            Func<PrintSettings, int, (int, int, int)> grid = (settings, bleed) => (
                ExportManagerUtils.GetMaxHorizontalCards(settings, 63.5f, bleed),
                ExportManagerUtils.GetMaxVerticalCards(settings, 88.9f, bleed),
                ExportManagerUtils.GetMaxCardPerSheet(settings, 63.5f, 88.9f, bleed));
            Assert.Equal((2, 3, 6), grid(new PrintSettings(), 0));
            Assert.Equal((2, 2, 4), grid(new PrintSettings(), 3));
            Assert.Equal((3, 3, 9), grid(new PrintSettings { CardSpacing = 0 }, 0));
            Assert.Equal((4, 2, 8), grid(new PrintSettings { RotatedPaper = true }, 0));
            Assert.Equal((2, 2, 4), grid(new PrintSettings { PaperFormat = PaperFormat.AnsiA }, 0));
            Assert.Equal((1, 1, 1), grid(new PrintSettings { ScaleOverride = 4 }, 0));
            // Cut guides: crosses 0.8 and 0.4 times the spacing away and long, at most 3 mm.
            Export.SetExportSettings(new PrintSettings { CardSpacing = 10 });
            Assert.Equal((3, 3), (Export.CrossOffset(), Export.CrossLength()));
            Export.SetExportSettings(new PrintSettings { CardSpacing = 2 });
            Assert.Equal((1, 0), (Export.CrossOffset(), Export.CrossLength()));
            Export.SetExportSettings(new PrintSettings());
            Assert.Equal((3, 2), (Export.CrossOffset(), Export.CrossLength()));
        }

        /// <summary>
        /// Interleaved PDF: each sheet's front page is followed by its back page, on which every
        /// card's back sits in the mirrored column, behind its front; the pages take the paper
        /// chosen on the screen and carry cut guides at the sheet's outer and inner card edges.
        /// </summary>
        [Fact]
        public void InterleavedPdfPutsEachBackBehindItsFront()
        {
            CardSet set = NewProjectWithSet(5);
            string output = ExportAll(screen =>
            {
                screen.SetSize((int)PaperFormat.AnsiA);
                screen.SetIntercalatePages(true);
                screen.SetExportOptions(ExportOptions.PDF);
            });
            PdfDocument pdf = PdfReader.Open(Directory.GetFiles(output + "/pdf").Single(), PdfDocumentOpenMode.Import);
            Assert.Equal(4, pdf.PageCount);
            Assert.All(pdf.Pages.Cast<PdfPage>(), page => Assert.Equal((612.0, 792.0), (page.Width.Point, page.Height.Point)));
            // AnsiA holds 2 x 2 cards: cards 0-3 on the first sheet, card 4 on the second.
            var fronts = PageCards(pdf.Pages[0], out int guides);
            Assert.Equal(4 * (2 + 2) + 2 * 2 + 2 * 2, guides);
            for (int sheet = 0; sheet < 2; sheet++)
            {
                var front = PageCards(pdf.Pages[2 * sheet], out guides);
                var back = PageCards(pdf.Pages[2 * sheet + 1], out guides);
                Assert.Equal(sheet == 0 ? 4 : 1, back.Count);
                for (int i = 0; i < back.Count; i++)
                {
                    CardInfo card = set.CardList[4 * sheet + i];
                    AssertColour(Paint(card, CardSide.Front), front[i].colour);
                    AssertColour(Paint(card, CardSide.Back), back[i].colour);
                    // The slot beside it in the same row: i ^ 1 on a sheet two cards wide.
                    Assert.Equal((fronts[i ^ 1].x, fronts[i ^ 1].y), (back[i].x, back[i].y));
                }
            }
        }

        /// <summary>
        /// Tabletop sheets: the screen keeps the grid within 2..10 by 2..7; each sheet holds one
        /// card fewer than its grid, leaving the last cell empty, and each card size gets its own
        /// sheets, numbered on after the previous size's.
        /// </summary>
        [Fact]
        public void TabletopSheetsLeaveTheLastCellEmpty()
        {
            CardSet set = NewProjectWithSet(4);
            CardSet square = AddSet(1, 50, 50);
            string tts = ExportAll(screen =>
            {
                screen.SetTabletopSimulatorSize(new Vector2(12, 9));
                Assert.Equal(new Vector2Int(10, 7), screen.TabletopSimulatorSize);
                screen.SetTabletopSimulatorSize(new Vector2(1, 0));
                Assert.Equal(new Vector2Int(2, 2), screen.TabletopSimulatorSize);
                screen.SetPrintFaces(PrintType.Front);
                screen.SetExportOptions(ExportOptions.Tabletop);
            }) + "/tts/";
            Assert.Equal(new[] { "1f.jpg", "2f.jpg", "3f.jpg" }, Directory.GetFiles(tts).Select(Path.GetFileName).OrderBy(x => x));
            Func<string, Color[]> cells = file =>
            {
                Texture2D sheet = Decode(File.ReadAllBytes(tts + file));
                int w = sheet.width / 2, h = sheet.height / 2;
                // Top left, top right, bottom left, bottom right.
                return new Color[] { DataTests.Pixel(sheet, w / 2, h * 3 / 2), DataTests.Pixel(sheet, w * 3 / 2, h * 3 / 2), DataTests.Pixel(sheet, w / 2, h / 2), DataTests.Pixel(sheet, w * 3 / 2, h / 2) };
            };
            Color[] first = cells("1f.jpg");
            for (int i = 0; i < 3; i++)
            {
                AssertColour(Paint(set.CardList[i], CardSide.Front), first[i]);
            }
            AssertColour(Color.black, first[3]);
            AssertColour(Paint(set.CardList[3], CardSide.Front), cells("2f.jpg")[0]);
            AssertColour(Paint(square.CardList[0], CardSide.Front), cells("3f.jpg")[0]);
        }

        /// <summary>
        /// The export is refused, with a toast, when no export option is chosen, when the project
        /// was never saved (the output folder sits beside the save file), and when there are no cards.
        /// </summary>
        [Fact]
        public void ExportIsRefusedWithoutOptionsSaveFileOrCards()
        {
            NewProjectWithSet(1);
            OutputUtils.RequestPrint();
            OutputScreenView screen = OutputScreen();
            screen.SetExportOptions(ExportOptions.None);
            Assert.Equal(new[] { "[Toast] " + ScriptLocalization.Export.NoOptions }, Log(screen.DoExportPDF));
            screen.SetExportOptions(ExportOptions.All);
            Assert.Equal(new[] { "[Toast] " + ScriptLocalization.Project.SaveFirst }, Log(screen.DoExportPDF));
            Project.NewProject(ScriptLocalization.Common.Unnamed);
            Save();
            OutputUtils.RequestPrint();
            Assert.Equal(new[] { "[Toast] " + ScriptLocalization.Export.NoCards }, Log(screen.DoExportPDF));
            Object.Destroy(screen.gameObject);
            Assert.Empty(Directory.GetDirectories(Project.CurrentSaveFile.Directory.FullName + "/output"));
        }

        /// <summary>
        /// Job 30: the cards of a tabletop save's custom decks, in CardID order, take the titles of
        /// the exported cards with tags and spaces removed; cards beyond them and other objects are kept.
        /// </summary>
        [Fact]
        public void TabletopSaveCardsAreRenamed()
        {
            CardSet set = NewProjectWithSet(2);
            FormatManager formats = Core.Get<FormatManager>();
            Guid title = formats.CardFormat.FrontLayers[0].RootPanels[0].Id;
            formats.SetPanelContentType(title, PanelType.Text);
            string[] texts = { "<b>Fire</b> Ball", " Ice\tWall " };
            for (int i = 0; i < 2; i++)
            {
                Collection.UpdatePanelContent<TextPanelContent>(set.CardList[i].FindPanel(p => p.FormatPanelId == title).Id, c => c.Text.Value = texts[i]);
            }
            string save = ProgramFixture.NewFolder("tts") + "/deck.json";
            File.WriteAllText(save, "{'ObjectStates':[{'Name':'Card','Nickname':'Lone'},{'Name':'DeckCustom','ContainedObjects':[{'CardID':101},{'CardID':100},{'CardID':102,'Nickname':'Spare'}]}]}");
            OutputUtils.RequestPrint();
            Assert.Equal(2, Core.Get<TTSCardsRenamer>().RenameCards(save));
            JToken objects = JObject.Parse(File.ReadAllText(save))["ObjectStates"];
            JToken deck = objects[1]["ContainedObjects"];
            Assert.Equal(("IceWall", "FireBall", "Spare", "Lone"), ((string)deck[0]["Nickname"], (string)deck[1]["Nickname"], (string)deck[2]["Nickname"], (string)objects[0]["Nickname"]));
        }

        /// <summary>
        /// Job 32: the unit preference raises its change event and is stored for the next start;
        /// the fullscreen button switches between 1920 x 1080 fullscreen and a 853 x 480 window.
        /// The language is chosen only on the splash screen (a scene), so it is not driven here.
        /// </summary>
        [Fact]
        public void PreferencesAndFullscreenAreKept()
        {
            SettingsManager settings = Core.Get<SettingsManager>();
            Magnitude before = settings.PreferredMagnitude;
            Magnitude other = before == Magnitude.mm ? Magnitude.inch : Magnitude.mm;
            SettingsChangeMagnitudeEvent change = null;
            EventListener listener = e => change = (SettingsChangeMagnitudeEvent)e;
            settings.Events.AddListener(listener, SettingsChangeMagnitudeEvent.EVENT_TYPE);
            settings.PreferredMagnitude = other;
            settings.Events.RemoveListener(listener, SettingsChangeMagnitudeEvent.EVENT_TYPE);
            Assert.Equal((before, other), (change.LastMagnitude, change.Magnitude));
            Assert.Equal(other, new SettingsManager().PreferredMagnitude);
            settings.PreferredMagnitude = before;

            FullscreenManager fullscreen = Core.Get<FullscreenManager>();
            bool wasFullScreen = fullscreen.IsFullScreen;
            fullscreen.ToggleFullscreen();
            Assert.Equal((!wasFullScreen, wasFullScreen ? 853 : 1920, wasFullScreen ? 480 : 1080), (Screen.fullScreen, Screen.width, Screen.height));
            fullscreen.ToggleFullscreen();
            Assert.Equal((wasFullScreen, wasFullScreen ? 1920 : 853, wasFullScreen ? 1080 : 480), (Screen.fullScreen, Screen.width, Screen.height));
        }

        /// <summary>
        /// Job 33: every logged message is collected with its kind, a repeat counted rather than
        /// added again; a new project clears the log.
        /// </summary>
        [Fact]
        public void EventLogCountsRepeatsAndClearsOnNewProject()
        {
            EventLogManager eventLog = Core.Get<EventLogManager>();
            string warning = "warning " + Guid.NewGuid(), error = "error " + Guid.NewGuid();
            Debug.LogWarning(warning);
            Debug.LogWarning(warning);
            Debug.LogError(error);
            Debug.Log(error);
            Assert.Equal(2, eventLog.Events.Single(e => e.Message == warning && e.Type == CardCreator.Logic.EventType.Warning).Amount);
            Assert.Equal(1, eventLog.Events.Single(e => e.Message == error && e.Type == CardCreator.Logic.EventType.Error).Amount);
            Assert.Single(eventLog.Events, e => e.Message == error && e.Type == CardCreator.Logic.EventType.Log);
            Project.NewProject(ScriptLocalization.Common.Unnamed);
            Assert.DoesNotContain(eventLog.Events, e => e.Message == warning || e.Message == error);
        }
    }
}
