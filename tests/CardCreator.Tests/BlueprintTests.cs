using System;
using System.Linq;
using Atto;
using CardCreator.Logic;
using CardCreator.Models;
using CardCreator.Services;
using CardCreator.UI;
using UnityEngine;
using Xunit;
using static CardCreator.Tests.CollectionTests;

namespace CardCreator.Tests
{
    /// <summary>
    /// Jobs 14-17: blueprints, card size and grid, layers and panels, each driven through the
    /// CommandCatalog commands its screen enqueues on the HistoryManager.
    /// </summary>
    [Collection("Program")]
    public class BlueprintTests : IDisposable
    {
        static CardFormat Format => Formats.CardFormat;
        static CardInfo FirstCard => Collection.CardCollection.CardSetList[0].CardList[0];

        /// <summary>
        /// Leaves no history or clipboard entry behind for the next test.
        /// </summary>
        public void Dispose()
        {
            History.Clear();
            Core.Get<Clipboard>().Clear();
        }

        /// <summary>
        /// Job 14: a new blueprint is built from DefaultBlueprint.json with fresh ids and the name it
        /// is given; duplicate with rename (BlueprintPicker's grouped command), rename and removal
        /// of an unused copy survive a save and reopen.
        /// </summary>
        [Fact]
        public void BlueprintsAreCreatedDuplicatedRenamedAndRemoved()
        {
            NewProject();
            CardSet set = AddSetWithNewBlueprint();
            CardFormat format = Assert.Single(Project.Formats);
            Assert.Same(format, Format);
            Assert.Equal(set.BlueprintId, format.Id);
            Assert.Equal(("New blueprint", "Description"), (format.Name, format.Description));
            Assert.Equal(new Vector2(63.5f, 88.9f), new Vector2(format.LayoutSettings.Width, format.LayoutSettings.Height));
            Assert.Single(format.FrontLayers);
            Assert.Single(format.BackLayers);
            Assert.NotEqual(Guid.Parse("3b0e6f52-6c1d-4d2a-9a57-0f1c2d3e4a03"), format.FrontLayers[0].RootPanels[0].Id);

            Guid copyId = Guid.NewGuid(), otherId = Guid.NewGuid();
            History.EnqueueAction(CommandCatalog.GetGroupedCommand(
                CommandCatalog.DuplicateFormat(format.Id, copyId), CommandCatalog.RenameFormat(copyId, "Copy")));
            History.EnqueueAction(CommandCatalog.DuplicateFormat(format.Id, otherId));
            History.EnqueueAction(CommandCatalog.RenameFormat(format.Id, "Main"));
            History.EnqueueAction(CommandCatalog.RemoveFormat(otherId));
            Assert.Equal(new[] { format.Id, copyId }, Project.Formats.Select(f => f.Id));

            SaveAndReopen("blueprints");
            Assert.Equal(new[] { "Main", "Copy" }, Project.Formats.OrderBy(f => f.Name == "Copy").Select(f => f.Name));
            CardFormat copy = Project.Formats.Find(f => f.Id == copyId);
            Assert.Equal(88.9f, copy.LayoutSettings.Height);
            Assert.NotEqual(format.FrontLayers[0].RootPanels[0].Id, copy.FrontLayers[0].RootPanels[0].Id);
        }

        /// <summary>
        /// Job 15: width and height (field and grouped preset/swap, undone as one), the preferred
        /// unit and the show/fit grid switch kept in PlayerPrefs, and the grid size saved with the
        /// blueprint.
        /// </summary>
        [Fact]
        public void CardSizeUnitsAndGridAreSet()
        {
            NewProject();
            AddSetWithNewBlueprint();
            SettingsManager settings = Core.Get<SettingsManager>();
            DataBase dataBase = Core.Get<DataBase>();
            Magnitude unit = settings.PreferredMagnitude;
            try
            {
                History.EnqueueAction(CommandCatalog.SetWidth(70f));
                // CardPresetsController.ApplyPresetToCurrentBlueprint ("Mini"), then its swap
                History.EnqueueAction(CommandCatalog.GetGroupedCommand(CommandCatalog.SetWidth(44f), CommandCatalog.SetHeight(68f)));
                History.Undo();
                Assert.Equal(new Vector2(70f, 88.9f), new Vector2(Format.LayoutSettings.Width, Format.LayoutSettings.Height));
                History.EnqueueAction(CommandCatalog.GetGroupedCommand(CommandCatalog.SetWidth(88.9f), CommandCatalog.SetHeight(70f)));

                settings.PreferredMagnitude = Magnitude.mm;
                Assert.Equal(Magnitude.mm, new SettingsManager().PreferredMagnitude);

                History.EnqueueAction(CommandCatalog.SetShowAndFitGrid(true));
                Assert.True(Formats.ShowGrid && Formats.FitToGrid);
                bool saved = false;
                dataBase.Load<bool>("ShowGridDataBaseId", false).Done(v => saved = v);
                Assert.True(saved);
                Formats.SetGridSize(0.2f, 2f, Vector2.zero, false, false);

                SaveAndReopen("size");
                LayoutSettings layout = Project.Formats[0].LayoutSettings;
                Assert.Equal(new Vector2(88.9f, 70f), new Vector2(layout.Width, layout.Height));
                Assert.Equal(new Vector2(0.2f, 1f), new Vector2(layout.GridSizeH, layout.GridSizeV));
            }
            finally
            {
                Formats.SetShowGrid(false);
                Formats.SetFitToGrid(false);
                settings.PreferredMagnitude = unit;
            }
        }

