/*
 * These tests run the collection screen's actions by enqueuing CommandCatalog commands on the
 * HistoryManager, then read the CollectionManager's model directly. Each command's effect is
 * checked right after EnqueueAction returns. Most tests start from NewProject and build on
 * AddSetWithNewBlueprint, SetText and Text; several end with SaveAndReopen, which reloads the
 * model from disk. Dispose clears the history and clipboard and restores the culture, so no test
 * sees another's state. The shared "Program" collection makes xUnit run these tests one after
 * another, never in parallel.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Atto;
using CardCreator.Logic;
using CardCreator.Models;
using CardCreator.Services;
using I2.Loc;
using UnityEngine;
using Xunit;

namespace CardCreator.Tests
{
    /// <summary>
    /// Jobs 10-13: card sets, cards, card content and undo/redo, each driven through the
    /// CommandCatalog commands its screen enqueues on the HistoryManager.
    /// </summary>
    [Collection("Program")]
    public class CollectionTests : IDisposable
    {
        /// <summary>
        /// Each access asks Core again rather than caching, so the properties always return
        /// whatever instance Core holds at that moment.
        /// </summary>
        internal static HistoryManager History => Core.Get<HistoryManager>();
        internal static ProjectManager Project => Core.Get<ProjectManager>();
        internal static CollectionManager Collection => Core.Get<CollectionManager>();
        internal static FormatManager Formats => Core.Get<FormatManager>();
        /// <summary>
        /// Re-reads the list on every call, so after a reload it gives the loaded sets, not a list
        /// captured earlier.
        /// </summary>
        static List<CardSet> Sets => Collection.CardCollection.CardSetList;
        /// <summary>
        /// xUnit builds a new instance for each test, so this captures the culture before that test
        /// runs; Dispose puts it back after CardPanelContentIsUpdated switches to de-DE.
        /// </summary>
        private readonly CultureInfo culture = CultureInfo.CurrentCulture;

        /// <summary>
        /// SplashView.NewDeck, then the history cleared as the collection screen does on a new
        /// project.
        /// </summary>
        internal static void NewProject()
        {
            Project.NewProject(ScriptLocalization.Common.Unnamed);
            // Clearing here keeps Undo from reaching commands left over from an earlier project.
            History.Clear();
            ProgramFixture.Frames(1);
        }

        /// <summary>
        /// CollectionListController.RequestAddCardSet with "new blueprint" picked: the grouped
        /// NewFormat + AddCardSet command (its third part opens the split editor, a scene screen).
        /// </summary>
        internal static CardSet AddSetWithNewBlueprint()
        {
            // The same id goes to NewFormat and AddCardSet, so the new set is bound to the
            // blueprint created in the same grouped step, and one Undo removes both.
            Guid id = Guid.NewGuid();
            History.EnqueueAction(CommandCatalog.GetGroupedCommand(
                CommandCatalog.NewFormat(ScriptLocalization.Collection.NewBlueprint, ScriptLocalization.Collection.Description, id),
                CommandCatalog.AddCardSet(ScriptLocalization.Common.Unnamed, id)));
            // The new set is the last one, because AddCardSet appends to the list.
            return Collection.CardCollection.CardSetList.Last();
        }

        /// <summary>
        /// Leaves no history or clipboard entry behind for the next test.
        /// </summary>
        public void Dispose()
        {
            History.Clear();
            // Without this, a card copied in one test could be pasted in the next.
            Core.Get<Clipboard>().Clear();
            CultureInfo.CurrentCulture = culture;
        }

        /// <summary>
        /// Saves as DoSaveAs does into an empty folder, then opens the saved file again.
        /// </summary>
        internal static void SaveAndReopen(string name)
        {
            string folder = ProgramFixture.NewFolder(name);
            Core.Get<VersionManager>().CreateFolderStructure(folder);
            // The project file takes the folder's own name; a folder "C:/tmp/abc" gives
            // "C:/tmp/abc/abc.cc".
            string path = folder + "/" + new DirectoryInfo(folder).Name + ".cc";
            Project.SaveProject(folder, path);
            Project.LoadProject(path);
            ProgramFixture.Frames(1);
        }

        /// <summary>
        /// The text of a card's panel built from the given blueprint panel.
        /// </summary>
        internal static string Text(CardInfo card, Guid formatPanelId)
        {
            // The cast throws if the panel is not a text panel, so callers first set the blueprint
            // panel's type to Text.
            return ((TextPanelContent)card.GetFormatPanel(formatPanelId).PanelContent).Text.Value;
        }

        internal static void SetText(CardInfo card, Guid formatPanelId, string text)
        {
            // The command takes the card panel's own id, which is looked up from the blueprint
            // panel id.
            History.EnqueueAction(CommandCatalog.UpdatePanelContent<TextPanelContent>(
                card.GetFormatPanel(formatPanelId).Id, content => content.Text.Value = text));
        }

        /// <summary>
        /// Job 10: add sets with a new and with a chosen blueprint, rename, duplicate, move and
        /// remove them; the order, names and blueprints survive a save and reopen.
        /// </summary>
        [Fact]
        public void CardSetsAreAddedRenamedDuplicatedMovedAndRemoved()
        {
            NewProject();
            CardSet first = AddSetWithNewBlueprint();
            Guid blueprint = first.BlueprintId;
            Assert.Contains(Project.Formats, f => f.Id == blueprint);
            // A new set starts with exactly one card.
            Assert.Single(first.CardList);

            // This set reuses the existing blueprint, which is why only one format exists at the
            // end.
            History.EnqueueAction(CommandCatalog.AddCardSet(ScriptLocalization.Common.Unnamed, blueprint));
            CardSet second = Sets[1];
            History.EnqueueAction(CommandCatalog.RenameCardSet(second.Id, "Heroes"));
            // The duplicate is appended, giving [first, second, copy]; after the move to 0 and the
            // removal, the order is [copy, second].
            History.EnqueueAction(CommandCatalog.DuplicateCardSet(second.Id));
            CardSet copy = Sets[2];
            History.EnqueueAction(CommandCatalog.MoveCardSet(copy, 0));
            History.EnqueueAction(CommandCatalog.RemoveCardSet(first.Id));

            Assert.Equal(new[] { copy.Id, second.Id }, Sets.Select(s => s.Id));
            // Duplicating a set gives its cards new ids, and the next assert shows they point back
            // at the copy.
            Assert.NotEqual(second.CardList[0].Id, copy.CardList[0].Id);
            Assert.Equal(copy.Id, copy.CardList[0].CardSetId);

            SaveAndReopen("sets");
            Assert.Equal(new[] { copy.Id, second.Id }, Sets.Select(s => s.Id));
            // Both sets are named "Heroes" because the duplicate keeps the renamed name.
            Assert.All(Sets, s => Assert.Equal("Heroes", s.Name));
            Assert.All(Sets, s => Assert.Equal(blueprint, s.BlueprintId));
            Assert.All(Sets, s => Assert.Single(s.CardList));
            Assert.Single(Project.Formats);
        }

        /// <summary>
        /// Job 11: add, change amount, duplicate, move within and across sets, copy/paste through
        /// the clipboard and remove cards; the result survives a save and reopen.
        /// </summary>
        [Fact]
        public void CardsAreAddedDuplicatedPastedMovedAndRemoved()
        {
            NewProject();
            CardSet set = AddSetWithNewBlueprint();
            // The first root panel of the first front layer; its blueprint id is used to find the
            // matching panel on every card.
            Guid panel = Formats.CardFormat.FrontLayers[0].RootPanels[0].Id;
            History.EnqueueAction(CommandCatalog.SetPanelContentType(panel, PanelType.Text));
            CardInfo a = set.CardList[0];
            SetText(a, panel, "A");
            History.EnqueueAction(CommandCatalog.AddCard(set.Id));
            CardInfo b = set.CardList[1];
            SetText(b, panel, "B");
            History.EnqueueAction(CommandCatalog.UpdateCardAmount(a.Id, 3));
            History.EnqueueAction(CommandCatalog.DuplicateCard(a.Id));
            // The duplicate is inserted right after its original, so the texts read A, A, B.
            CardInfo dup = set.CardList[1];
            Assert.Equal(new[] { "A", "A", "B" }, set.CardList.Select(c => Text(c, panel)));
            Assert.Equal(3, dup.Amount);

            // Moving b to index 0 shifts the others down, giving [b, a, dup].
            History.EnqueueAction(CommandCatalog.MoveCard(set.Id, b, 0));
            Assert.Equal(new[] { b.Id, a.Id, dup.Id }, set.CardList.Select(c => c.Id));

            // CardCollectionSlotController.RequestCopyCard / RequestPasteCard
            Clipboard clipboard = Core.Get<Clipboard>();
            clipboard.CopyCloneable(b);
            History.EnqueueAction(CommandCatalog.PasteCollectionCard(dup.Id, clipboard.Paste<CardInfo>()));
            CardInfo pasted = set.CardList[2];
            // A paste replaces the target's content in place: the card at dup's position keeps
            // dup's id.
            Assert.Equal(dup.Id, pasted.Id);
            Assert.Equal("B", Text(pasted, panel));
            // The amount comes from the pasted card b, which is still 1, not from dup's 3.
            Assert.Equal(1, pasted.Amount);

            History.EnqueueAction(CommandCatalog.RemoveCard(a));
            Assert.Equal(new[] { b.Id, dup.Id }, set.CardList.Select(c => c.Id));

            // ThumbnailModeController drag between two sets of the same blueprint
            History.EnqueueAction(CommandCatalog.AddCardSet("Other", set.BlueprintId));
            CardSet other = Sets[1];
            // Moves b from the first set to index 0 of the other set, ahead of the card that set
            // started with.
            History.EnqueueAction(CommandCatalog.MoveCard(new GameObject("slot"), new GameObject("from"), new GameObject("to"),
                set.Id, other.Id, b, 0));
            Assert.Equal(new[] { dup.Id }, set.CardList.Select(c => c.Id));
            Assert.Equal(b.Id, other.CardList[0].Id);
            Assert.Equal(other.Id, b.CardSetId);

            SaveAndReopen("cards");
            Assert.Equal(new[] { "B" }, Sets[0].CardList.Select(c => Text(c, panel)));
            // After reopen the other set holds b, then its own untouched starting card, whose text
            // is empty.
            Assert.Equal(new[] { "B", "" }, Sets[1].CardList.Select(c => Text(c, panel)));
            Assert.Equal(b.Id, Sets[1].CardList[0].Id);
            Assert.Equal(Sets[1].Id, Sets[1].CardList[0].CardSetId);
        }

        /// <summary>
        /// Job 12: the inspectors' content commands on a card's text, image, icon and scan-code
        /// panels, and its panel enable, padding and rotation, survive a save and reopen, also where
        /// the decimal separator is a comma and where the card enables a panel its blueprint disables.
        /// </summary>
        [Fact]
        public void CardPanelContentIsUpdated()
        {
            // In de-DE the decimal separator is a comma, so the floats below must still round-trip
            // through the save.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            NewProject();
            CardSet set = AddSetWithNewBlueprint();
            PanelType[] types = { PanelType.Text, PanelType.Image, PanelType.Icon, PanelType.ScanCode };
            // The loop starts at 1 because the blueprint already has one front layer; three more
            // make four, one per panel type.
            for (int i = 1; i < types.Length; i++)
            {
                History.EnqueueAction(CommandCatalog.NewLayer(CardSide.Front));
            }
            Guid[] ids = Formats.CardFormat.FrontLayers.Select(l => l.RootPanels[0].Id).ToArray();
            for (int i = 0; i < types.Length; i++)
            {
                History.EnqueueAction(CommandCatalog.SetPanelContentType(ids[i], types[i]));
            }
            // The blueprint disables the scan-code panel, yet the card's panel still reads as
            // enabled after reopen.
            History.EnqueueAction(CommandCatalog.SetPanelEnabled(ids[3], false));
            CardInfo card = set.CardList[0];
            // The lambda reads Sets[0] on each call, so after reopen it reaches the reloaded card
            // rather than the captured one.
            Func<int, CardPanel> panel = i => Sets[0].CardList[0].GetFormatPanel(ids[i]);
            Icon icon = new Icon(new IconImageData("game", "sword"), new Color(1f, 0f, 0f, 1f));
            Padding padding = new Padding(0.1f, 0.05f, 0.1f, 0.05f);

            SetText(card, ids[0], "Hello");
            History.EnqueueAction(CommandCatalog.UpdatePanelContent<ImagePanelContent>(panel(1).Id, c => { c.Uri = "https://example.com/art.png"; c.Zoom.Value = 2f; c.Offset.Value = new Vector2(0.25f, 0.5f); }));
            History.EnqueueAction(CommandCatalog.UpdatePanelContent<IconPanelContent>(panel(2).Id, c => c.Icon = icon));
            History.EnqueueAction(CommandCatalog.UpdatePanelContent<ScanCodePanelContent>(panel(3).Id, c => c.Data = "12345"));
            History.EnqueueAction(CommandCatalog.SetCollectionPanelEnabled(panel(0).Id, false));
            History.EnqueueAction(CommandCatalog.SetCollectionPanelPadding(panel(1).Id, padding));
            History.EnqueueAction(CommandCatalog.SetCollectionPanelRotation(panel(2).Id, PanelRotationType.Rot90));

            SaveAndReopen("content");
            Assert.Equal("Hello", ((TextPanelContent)panel(0).PanelContent).Text.Value);
            ImagePanelContent image = (ImagePanelContent)panel(1).PanelContent;
            Assert.Equal("https://example.com/art.png", image.Uri);
            Assert.Equal(2f, image.Zoom.Value);
            Assert.Equal(new Vector2(0.25f, 0.5f), image.Offset.Value);
            Icon savedIcon = ((IconPanelContent)panel(2).PanelContent).Icon;
            Assert.Equal(icon.Image, savedIcon.Image);
            Assert.Equal(icon.PrimaryColor, savedIcon.PrimaryColor);
            Assert.Equal("12345", ((ScanCodePanelContent)panel(3).PanelContent).Data);
            Assert.False(panel(0).IsEnabled);
            Assert.True(panel(1).IsEnabled);
            Assert.True(panel(3).IsEnabled);
            Assert.Equal(padding, panel(1).Padding.Value);
            // Only panel 1 had padding set, so panel 0's padding stays unset.
            Assert.False(panel(0).Padding.IsSet);
            Assert.Equal(PanelRotationType.Rot90, panel(2).Rotation);
        }

        /// <summary>
        /// Job 13: each undo brings back the state before its command, and each redo the state
        /// after it, over set, card and content commands.
        /// </summary>
        [Fact]
        public void UndoAndRedoStepThroughCollectionCommands()
        {
            NewProject();
            CardSet set = AddSetWithNewBlueprint();
            Guid panel = Formats.CardFormat.FrontLayers[0].RootPanels[0].Id;
            History.EnqueueAction(CommandCatalog.SetPanelContentType(panel, PanelType.Text));
            History.EnqueueAction(CommandCatalog.AddCard(set.Id));
            CardInfo a = set.CardList[0], b = set.CardList[1];
            // Builds "name|text x amount[ off];..." per card; for example one card with text "A",
            // amount 4 and panel on gives "Deck|Ax4".
            Func<string> state = () => set.Name + "|" + string.Join(";", set.CardList.Select(c =>
                Text(c, panel) + "x" + c.Amount + (c.GetFormatPanel(panel).IsEnabled ? "" : " off")));
            // The commands are factories, so each one is built only when it is enqueued, after the
            // earlier commands have run.
            Func<ICommand>[] commands =
            {
                () => CommandCatalog.RenameCardSet(set.Id, "Deck"),
                () => CommandCatalog.UpdatePanelContent<TextPanelContent>(a.GetFormatPanel(panel).Id, c => c.Text.Value = "A"),
                () => CommandCatalog.UpdateCardAmount(b.Id, 4),
                () => CommandCatalog.SetCollectionPanelEnabled(b.GetFormatPanel(panel).Id, false),
                () => CommandCatalog.MoveCard(set.Id, b, 0),
                () => CommandCatalog.RemoveCard(a),
                () => CommandCatalog.DuplicateCard(b.Id),
            };
            // states[0] is the state before any command, and states[i] is the state after command
            // i.
            var states = new List<string> { state() };
            foreach (var command in commands)
            {
                History.EnqueueAction(command());
                states.Add(state());
            }
            // Trace: the rename gives "Deck"; the text is set on a; b gets amount 4 and its panel
            // is turned off; b moves first; a is removed; duplicating b leaves two empty cards "x4
            // off".
            Assert.Equal("Deck|x4 off;x4 off", states.Last());

            // Undo, redo, then undo again: a redone step's undo must not share the card's state.
            for (int pass = 0; pass < 2; pass++)
            {
                // Undoing command i must give back states[i], walking from the last command down
                // to the first.
                for (int i = commands.Length - 1; i >= 0; i--)
                {
                    Assert.True(History.Undo());
                    Assert.Equal(states[i], state());
                }
                for (int i = 1; i <= commands.Length; i++)
                {
                    Assert.True(History.Redo());
                    Assert.Equal(states[i], state());
                }
            }
            // After all the redos there is nothing left to redo.
            Assert.False(History.Redo());
        }

        /// <summary>
        /// Rules: a card pasted over a card of another blueprint is refused; a set's only card
        /// is not removed.
        /// </summary>
        [Fact]
        public void PasteAcrossBlueprintsAndRemovingTheOnlyCardAreRefused()
        {
            NewProject();
            CardSet first = AddSetWithNewBlueprint();
            // A second new blueprint, so the two sets' cards have different FormatIds.
            CardSet second = AddSetWithNewBlueprint();
            CardInfo target = second.CardList[0];
            Core.Get<Clipboard>().CopyCloneable(first.CardList[0]);
            History.EnqueueAction(CommandCatalog.PasteCollectionCard(target.Id, Core.Get<Clipboard>().Paste<CardInfo>()));
            // The paste is refused: the same card object stays in place, still on its own
            // blueprint.
            Assert.Same(target, second.CardList[0]);
            Assert.Equal(second.BlueprintId, second.CardList[0].FormatId);

            History.EnqueueAction(CommandCatalog.RemoveCard(target));
            // The set's only card survives the removal.
            Assert.Same(target, Assert.Single(second.CardList));
        }

        /// <summary>
        /// Rules: undoing a grouped command restores every part (a new blueprint with its set; a
        /// card panel paste, CardEditorController.RequestPastePanel), and a new action drops the
        /// redo tail.
        /// </summary>
        [Fact]
        public void GroupedUndoRestoresEveryPartAndNewActionDropsRedo()
        {
            NewProject();
            AddSetWithNewBlueprint();
            // One Undo of the grouped command removes both the new set and its new blueprint.
            Assert.True(History.Undo());
            Assert.Empty(Sets);
            Assert.Empty(Project.Formats);
            Assert.True(History.Redo());

            // The set is read from the list again after the redo.
            CardSet set = Sets[0];
            Guid panel = Formats.CardFormat.FrontLayers[0].RootPanels[0].Id;
            History.EnqueueAction(CommandCatalog.SetPanelContentType(panel, PanelType.Text));
            History.EnqueueAction(CommandCatalog.AddCard(set.Id));
            CardPanel source = set.CardList[0].GetFormatPanel(panel), target = set.CardList[1].GetFormatPanel(panel);
            SetText(set.CardList[0], panel, "Source");
            History.EnqueueAction(CommandCatalog.SetCollectionPanelRotation(source.Id, PanelRotationType.Rot180));
            History.EnqueueAction(CommandCatalog.SetCollectionPanelPadding(source.Id, new Padding(0.1f, 0.1f, 0.1f, 0.1f)));

            // The copy is a snapshot of the source panel; the grouped command applies its
            // rotation, enabled flag, content and padding to the target as one undo step.
            CardPanel copy = CardCreator.Utils.CollectionManagerUtils.DuplicatePanel(source);
            History.EnqueueAction(CommandCatalog.GetGroupedCommand(
                CommandCatalog.SetCollectionPanelRotation(target.Id, copy.Rotation),
                CommandCatalog.SetCollectionPanelEnabled(target.Id, copy.IsEnabled),
                CommandCatalog.UpdatePanelContent<IPanelContent>(target.Id, c => c.Initialize(copy.PanelContent.Clone() as IPanelContent)),
                CommandCatalog.SetCollectionPanelPadding(target.Id, copy.Padding.Value)));
            Assert.Equal("Source", ((TextPanelContent)target.PanelContent).Text.Value);
            Assert.Equal(PanelRotationType.Rot180, target.Rotation);

            // A single Undo reverts all four parts: the empty text, no rotation, enabled, and
            // default padding.
            Assert.True(History.Undo());
            Assert.Equal("", ((TextPanelContent)target.PanelContent).Text.Value);
            Assert.Equal(PanelRotationType.None, target.Rotation);
            Assert.True(target.IsEnabled);
            Assert.Equal(default(Padding), target.Padding.Value);

            History.EnqueueAction(CommandCatalog.UpdateCardAmount(set.CardList[1].Id, 2));
            // Enqueuing a new command after the undo drops the undone step, so Redo has nothing to
            // do.
            Assert.False(History.Redo());
        }
    }
}
