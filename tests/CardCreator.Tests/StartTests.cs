/*
 * Resolves a list of services and managers through Core.Get after Bootstrap has run, requiring
 * each to return an instance without throwing, then checks that the scene-bound thumbnail
 * generator resolves to null.
 */
using System;
using Atto;
using Atto.Services;
using CardCreator.Logic;
using CardCreator.PDF;
using CardCreator.Services;
using CardCreator.UI;
using Xunit;

namespace CardCreator.Tests
{
    /// <summary>
    /// Tests in the same xUnit collection run one after another, not in parallel, so this test does
    /// not race others over the shared Core state.
    /// </summary>
    [Collection("Program")]
    public class StartTests
    {
        /// <summary>
        /// Job 31: every service and manager that Bootstrap provides resolves once started.
        /// </summary>
        [Fact]
        public void EveryProvidedPartResolves()
        {
            // The test does not start Bootstrap itself, so it fails here first if nothing has.
            Assert.True(Bootstrap.IsInitialized);
            // Each resolution is wrapped in a delegate so that a throwing Get is caught for that
            // part alone, rather than aborting while the array is built.
            Func<object>[] parts =
            {
                () => Core.Get<Logger>(), () => Core.Get<DataBase>(), () => Core.Get<FileBrowser>(),
                () => Core.Get<Clipboard>(), () => Core.Get<IImageSerializerService>(), () => Core.Get<TTSCardsRenamer>(),
                () => Core.Get<BackupManager>(), () => Core.Get<EventLogManager>(), () => Core.Get<RecentProjectsManager>(),
                () => Core.Get<FontManager>(), () => Core.Get<InterfaceManager>(), () => Core.Get<Utils.TinyBrowser>(),
                () => Core.Get<TextureManager>(), () => Core.Get<SettingsManager>(), () => Core.Get<FormatManager>(),
                () => Core.Get<ExportManager>(), () => Core.Get<CollectionManager>(), () => Core.Get<ProjectManager>(),
                () => Core.Get<CursorManager>(),
                () => Core.Get<CardPreviewManager>(), () => Core.Get<VersionManager>(), () => Core.Get<HistoryManager>(),
                () => Core.Get<InputManager>(), () => Core.Get<InlineGraphicsManager>(), () => Core.Get<CodeReplacementManager>(),
                () => Core.Get<FullscreenManager>(), () => Core.Get<NavigationManager>(), () => Core.Get<PanelMaterialManager>(),
                () => Core.Get<VariablesManager>(), () => Core.Get<IPdfFactory>(),
            };
            for (int i = 0; i < parts.Length; i++)
            {
                object part = null;
                // The delegate runs at once, so capturing i is fine; Record.Exception returns null
                // when nothing was thrown.
                Exception error = Record.Exception(() => part = parts[i]());
                // The index names the failing part by position: "part 3" is Clipboard.
                Assert.True(error == null && part != null, "part " + i + ": " + error);
            }
            // Scene parts: the thumbnail generator is a scene object, and ScreenManager and
            // PopupManager need the app bar and the popup prefab of the scene.
            Assert.Null(Core.Get<ThumbnailGenerator>());
        }
    }
}