        /// <summary>
        /// Job 16: add (grouped with select), duplicate, move, remove, rename, padding and split
        /// spacing of layers; the cards follow the blueprint's layers, also after a reopen.
        /// </summary>
        [Fact]
        public void LayersAreAddedDuplicatedMovedRemovedAndSet()
        {
            NewProject();
            AddSetWithNewBlueprint();
            FormatLayer bottom = Format.FrontLayers[0];
            History.EnqueueAction(CommandCatalog.GetGroupedCommand(
                CommandCatalog.NewLayer(CardSide.Front), CommandCatalog.SelectLayer(CardSide.Front, Format.FrontLayers.Count)));
            FormatLayer added = Format.FrontLayers[1];
            Assert.Same(added, Formats.SelectedLayer);
            History.EnqueueAction(CommandCatalog.DuplicateLayer(added.Id));
            FormatLayer duplicate = Format.FrontLayers[2];
            History.EnqueueAction(CommandCatalog.SwitchLayer(CardSide.Front, 2, 1));
            History.EnqueueAction(CommandCatalog.RemoveLayer(CardSide.Front, 0));
            History.EnqueueAction(CommandCatalog.SetLayerName(CardSide.Front, 0, "Art"));
            History.EnqueueAction(CommandCatalog.SetLayerPadding(duplicate.Id, 0.05f, duplicate.Padding));
            History.EnqueueAction(CommandCatalog.SetSplitSpacing(added.Id, 0.02f, added.Spacing));
            Guid[] order = { duplicate.Id, added.Id };
            Assert.Equal(order, Format.FrontLayers.Select(l => l.Id));
            Assert.Equal(order, FirstCard.FrontLayers.Select(l => l.FormatLayerId));
            Assert.DoesNotContain(FirstCard.FrontLayers, l => l.FormatLayerId == bottom.Id);

            SaveAndReopen("layers");
            var layers = Project.Formats[0].FrontLayers;
            Assert.Equal(order, layers.Select(l => l.Id));
            Assert.Equal(order, FirstCard.FrontLayers.Select(l => l.FormatLayerId));
            Assert.Equal("Art", layers[0].LayerName);
            Assert.Equal(0.05f, layers[0].Padding);
            Assert.Equal(0.02f, layers[1].Spacing);
        }

        /// <summary>
        /// Split a panel as MultiToolController's click does.
        /// </summary>
        static FormatPanel Split(FormatPanel panel, SplitMode mode, float point)
        {
            History.EnqueueAction(CommandCatalog.SplitPanel(panel.Id, mode, point));
            return Format.GetSiblingPanels(x => x.Id == panel.Id).SkipWhile(x => x.Id != panel.Id).ElementAt(1);
        }

