using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Atto;
using CardCreator.Logic;
using CardCreator.Models;
using CardCreator.UI;
using CardCreator.Utils;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace CardCreator.Tests
{
    [Collection("Program")]
    public class DataTests
    {
        // ---- helpers ----

        private static readonly Color Green = new Color(0f, 1f, 0f, 1f);

        /// <summary>A new project (as SplashView.NewDeck) with a blueprint "Hero" whose front
        /// holds two text panels, "Name" (the main field) and "Power", and one set "Heroes".</summary>
        private static (CardFormat format, CardSet set) NewDeck()
        {
            Core.Get<ProjectManager>().NewProject("Deck");
            ProgramFixture.Frames(1);
            FormatManager formats = Core.Get<FormatManager>();
            CardFormat format = Core.Get<ProjectManager>().NewFormat("Hero", "");
            Core.Get<ProjectManager>().RenameFormat(format.Id, "Hero");
            SplitPanelResult split = formats.SplitPanel(format.FrontLayers[0].RootPanels[0].Id, SplitMode.Horizontal, 0.5f);
            formats.SetPanelContentType(split.SplittedPanel.Id, PanelType.Text);
            formats.SetPanelContentType(split.CreatedPanel.Id, PanelType.Text);
            formats.SetPanelName(split.SplittedPanel.Id, "Name");
            formats.SetPanelName(split.CreatedPanel.Id, "Power");
            return (format, Core.Get<CollectionManager>().AddCardSet("Heroes", format.Id));
        }

        /// <summary>Fills the set's first card (the one a new set starts with) or a new one.</summary>
        private static CardInfo Card(CardSet set, string name, string power, int amount, bool first = false)
        {
            CollectionManager collection = Core.Get<CollectionManager>();
            CardInfo card = first ? set.CardList[0] : collection.AddCard(set.Id);
            collection.UpdatePanelContent<TextPanelContent>(Panel(card, 0).Id, c => c.Text.Value = name);
            collection.UpdatePanelContent<TextPanelContent>(Panel(card, 1).Id, c => c.Text.Value = power);
            collection.UpdateCardAmount(card.Id, amount);
            return card;
        }

        /// <summary>The card's text panels in blueprint order: 0 "Name", 1 "Power".</summary>
        private static CardPanel Panel(CardInfo card, int index)
        {
            List<CardPanel> panels = new List<CardPanel>();
            card.ForeachPanel(p => { if (p.PanelContent is TextPanelContent) panels.Add(p); });
            return panels[index];
        }

        private static string Text(CardInfo card, int index)
        {
            return ((TextPanelContent)Panel(card, index).PanelContent).Text.Value;
        }

        /// <summary>First save (ProjectUtils.DoSave -> DoSaveAs) into a new empty folder.</summary>
        private static string Save()
        {
            string folder = ProgramFixture.NewFolder("data");
            StandaloneFileBrowser.QueuedPaths.Enqueue(folder);
            ProjectUtils.DoSave();
            ProgramFixture.Frames(2);
            return folder;
        }

        private static string Png(string path, int width, int height, Color32 colour)
        {
            Texture2D texture = new Texture2D(width, height);
            texture.SetPixels32(Enumerable.Repeat(colour, width * height).ToArray());
            texture.Apply();
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, texture.EncodeToPNG());
            return path;
        }

        /// <summary>The pixel at x, y (row 0 at the bottom), read as the program reads pixels.</summary>
        internal static Color32 Pixel(Texture2D texture, int x, int y)
        {
            return texture.GetPixels32()[y * texture.width + x];
        }

        /// <summary>Runs the action and returns the log lines it wrote (toasts among them).</summary>
        private static List<string> Logged(Action action)
        {
            List<string> lines = new List<string>();
            Application.LogCallback callback = (condition, stack, type) => lines.Add(condition);
            Application.logMessageReceived += callback;
            try { action(); }
            finally { Application.logMessageReceived -= callback; }
            return lines;
        }

        // ---- jobs ----

        /// <summary>Job 18: custom codes added, edited, renamed and removed as the collection
        /// data dialog does (commands through the history), resolved in card text, saved in
        /// variables.json and read back on open. A rename onto a code in use is refused.</summary>
        [Fact]
        public void VariablesAreResolvedAndSavedInVariablesJson()
        {
            var deck = NewDeck();
            CardInfo card = Card(deck.set, "Ann", "1", 1, true);
            HistoryManager history = Core.Get<HistoryManager>();
            CodeReplacementManager codes = Core.Get<CodeReplacementManager>();
            history.EnqueueAction(CommandCatalog.AddCodeReplacer("code1", "value1"));
            history.EnqueueAction(CommandCatalog.UpdateCodeReplacement("code1", "7 mana"));
            history.EnqueueAction(CommandCatalog.RenameCodeReplacer("code1", "cost"));
            history.EnqueueAction(CommandCatalog.AddCodeReplacer("gone", "x"));
            history.EnqueueAction(CommandCatalog.RenameCodeReplacer("cost", "gone"));
            history.EnqueueAction(CommandCatalog.RemoveCodeReplacer("gone"));

            CodeReplacementResolver resolver = new CodeReplacementResolver(card);
            Assert.Equal("7 mana", resolver.Resolve("cost"));
            Assert.Equal("{code1}", resolver.Resolve("code1"));
            Assert.Equal(new[] { "cost" }, Core.Get<VariablesManager>().Variables.Select(v => v.Code));

            string folder = Save();
            JObject saved = JObject.Parse(File.ReadAllText(folder + "/data/variables.json"));
            JToken entry = Assert.Single(saved["variables"]);
            Assert.Equal(("cost", "text", "7 mana"), ((string)entry["code"], (string)entry["type"], (string)entry["data"]["value"]));

            Core.Get<ProjectManager>().LoadProject(Directory.GetFiles(folder, "*.cc").Single());
            ProgramFixture.Frames(1);
            Assert.Equal("7 mana", codes.GetCustomString("cost"));
            Assert.Equal("cost", Assert.Single(Core.Get<VariablesManager>().Variables).Code);
        }

        /// <summary>Job 19: an inline graphic added, edited, renamed, tinted and removed as the
        /// collection data dialog does; its image loaded through TextureManager (a TinyBrowser
        /// coroutine) and shrunk, kept in variables.json with the image copied into the project;
        /// undoing an edit brings back the image path; a rename onto a name in use is refused.</summary>
        [Fact]
        public void InlineGraphicsAddEditRenameTintRemove()
        {
            NewDeck();
            string folder = Save();
            string uri = Png(ProgramFixture.NewFolder("outside") + "/big.png", 3000, 1500, new Color32(200, 10, 10, 255));
            Texture2D texture = null;
            Core.Get<TextureManager>().GetTexture(uri).Done(entry => texture = entry.Texture);
            ProgramFixture.Frames(2);
            Assert.Equal((2048, 1024), (texture.width, texture.height));

            HistoryManager history = Core.Get<HistoryManager>();
            InlineGraphicsManager graphics = Core.Get<InlineGraphicsManager>();
            history.EnqueueAction(CommandCatalog.AddInlineGraphic("logo", uri, texture, Color.white, Vector2.one, Vector2.zero));
            Assert.Equal((128, 64), (graphics.Get("logo").Sprite.texture.width, graphics.Get("logo").Sprite.texture.height));
            history.EnqueueAction(CommandCatalog.GetGroupedCommand(
                CommandCatalog.EditInlineGraphic("logo", uri, null, Color.white, new Vector2(2, 2), new Vector2(0, 0.5f)),
                CommandCatalog.RenameInlineGraphic("logo", "crest")));
            history.EnqueueAction(CommandCatalog.ChangeInlineGraphicTint("crest", Green));
            Assert.Null(graphics.Get("logo"));
            Assert.Equal(new Vector2(2, 2), graphics.Get("crest").Scale);
            Assert.Equal(VariableType.Image, Core.Get<VariablesManager>().GetEntry("crest").Type);

            ProjectUtils.DoSave();
            ProgramFixture.Frames(1);
            Assert.True(File.Exists(folder + "/assets/images_inline/big.png"));
            JToken saved = JObject.Parse(File.ReadAllText(folder + "/data/variables.json"))["variables"].Single();
            Assert.Equal(("crest", "image", "%PROJECT%/big.png", "#00FF00FF"),
                ((string)saved["code"], (string)saved["type"], (string)saved["data"]["uri"], (string)saved["data"]["tint"]));

            Core.Get<ProjectManager>().LoadProject(Directory.GetFiles(folder, "*.cc").Single());
            Assert.NotNull(graphics.Get("crest").Sprite);
            history.EnqueueAction(CommandCatalog.RemoveInlineGraphic("crest"));
            Assert.Null(graphics.Get("crest"));
            Assert.Null(Core.Get<VariablesManager>().GetEntry("crest"));
            history.Undo();
            Assert.Equal(Green, graphics.Get("crest").Tint);

            string savedUri = graphics.Get("crest").TextureUri;
            history.EnqueueAction(CommandCatalog.EditInlineGraphic("crest", uri, texture, Green, Vector2.one, Vector2.zero));
            history.Undo();
            Assert.Equal(savedUri, graphics.Get("crest").TextureUri);

            history.EnqueueAction(CommandCatalog.AddInlineGraphic("gem", uri, texture, Color.white, Vector2.one, Vector2.zero));
            history.EnqueueAction(CommandCatalog.RenameInlineGraphic("gem", "crest"));
            history.Undo();
            Assert.Equal((Green, Color.white), (graphics.Get("crest").Tint, graphics.Get("gem").Tint));
        }

        /// <summary>Job 20: a card set exported to output/&lt;ts&gt;/csv/&lt;project&gt; - &lt;set&gt;.csv,
        /// named panels as columns after the amount, fields with separators, new lines or quotes quoted.</summary>
        [Fact]
        public void CsvExportWritesTheSetFile()
        {
            var deck = NewDeck();
            Card(deck.set, "Ann", "1", 2, true);
            Card(deck.set, "Bob", "3, \"big\"", 1);
            Card(deck.set, "Cid", "a\nb", 1);
            Card(deck.set, "Dee", "\"Hi\" all", 1);
            string folder = Save();

            CSVManager.ExportCSV(deck.set);
            ProgramFixture.Frames(2);
            string file = Assert.Single(Directory.GetFiles(folder + "/output", "*.csv", SearchOption.AllDirectories));
            Assert.Matches("^" + Regex.Escape(folder) + "/output/[^/]+/csv/Deck - Heroes\\.csv$", file);
            Assert.Equal("amount,Name,Power,\n2,Ann,1,\n1,Bob,\"3, \"\"big\"\"\",\n1,Cid,\"a\nb\",\n1,Dee,\"\"\"Hi\"\" all\",\n", File.ReadAllText(file));
        }

        /// <summary>Job 21: a CSV file from the browser read into a set: a row whose main-panel
        /// text matches a card (any case) updates it, the others become new cards from the
        /// blueprint. Quoted fields hold separators, doubled quotes and new lines.</summary>
        [Fact]
        public void CsvImportUpdatesMatchingCardsAndAddsNewOnes()
        {
            var deck = NewDeck();
            CardInfo ann = Card(deck.set, "Ann", "1", 1, true);
            string csv = ProgramFixture.NewFolder("csv") + "/in.csv";
            File.WriteAllText(csv, "Amount,name,POWER\r\n3,ANN,\"9, \"\"big\"\"\"\r\n2,Bob,\"5\n6\"\r\n");

            StandaloneFileBrowser.QueuedPaths.Enqueue(csv);
            CSVManager.ImportCSV(deck.set);
            ProgramFixture.Frames(1);
            Assert.Equal(2, deck.set.CardList.Count);
            Assert.Equal(("Ann", "9, \"big\"", 3), (Text(ann, 0), Text(ann, 1), ann.Amount));
            CardInfo bob = deck.set.CardList[1];
            Assert.Equal(("Bob", "5\n6", 2), (Text(bob, 0), Text(bob, 1), bob.Amount));
            Assert.Equal((deck.set.Id, deck.format.Id), (bob.CardSetId, bob.FormatId));
            Assert.Equal(deck.format.AllLayers.Select(l => l.Id), bob.AllLayers.Select(l => l.FormatLayerId));
        }

        /// <summary>Job 22: the whole collection exported to one workbook (a sheet per set named
        /// Blueprint@Set), then an edited workbook imported: cells update cards, new rows add
        /// cards, a new sheet adds a set.</summary>
        [Fact]
        public void ExcelExportAndImportTheCollection()
        {
            var deck = NewDeck();
            CardInfo ann = Card(deck.set, "Ann", "1", 2, true);
            CardSet villains = Core.Get<CollectionManager>().AddCardSet("Villains", deck.format.Id);
            Card(villains, "Zed", "4", 1, true);
            string folder = Save();

            ExcelManager.ExportExcel();
            ProgramFixture.Frames(2);
            string file = Assert.Single(Directory.GetFiles(folder + "/output", "*.xlsx", SearchOption.AllDirectories));
            Assert.Matches("^" + Regex.Escape(folder) + "/output/[^/]+/excel/Deck\\.xlsx$", file);
            string edited = ProgramFixture.NewFolder("xlsx") + "/edited.xlsx";
            using (var book = new ClosedXML.Excel.XLWorkbook(file))
            {
                Assert.Equal(new[] { "Hero@Heroes", "Hero@Villains" }, book.Worksheets.Select(w => w.Name));
                var heroes = book.Worksheet("Hero@Heroes");
                Assert.Equal(("amount", "Name", "Power"), (heroes.Cell(1, 1).GetString(), heroes.Cell(1, 2).GetString(), heroes.Cell(1, 3).GetString()));
                Assert.Equal(("2", "Ann", "1"), (heroes.Cell(2, 1).GetString(), heroes.Cell(2, 2).GetString(), heroes.Cell(2, 3).GetString()));
                heroes.Cell(2, 3).Value = "10";
                heroes.Cell(3, 1).Value = 5;
                heroes.Cell(3, 2).Value = "Cy";
                heroes.Cell(3, 3).Value = "2";
                var extra = book.AddWorksheet("Hero@Extra");
                extra.Cell(1, 1).Value = "amount";
                extra.Cell(1, 2).Value = "Name";
                extra.Cell(2, 1).Value = 1;
                extra.Cell(2, 2).Value = "Eve";
                book.SaveAs(edited);
            }

            StandaloneFileBrowser.QueuedPaths.Enqueue(edited);
            ExcelManager.ImportExcel();
            ProgramFixture.Frames(1);
            Assert.Equal("10", Text(ann, 1));
            Assert.Equal(("Cy", "2", 5), (Text(deck.set.CardList[1], 0), Text(deck.set.CardList[1], 1), deck.set.CardList[1].Amount));
            CardSet extraSet = Core.Get<CollectionManager>().CardCollection.FindCardSet(s => s.Name == "Extra");
            Assert.Equal("Eve", Text(Assert.Single(extraSet.CardList), 0));
            Assert.Single(villains.CardList);
        }

        /// <summary>Job 23: a panel image found through TextureManager inside the project
        /// (%PROJECT% = assets/images), outside it (a plain path) and in the program's data
        /// (%STREAMINGASSETS%), loaded by a coroutine.</summary>
        [Fact]
        public void PanelImagesLoadFromTheProjectAndOutside()
        {
            NewDeck();
            string folder = Save();
            string name = Guid.NewGuid().ToString("N") + ".png";
            Png(folder + "/assets/images/" + name, 4, 2, new Color32(255, 0, 0, 255));
            string outside = Png(ProgramFixture.NewFolder("outside") + "/far away.png", 3, 3, new Color32(0, 0, 255, 255));

            TextureManager textures = Core.Get<TextureManager>();
            Texture2D inProject = null, fromOutside = null, shipped = null;
            textures.GetTexture("%PROJECT%/" + name).Done(e => inProject = e.Texture);
            textures.GetTexture(outside).Done(e => fromOutside = e.Texture);
            textures.GetTexture("%STREAMINGASSETS%/Windows/Defaults/PanelMaterials/Blank/images/Blank.png").Done(e => shipped = e.Texture);
            ProgramFixture.Frames(2);
            Assert.NotNull(shipped);
            Assert.Equal((4, 2, new Color32(255, 0, 0, 255)), (inProject.width, inProject.height, Pixel(inProject, 0, 0)));
            Assert.Equal((3, 3, new Color32(0, 0, 255, 255)), (fromOutside.width, fromOutside.height, Pixel(fromOutside, 2, 2)));
        }

        /// <summary>Job 24: the project's own icon sets (assets/icon_gallery/&lt;set&gt;/*.png) listed
        /// and loaded once the project is open, and offered as inline graphics "set/icon".</summary>
        [Fact]
        public void ProjectIconGalleryIconsLoad()
        {
            NewDeck();
            string folder = Save();
            Png(folder + "/assets/icon_gallery/Runes/fire.png", 8, 8, new Color32(255, 128, 0, 255));
            Png(folder + "/assets/icon_gallery/Runes/water.png", 8, 8, new Color32(0, 0, 255, 255));
            Png(folder + "/assets/icon_gallery/Runes/a,b.png", 8, 8, new Color32(0, 0, 0, 255));
            Core.Get<ProjectManager>().LoadProject(Directory.GetFiles(folder, "*.cc").Single());

            Assert.Contains("Runes", IconImageManager.GetIconSetNames());
            Assert.Equal(new[] { "fire", "water" }, IconImageManager.GetIconNames("Runes").OrderBy(n => n));
            Assert.True(IconImageManager.TryGetIconSprite("Runes", "fire", out Sprite sprite));
            Assert.Equal(8, sprite.texture.width);
            Assert.Contains("Runes/water", Core.Get<InlineGraphicsManager>().GetAvailableNames());
            InlineGraphic water = null;
            Core.Get<InlineGraphicsManager>().Get("Runes/water", g => water = g);
            Assert.Equal(new Color32(0, 0, 255, 255), Pixel(water.Sprite.texture, 4, 4));
        }

        /// <summary>Job 25: QR, Data Matrix and PDF417 textures that decode back to their text,
        /// dark modules in the given colour on a clear background.</summary>
        [Fact]
        public void ScanCodesEncodeInTheGivenColour()
        {
            Color32 ink = new Color32(20, 40, 120, 255);
            var formats = new Dictionary<ScanCodeFormat, ZXing.BarcodeFormat>
            {
                { ScanCodeFormat.QR, ZXing.BarcodeFormat.QR_CODE },
                { ScanCodeFormat.Datamatrix, ZXing.BarcodeFormat.DATA_MATRIX },
                { ScanCodeFormat.PDF417, ZXing.BarcodeFormat.PDF_417 },
            };
            foreach (var format in formats)
            {
                Texture2D texture = ScanCodeUtils.Encode("CARD-042", format.Key, ink, 2);
                Color32[] pixels = texture.GetPixels32();
                Assert.All(pixels, p => Assert.True(p.Equals(ink) || p.a == 0, format.Key + ": " + p));
                byte[] rgba = new byte[pixels.Length * 4];
                for (int y = 0; y < texture.height; y++)
                {
                    for (int x = 0; x < texture.width; x++)
                    {
                        Color32 p = pixels[(texture.height - 1 - y) * texture.width + x];
                        int i = (y * texture.width + x) * 4;
                        rgba[i] = p.r; rgba[i + 1] = p.g; rgba[i + 2] = p.b; rgba[i + 3] = p.a;
                    }
                }
                var reader = new ZXing.BarcodeReaderGeneric();
                reader.Options.PossibleFormats = new[] { format.Value };
                reader.Options.PureBarcode = true;
                var result = reader.Decode(new ZXing.RGBLuminanceSource(rgba, texture.width, texture.height, ZXing.RGBLuminanceSource.BitmapFormat.RGBA32));
                Assert.True(result != null, format.Key + " did not decode");
                Assert.Equal((format.Value, "CARD-042"), (result.BarcodeFormat, result.Text));
            }
        }

        /// <summary>Job 26: a built-in font, an OS font when the machine has any, and an unknown
        /// name, which gives the fallback font and a toast.</summary>
        [Fact]
        public void FontsLoadBuiltinOsAndFallback()
        {
            FontManager fonts = Core.Get<FontManager>();
            Assert.Equal("Lato", fonts.LoadFont("Lato").name);
            string os = Font.GetOSInstalledFontNames().FirstOrDefault(n => n != "Lato");
            if (os != null)
            {
                Assert.Equal(os, fonts.LoadFont(os).name);
            }
            Font fallback = null;
            List<string> log = Logged(() => fallback = fonts.LoadFont("No Such Font"));
            Assert.Equal("Lato", fallback.name);
            Assert.Contains("[Toast] Font family not found: No Such Font", log);
        }

        /// <summary>Job 27: the default panel materials read from StreamingAssets, which every
        /// panel of a new blueprint uses.</summary>
        [Fact]
        public void DefaultPanelMaterialsLoad()
        {
            var deck = NewDeck();
            PanelMaterialManager materials = Core.Get<PanelMaterialManager>();
            PanelMaterial blank = materials.Get("Blank");
            Assert.Contains(blank, materials.GetAll());
            Assert.Equal((MaterialOrder.Back, true, "Selection"), (blank.Order, blank.IsTintEditable, blank.Selector));
            Assert.NotNull(blank.GetImage(0).Image.texture);
            Assert.All(deck.format.GetLayerPanelsList().SelectMany(l => l.Panels), p => Assert.Same(blank, materials.Get(p.PanelMaterial.MaterialName)));
        }

        // ---- rules and error paths ----

        /// <summary>The built-in codes ({name}, {amount}, {set}, {collection}, {blueprint}, {#},
        /// {##}, {@}, {@@}) resolved for a card; a custom code wins over a built-in one; an
        /// unknown code stays as written.</summary>
        [Fact]
        public void BuiltInCodesResolveInCardText()
        {
            var deck = NewDeck();
            Card(deck.set, "Ann", "1", 2, true);
            CardInfo bob = Card(deck.set, "Bob", "2", 3);
            CardSet villains = Core.Get<CollectionManager>().AddCardSet("Villains", deck.format.Id);
            CardInfo zed = Card(villains, "Zed", "3", 1, true);

            var forBob = new CodeReplacementResolver(bob);
            string[] codes = { "name", "amount", "set", "collection", "blueprint", "#", "##", "@", "@@", "nope" };
            Assert.Equal(new[] { "Bob", "3", "Heroes", "Deck", "Hero", "2", "2", "5", "6", "{nope}" }, codes.Select(forBob.Resolve));
            var forZed = new CodeReplacementResolver(zed);
            Assert.Equal(new[] { "1", "3", "1" }, new[] { "#", "##", "@" }.Select(forZed.Resolve));
            Core.Get<CodeReplacementManager>().Add("set", "Custom");
            Assert.Equal("Custom", forZed.Resolve("set"));
            Core.Get<CodeReplacementManager>().Remove("set");
        }

        /// <summary>CSV import rules: amounts clamped to 0..99, an amount that isn't a number
        /// keeps the card's, a row shorter than the header is skipped.</summary>
        [Fact]
        public void CsvImportClampsAmountsAndSkipsShortRows()
        {
            var deck = NewDeck();
            CardInfo ann = Card(deck.set, "Ann", "1", 4, true);
            string csv = ProgramFixture.NewFolder("csv") + "/in.csv";
            File.WriteAllText(csv, "amount,Name,Power,\n150,Bob,x\n-3,Cid,y\nmany,Ann,z\n7,Dan\n");

            StandaloneFileBrowser.QueuedPaths.Enqueue(csv);
            CSVManager.ImportCSV(deck.set);
            ProgramFixture.Frames(1);
            Assert.Equal(new[] { ("Ann", 4), ("Bob", 99), ("Cid", 0) }, deck.set.CardList.Select(c => (Text(c, 0), c.Amount)));
            Assert.Equal("z", Text(ann, 1));
        }

        /// <summary>CSV and Excel export are refused with a toast while the project has never
        /// been saved.</summary>
        [Fact]
        public void ExportsAreRefusedWhileTheProjectIsUnsaved()
        {
            var deck = NewDeck();
            List<string> log = Logged(() =>
            {
                CSVManager.ExportCSV(deck.set);
                ExcelManager.ExportExcel();
                ProgramFixture.Frames(2);
            });
            Assert.Equal(2, log.Count(l => l == "[Toast] Save the project first"));
            Assert.Null(UnityEngine.Object.FindObjectOfType<MaterialUI.DialogProgress>());
        }

        /// <summary>Excel import: a sheet whose blueprint is unknown gives a toast and adds
        /// nothing, a sheet name without "@" is ignored, amounts are clamped and one that isn't
        /// a number keeps the card's. A sheet with no rows adds an empty set, which a later split
        /// and merge of the blueprint's panels pass over.</summary>
        [Fact]
        public void ExcelImportSkipsUnknownBlueprintsAndClampsAmounts()
        {
            var deck = NewDeck();
            Card(deck.set, "Ann", "1", 4, true);
            string file = ProgramFixture.NewFolder("xlsx") + "/in.xlsx";
            using (var book = new ClosedXML.Excel.XLWorkbook())
            {
                foreach (string sheet in new[] { "Ghost@Heroes", "Notes", "Hero@Heroes" })
                {
                    var ws = book.AddWorksheet(sheet);
                    ws.Cell(1, 1).Value = "amount";
                    ws.Cell(1, 2).Value = "Name";
                    ws.Cell(2, 1).Value = 150;
                    ws.Cell(2, 2).Value = "Bob";
                    ws.Cell(3, 1).Value = "many";
                    ws.Cell(3, 2).Value = "Ann";
                }
                book.AddWorksheet("Hero@Empty").Cell(1, 1).Value = "amount";
                book.SaveAs(file);
            }

            StandaloneFileBrowser.QueuedPaths.Enqueue(file);
            List<string> log = Logged(() => { ExcelManager.ImportExcel(); ProgramFixture.Frames(1); });
            Assert.Contains("[Toast] There is no blueprint named Ghost", log);
            Assert.Equal(new[] { "Heroes", "Empty" }, Core.Get<CollectionManager>().CardCollection.CardSetList.Select(s => s.Name));
            Assert.Equal(new[] { ("Ann", 4), ("Bob", 99) }, deck.set.CardList.Select(c => (Text(c, 0), c.Amount)));

            FormatManager formats = Core.Get<FormatManager>();
            SplitPanelResult split = formats.SplitPanel(Panel(deck.set.CardList[0], 1).FormatPanelId, SplitMode.Vertical, 0.5f);
            Assert.Equal(3, deck.set.CardList[1].FrontLayers[0].Panels.Count);
            formats.MergePanels(split.SplittedPanel.Id, split.CreatedPanel.Id);
            Assert.Equal(2, deck.set.CardList[1].FrontLayers[0].Panels.Count);
        }

        /// <summary>A missing panel image gives a toast and a rejected load; a missing icon
        /// gives the missing-texture fallback.</summary>
        [Fact]
        public void MissingImagesGiveToastAndFallback()
        {
            NewDeck();
            string missing = ProgramFixture.NewFolder("missing") + "/none.png";
            Exception error = null;
            List<string> log = Logged(() =>
            {
                Core.Get<TextureManager>().GetTexture(missing).Done(e => { }, e => error = e);
                ProgramFixture.Frames(2);
            });
            Assert.NotNull(error);
            Assert.Contains(log, l => l.StartsWith("[Toast] Image not found: " + missing));

            Assert.False(IconImageManager.TryGetIconSprite("NoSet", "none", out Sprite sprite));
            Assert.Equal("MissingTexture", sprite.texture.name);
        }
    }
}
