/*
 * Runs once per process when a Bootstrap object wakes. It registers factories for the logger,
 * platform services, every manager and the PDF factory with the Atto Core container, then sets
 * Json.NET's global defaults and logs basic hardware details. Outside the editor it associates the
 * .cc extension with the running executable. It also hooks application quit so the Unity log is
 * copied into the most recently opened project's temp/logs folder. The static flag turns later
 * Awake calls, from this or any other Bootstrap, into no-ops, so registrations and quit hooks are
 * never added twice.
 */
using System;
using UnityEngine;
using Atto;
using Atto.Services;
using CardCreator.Logic;
using CardCreator.PDF;
using CardCreator.Services;
using CardCreator.UI;
using Newtonsoft.Json;
using Logger = Atto.Services.Logger;

namespace CardCreator
{
	public class Bootstrap : MonoBehaviour
	{
		/// <summary>
		/// Read-only view of the static flag; it becomes true only after every Provide call and the
		/// JSON defaults are in place.
		/// </summary>
		public static bool IsInitialized => initialized;
		private static bool initialized = false;

		#region Internal

		private void Awake()
		{
			if(initialized) return;

			#region Services

			Core.Provide<Logger>(() =>
			{
				Logger logger = new ConsoleLogger();
				// The replacement handlers are attached inside the logger's factory, and when they
				// fire they look the logger up through Core instead of capturing the local.
				Core.Container.OnClassReplaced += delegate(Type type, string id)
				{
					Core.Get<Logger>().Warning("Provided an existing class of type '{0}' with ID '{1}'. The previous class has been unloaded.", type.ToString(), id);
				};
				Core.Container.OnFactoryReplaced += delegate(Type type, string id)
				{
					Core.Get<Logger>().Warning("Provided an existing factory of type '{0}' with ID '{1}'. The previous factory has been unloaded.", type.ToString(), id);
				};

				return logger;
			});

			// Getting the logger here guarantees its factory has run, so the replacement warnings
			// are subscribed before any Provide call below can replace an earlier registration.
			Core.Get<Logger>();

			Core.Provide<DataBase>(() => new PlayerPrefsDataBase());
			Core.Provide<Atto.FileBrowser>(() => new Atto.StandaloneFileBrowser());
			Core.Provide<Services.Clipboard>(() => new Services.BasicClipboard());
			Core.Provide<IImageSerializerService>(() => new ImageSerializerProvider());

			#endregion

			#region Managers

			Core.Provide<TTSCardsRenamer>(() => new TTSCardsRenamer());
			// FindObjectOfType returns null when no ThumbnailGenerator exists in the loaded scene,
			// and the factory then returns that null.
			Core.Provide<ThumbnailGenerator>(() =>
			{
				// It's a MonoBehaviour, so it has to be found in the scene instead of created
				return FindObjectOfType<ThumbnailGenerator>();
			});

			Core.Provide<BackupManager>(() => new BackupManager());
			Core.Provide<EventLogManager>(() => new EventLogManager());
			Core.Provide<RecentProjectsManager>(() => new RecentProjectsManager());
			Core.Provide<FontManager>(() => new FontManager());
			Core.Provide<InterfaceManager>(() => new InterfaceManager());
			Core.Provide<Utils.TinyBrowser>(() => new Utils.TinyBrowser());
			Core.Provide<TextureManager>(() => new TextureManager());
			Core.Provide<SettingsManager>(() => new SettingsManager());
			Core.Provide<FormatManager>(() => new FormatManager());
			Core.Provide<ExportManager>(() => new ExportManager());
			Core.Provide<CollectionManager>(() => new CollectionManager());
			Core.Provide<ProjectManager>(() => new ProjectManager());
			Core.Provide<CursorManager>(() => new CursorManager());
			Core.Provide<ScreenManager>(() => new ScreenManager());
			Core.Provide<PopupManager>(() => new PopupManager());
			Core.Provide<CardPreviewManager>(() => new CardPreviewManager());

			Core.Provide<VersionManager>(() => new VersionManager());
			Core.Provide<HistoryManager>(() => new HistoryManager());
			Core.Provide<InputManager>(() => new InputManager());
			Core.Provide<InlineGraphicsManager>(() => new InlineGraphicsManager());
			Core.Provide<CodeReplacementManager>(() => new CodeReplacementManager());

			Core.Provide<FullscreenManager>(() => new FullscreenManager());
			Core.Provide<NavigationManager>(() => new NavigationManager());
			Core.Provide<PanelMaterialManager>(() => new PanelMaterialManager());
			Core.Provide<VariablesManager>(() => new VariablesManager());

			#endregion

			Core.Provide<IPdfFactory>(() => new SharpPdfFactory());

			// Invariant culture makes saved JSON use '.' decimals under any system locale. Default
			// and null values are left out of the output, and JSON properties with no matching
			// member are skipped instead of failing deserialization.
			JsonConvert.DefaultSettings = () => new JsonSerializerSettings()
			{ 
				Formatting = Formatting.Indented,
				Culture = System.Globalization.CultureInfo.InvariantCulture,
				DefaultValueHandling = DefaultValueHandling.Ignore,
				NullValueHandling = NullValueHandling.Ignore,
				MissingMemberHandling = MissingMemberHandling.Ignore,
			};
			
			initialized = true;

			// Log hardware info
			Debug.Log("OS: " + (Environment.Is64BitOperatingSystem? "x64" : "x86") + 
					  ", App: " + (IntPtr.Size == 8 ? "x64" : "x86") + " " + Application.version + 
			          ", CPU Logical Cores: " + SystemInfo.processorCount + 
			          ", RAM: " + (SystemInfo.systemMemorySize/1024f).ToString("0.00") + " GB");

			// Rebuilds the executable path by stripping '/<product>_Data' from the data folder.
			// For dataPath "D:/Tools/App/App_Data" and product "App", 9 characters are removed,
			// leaving "D:/Tools/App", and the result is "D:\Tools\App\App.exe" with the
			// backslashes used for the Windows file association.
			if(!Application.isEditor) {
				var dataPath = Application.dataPath;
				var productName = Application.productName + "_Data";
				var todelete = dataPath.Substring(0, dataPath.Length - (productName.Length + 1));
				var exeName = Application.productName + ".exe";
				var correctExePath = (todelete + "/" + exeName).Replace("/", "\\");
				FileAssociations.EnsureSetAssociation(".cc", Application.productName, "CardCreator Project", correctExePath);
			}


			// On quit, nothing is copied unless a project has been opened. The log goes to
			// temp/logs under that project, in a file named after the current time.
			Application.quitting += ()=>{ // Save the log, for later debug.
				ProjectManager PM = Core.Get<ProjectManager>();
				if( PM.LatestOpenedProject != null ){
					if( !System.IO.Directory.Exists( PM.LatestOpenedProject.Directory.FullName + "/temp/" ) ){
						System.IO.Directory.CreateDirectory(PM.LatestOpenedProject.Directory.FullName + "/temp/");	
					}
					string appLog = Application.persistentDataPath + "/Player.log";
					if( Application.isEditor ){
						// In the editor the log is read from the user's Local/Unity/Editor folder,
						// reached by going up one level from the AppData path.
						appLog = System.Environment.GetEnvironmentVariable("AppData") + "/../Local/Unity/Editor/Editor.log";
					}
					string logsOutDir = PM.LatestOpenedProject.Directory.FullName + "/temp/logs/";
					if( !System.IO.Directory.Exists( logsOutDir ) ){ System.IO.Directory.CreateDirectory(logsOutDir); }
					System.IO.File.Copy(appLog , logsOutDir + System.DateTime.Now.ToFileFriendlyFormat() + ".txt");
				}
			};
		}
		#endregion
	}
}