        /// <summary>
        /// Job 17: split, resize, merge, content type, main field, lock, name, material,
        /// rotation, padding and cut/paste of a panel's content format; the cards get a panel of
        /// the same type for each, also after a reopen.
        /// </summary>
        [Fact]
        public void PanelsAreSplitResizedMergedAndSet()
        {
            NewProject();
            AddSetWithNewBlueprint();
            FormatPanel p = Format.FrontLayers[0].RootPanels[0];
            FormatPanel q = Split(p, SplitMode.Vertical, 0.5f);
            FormatPanel r = Split(q, SplitMode.Vertical, 0.5f);
            FormatPanel s = Split(r, SplitMode.Vertical, 0.5f);
            History.EnqueueAction(CommandCatalog.MergePanels(r.Id, s.Id));
            History.EnqueueAction(CommandCatalog.ResizeSplitPanels(p.Id, Vector2.zero, new Vector2(0.4f, 1f), q.Id, new Vector2(0.4f, 0f), q.AnchorMax,
                p.AnchorMin, p.AnchorMax, q.AnchorMin, q.AnchorMax));
            Guid[] ids = { p.Id, q.Id, r.Id };
            Assert.Equal(ids, Format.FrontLayers[0].RootPanels.Select(x => x.Id));
            Assert.Equal(new[] { 0f, 0.4f, 0.75f }, Format.FrontLayers[0].RootPanels.Select(x => x.AnchorMin.x));
            Assert.Equal(new[] { 0.4f, 0.75f, 1f }, Format.FrontLayers[0].RootPanels.Select(x => x.AnchorMax.x));

            History.EnqueueAction(CommandCatalog.SetPanelContentType(p.Id, PanelType.Text));
            Assert.Equal(p.Id, Format.MainPanelId);
            History.EnqueueAction(CommandCatalog.SetPanelContentType(q.Id, PanelType.Image));
            History.EnqueueAction(CommandCatalog.UpdatePanelContentFormat<TextPanelContentFormat>(p.Id, c => c.DefaultValue = "Title"));
            // MultiToolController.RequestCutPanel / RequestPastePanel
            History.EnqueueAction(CommandCatalog.CutPanelContentFormat(p.Id));
            History.EnqueueAction(CommandCatalog.PastePanelContentFormat(r.Id));
            History.EnqueueAction(CommandCatalog.SetMainField(r.Id));
            History.EnqueueAction(CommandCatalog.SetPanelIsLocked(q.Id, true));
            History.EnqueueAction(CommandCatalog.SetPanelName(Format.Id, q.Id, "Art"));
            PanelMaterialDefinition material = new PanelMaterialDefinition("Blank", 1, new Color(0f, 0f, 1f, 1f));
            History.EnqueueAction(CommandCatalog.SetPanelMaterial(q.Id, material));
            History.EnqueueAction(CommandCatalog.SetFormatPanelRotation(q.Id, PanelRotationType.Rot90));
            Padding padding = new Padding(0.1f, 0f, 0.1f, 0f);
            History.EnqueueAction(CommandCatalog.SetFormatPanelPadding(q.Id, padding));
            PanelType[] types = { PanelType.None, PanelType.Image, PanelType.Text };
            Assert.Equal(types, FirstCard.FrontLayers[0].Panels.Select(x => x.PanelContent.PanelType));

            SaveAndReopen("panels");
            CardFormat format = Project.Formats[0];
            var panels = format.FrontLayers[0].RootPanels;
            Assert.Equal(ids, panels.Select(x => x.Id));
            Assert.Equal(new[] { 0.4f, 0.75f, 1f }, panels.Select(x => x.AnchorMax.x));
            Assert.Equal(types, panels.Select(x => x.PanelContentFormat.PanelType));
            Assert.Equal(ids, FirstCard.FrontLayers[0].Panels.Select(x => x.FormatPanelId));
            Assert.Equal(types, FirstCard.FrontLayers[0].Panels.Select(x => x.PanelContent.PanelType));
            Assert.Equal("Title", ((TextPanelContentFormat)panels[2].PanelContentFormat).DefaultValue);
            Assert.Equal(r.Id, format.MainPanelId);
            Assert.True(panels[1].IsLocked);
            Assert.Equal("Art", panels[1].PanelName);
            Assert.Equal(material.Selection, panels[1].PanelMaterial.Selection);
            Assert.Equal(material.Tint, panels[1].PanelMaterial.Tint);
            Assert.Equal(PanelRotationType.Rot90, panels[1].Rotation);
            Assert.Equal(padding, panels[1].Padding);
        }

        /// <summary>
        /// Rule: a blueprint that a card set uses is not removed; once unused it is, and undo
        /// puts it back.
        /// </summary>
        [Fact]
        public void RemovingABlueprintInUseIsRefused()
        {
            NewProject();
            CardSet set = AddSetWithNewBlueprint();
            History.EnqueueAction(CommandCatalog.RemoveFormat(set.BlueprintId));
            Assert.Contains(Project.Formats, f => f.Id == set.BlueprintId);

            History.EnqueueAction(CommandCatalog.RemoveCardSet(set.Id));
            History.EnqueueAction(CommandCatalog.RemoveFormat(set.BlueprintId));
            Assert.Empty(Project.Formats);
            History.Undo();
            Assert.Equal(set.BlueprintId, Assert.Single(Project.Formats).Id);
        }

        /// <summary>
        /// Rules: only adjacent leaf panels merge; a resize that overlaps a sibling or inverts
        /// anchors is refused; split spacing is limited to 0..0.1; a side keeps its last layer;
        /// a split gives each card's new half that card's content; undoing a merge brings back both
        /// panels with each card's content; undoing splits gives back the whole panel and redoing
        /// them recreates the panels under the same ids. A split across a panel's direction, at its
        /// edge or later at a point of its split children, cuts the child the point lies in.
        /// </summary>
        [Fact]
        public void SplitMergeAndResizeLimits()
        {
            NewProject();
            AddSetWithNewBlueprint();
            FormatLayer layer = Format.FrontLayers[0];
            FormatPanel p = layer.RootPanels[0];
            History.EnqueueAction(CommandCatalog.SetPanelContentType(p.Id, PanelType.Text));
            History.EnqueueAction(CommandCatalog.AddCard(Collection.CardCollection.CardSetList[0].Id));
            var cards = Collection.CardCollection.CardSetList[0].CardList;
            SetText(cards[0], p.Id, "A");
            SetText(cards[1], p.Id, "B");
            FormatPanel q = Split(p, SplitMode.Vertical, 0.5f);
            FormatPanel r = Split(q, SplitMode.Vertical, 0.5f);
            Assert.Equal(new[] { "A", "B" }, cards.Select(c => Text(c, r.Id)));

            Assert.Null(Formats.MergePanels(p.Id, r.Id));
            Formats.ResizeSplitPanels(p.Id, Vector2.zero, new Vector2(0.6f, 1f), q.Id, new Vector2(0.55f, 0f), q.AnchorMax);
            Formats.ResizeSplitPanels(p.Id, Vector2.zero, new Vector2(0.8f, 1f), q.Id, new Vector2(0.8f, 0f), q.AnchorMax);
            Formats.ResizePanel(r.Id, r.AnchorMax, r.AnchorMin);
            Assert.Equal(new[] { 0.5f, 0.75f, 1f }, layer.RootPanels.Select(x => x.AnchorMax.x));
            Assert.Equal(new[] { 0f, 0.5f, 0.75f }, layer.RootPanels.Select(x => x.AnchorMin.x));
            Assert.Throws<ArgumentException>(() => Formats.SetSplitSpacing(layer.Id, 0.2f));
            Assert.False(Formats.RemoveLayer(CardSide.Front, 0));

            SetText(FirstCard, r.Id, "R");
            History.EnqueueAction(CommandCatalog.MergePanels(q.Id, r.Id));
            Assert.Equal(2, layer.RootPanels.Count);
            Assert.Null(FirstCard.GetFormatPanel(r.Id));
            History.Undo();
            Assert.Equal(new[] { p.Id, q.Id, r.Id }, layer.RootPanels.Select(x => x.Id));
            Assert.Equal(PanelType.Text, layer.RootPanels[2].PanelContentFormat.PanelType);
            Assert.Equal(new[] { "R", "B" }, cards.Select(c => Text(c, r.Id)));

            for (int i = 0; i < 3; i++)
            {
                History.Undo();
            }
            Assert.Same(p, Assert.Single(layer.RootPanels));
            Assert.Equal(Vector2.one, p.AnchorMax);
            Assert.Single(FirstCard.FrontLayers[0].Panels);
            History.Redo();
            History.Redo();
            Assert.Equal(new[] { p.Id, q.Id, r.Id }, layer.RootPanels.Select(x => x.Id));

            FormatPanel t = layer.RootPanels[2];
            Formats.SplitPanel(t.Id, SplitMode.Horizontal, 0f);
            Formats.SplitPanel(t.Id, SplitMode.Horizontal, 0.5f);
            Formats.SplitPanel(t.Id, SplitMode.Horizontal, 0.75f);
            Assert.Equal(new[] { 0f, 0.5f, 0.75f, 1f }, t.Children.Select(x => x.AnchorMax.y));
            Assert.Equal(4, FirstCard.FrontLayers[0].Panels.Count(x => t.FindPanelInChildren(x.FormatPanelId) != null));
        }
    }
}
