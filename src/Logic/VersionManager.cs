/*
 * Upgrades Card Creator projects from older layouts to the current one. A project stored as a
 * single zip archive is converted in two stages. First, each XML part inside the archive (formats,
 * collection, inline graphics, code replacements, variables) is taken to its latest old version by
 * chains of per-version converters, and the archive is rewritten. Then that archive is
 * deserialized and written out as JSON files inside a freshly created project folder. Target
 * version numbers come from a VersionData asset loaded once in the constructor, and every step
 * works only from file paths and the temp folders it creates itself.
 */
using Atto;
using CardCreator.Definitions;
using CardCreator.Models;
using CardCreator.Serialization;
using Ionic.Zip;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;

namespace CardCreator.Logic
{
	/// <summary>
	/// This class handles upgrades between any versions of the project format
	/// </summary>
	public class VersionManager
	{
		/// <summary>
		/// Every Latest* getter reads the VersionData asset loaded in the constructor. The float
		/// values are written into the new JSON files, and the int "Old" values are the upper
		/// bounds of the XML converter chains below.
		/// </summary>
		public float LatestProjectVersion { get { return versionInfo.ProjectVersion; } }
		public float LatestBlueprintVersion { get { return versionInfo.BlueprintVersion; } }
		public float LatestCardSetVersion { get { return versionInfo.CardSetVersion; } }
		public float LatestVariablesVersion { get { return versionInfo.VariablesVersion; } }
		public float LatestExportSettingsVersion { get { return versionInfo.ExportSettingsVersion; } }
		public float LatestWorkspaceSettingsVersion { get { return versionInfo.WorkspaceSettingsVersion; } }
		public int LatestOldFormatVersion { get { return versionInfo.OldFormatVersion; } }
		public int LatestOldCollectionVersion { get { return versionInfo.OldCollectionVersion; } }
		public int LatestOldProjectVersion { get { return versionInfo.OldProjectVersion; } }
		public int LatestOldVariablesVersion { get { return versionInfo.OldVariablesVersion; } }
		public int LatestOldCodeReplacementVersion { get { return versionInfo.OldCodeReplacementVersion; } }
		public int LatestOldInlineGraphicsVersion { get { return versionInfo.OldInlineGraphicsVersion; } }
		public int LatestOldPanelMaterialVersion { get { return versionInfo.OldPanelMaterialVersion; } }

		static readonly string VersionSettingsPath = "Settings/VersionInfo";

		/// <summary>
		/// Stays null if the resource at VersionSettingsPath is missing, because Resources.Load
		/// returns null in that case, and then every Latest* getter throws a
		/// NullReferenceException.
		/// </summary>
		VersionData versionInfo;

		public VersionManager()
		{
			versionInfo = Resources.Load<VersionData>(VersionSettingsPath);
		}

		/// <summary>
		/// Tests wether a project needs to be upgraded due to formatting issues
		/// </summary>
		/// <param name="filePath">Project file path</param>
		/// <returns>True if upgrade is required</returns>
		public bool ProjectUpgradeRequired(string filePath)
		{
			// A zip archive skips the block below and is reported as needing an upgrade without
			// any file being read.
			bool upgradeRequired = true;

			if (!ZipFile.IsZipFile(filePath))
			{
				try
				{
					FileInfo file = new FileInfo(filePath);

					JObject projectJson = JObject.Parse(System.IO.File.ReadAllText(file.Directory.FullName + "/data/project.json"));
					// 0 is passed as the fallback for a missing "version" key, so such a project
					// is treated as needing an upgrade as long as the latest version is above 0.
					float projectVersion = projectJson.GetValue<float>("version", 0);
					upgradeRequired = (projectVersion >= LatestProjectVersion) ? false : true;
				}
				catch (Newtonsoft.Json.JsonReaderException e)
				{
					Debug.LogException(e);
					// A missing or unreadable project.json is logged and reported as needing no
					// upgrade, so a broken folder is never sent into the upgrade path from here.
					upgradeRequired = false;
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					upgradeRequired = false;
				}
			}

			return upgradeRequired;
		}

		/// <summary>
		/// Determines wether a project needs an upgrade, then proceeds with the upgrade until it's up to date.
		/// </summary>
		/// <param name="filePath">Project file path</param>
		public bool UpgradeProject(ref string filePath)
		{
			// Returns false when the project is a legacy archive inside a backups folder, or when
			// either conversion stage fails. On success the caller's filePath may have been
			// replaced with the new .cc path.
			bool upgraded = false;

			// A .lock file beside the archive marks a backups folder, since CreateFolderStructure
			// places one in backups/. Legacy copies saved there must not be converted into a new
			// project folder inside the backups.
			if (ZipFile.IsZipFile(filePath))
			{
				// Project needs to be converted from zip archive to a new project folder, meaning it's VERY old
				if (System.IO.File.Exists(Path.GetDirectoryName(filePath) + "/.lock"))
				{
					Debug.LogError("Tried to open and upgrade a legacy project inside the backups folder");
					Core.Get<InterfaceManager>().ShowToast(I2.Loc.ScriptLocalization.Project.CantUpgrade);
				}
				else if (UpgradeOldFormat(filePath))
				{
					// Runs only after the in-archive XML upgrade has succeeded.
					// ConvertOldFormatToNewFormat reads the rewritten archive, not the original
					// one.
					upgraded = ConvertOldFormatToNewFormat(ref filePath);
				}
			}
			else
			{
				upgraded = UpgradeFormat(filePath);
			}

			return upgraded;
		}

		bool UpgradeFormat(string filePath)
		{
			return true;
		}

		/// <summary>
		/// Converts .cc project folders to new project folders
		/// </summary>
		/// <param name="filePath">Project file path</param>
		/// <returns>True if project was successfully upgraded</returns>
		bool UpgradeOldFormat(string filePath)
		{
			// Works on an extracted copy in a temp folder named with a new GUID next to the
			// project file. It then writes that copy back over the same path as a new zip, so the
			// file stays an archive and only its contents change.
			bool success = true;

			FileInfo projectFile = new FileInfo(filePath);
			string baseFolder = projectFile.Directory.FullName;

			DirectoryInfo tempDir = Directory.CreateDirectory(baseFolder + Path.DirectorySeparatorChar + Guid.NewGuid());

			try
			{
				using (var projectFileStream = ZipFile.Read(filePath))
				{
					// Runs on the open archive before extraction, so the later steps see whatever
					// the project converter chain produces.
					ConvertProject(projectFileStream);

					foreach (var entry in projectFileStream)
					{
						ExtractEntryInside(entry, tempDir.FullName);
					}

					// Order matters here. ConvertInlineGraphics and ConvertCodeReplacement create
					// empty files when theirs are missing, and ConvertVariables then loads both of
					// those files. Running it earlier would send it into its missing-file branch
					// for the wrong file.
					ConvertFormats(tempDir);
					ConvertCollection(tempDir);
					ConvertInlineGraphics(tempDir);
					ConvertCodeReplacement(tempDir);
					ConvertVariables(tempDir);
					ConvertPanelMaterials(tempDir);
				}

				// The source archive has been disposed by this point, so saving to the same
				// filePath does not collide with the reader.
				using (ZipFile oldProject = new ZipFile())
				{
					// Entries are added with paths relative to the temp folder, so the rebuilt
					// archive keeps the original folder layout.
					AddFilesRecursive(oldProject, tempDir, "");
					oldProject.Save(filePath);
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				success = false;
			}
			finally
			{
				// The temp folder is removed whether the conversion succeeded or threw. A failure
				// leaves the original archive untouched only if it happened before Save.
				Directory.Delete(tempDir.FullName, true);
			}

			return success;
		}

		/// <summary>
		/// Creates the folder structure and file placeholders for a new project
		/// </summary>
		public void CreateFolderStructure(string savePath)
		{
			// Create base folder if it doesn't exist
			if (!Directory.Exists(savePath))
			{
				// An existing folder is accepted here, and the emptiness check below decides
				// whether it can be used.
				Directory.CreateDirectory(savePath);
			}

			// Make sure the folder is empty
			if (Directory.EnumerateFileSystemEntries(savePath).Any())
			{
				// The toast is shown before throwing. ConvertOldFormatToNewFormat catches the
				// exception in its outer try, so a non-empty target folder is never deleted.
				Core.Get<InterfaceManager>().ShowToast(I2.Loc.ScriptLocalization.Process(I2.Loc.ScriptLocalization.Project.ErrorFolderNotEmpty, savePath.Replace("\\", "/")));
				
				string errorMessage = "Error: \"" + savePath.Replace("\\", "/") + "/\" folder is not empty";
				savePath = "";
				throw new Exception(errorMessage);
			}

			// Create asset folder
			Directory.CreateDirectory(savePath + "/assets");
			// Create icon gallery folder
			Directory.CreateDirectory(savePath + "/assets/icon_gallery");
			// Create images folder
			Directory.CreateDirectory(savePath + "/assets/images");
			// Create inline images folder
			Directory.CreateDirectory(savePath + "/assets/images_inline");
			// Create backup folder
			Directory.CreateDirectory(savePath + "/backups");
			// Create data folder and components
			Directory.CreateDirectory(savePath + "/data");
			Directory.CreateDirectory(savePath + "/data/blueprints");
			Directory.CreateDirectory(savePath + "/data/cardsets");
			// Create export folder
			Directory.CreateDirectory(savePath + "/output");
			// Create temp folder
			Directory.CreateDirectory(savePath + "/temp");

			// Create .gitkeep files to keep folders in the repository
			File.Create(savePath + "/assets/icon_gallery/.gitkeep").Dispose();
			// The .gitkeep, .lock, .gitignore and .gitattributes files are all made read-only.
			// This is why ClearReadOnlyAttributes must run before any recursive delete of a
			// project folder created here.
			File.SetAttributes(savePath + "/assets/icon_gallery/.gitkeep", FileAttributes.ReadOnly);

			File.Create(savePath + "/assets/images/.gitkeep").Dispose();
			File.SetAttributes(savePath + "/assets/images/.gitkeep", FileAttributes.ReadOnly);

			File.Create(savePath + "/assets/images_inline/.gitkeep").Dispose();
			File.SetAttributes(savePath + "/assets/images_inline/.gitkeep", FileAttributes.ReadOnly);

			// Create .lock file, which purpose is to exclude backup and export folder from Unity AssetDatabase
			File.Create(savePath + "/backups/.lock").Dispose();
			// UpgradeProject checks for this file to refuse converting archives stored in backups.
			File.SetAttributes(savePath + "/backups/.lock", FileAttributes.ReadOnly);

			// Create .gitignore, with useful filters to add to our git project
			File.WriteAllLines(savePath + "/.gitignore", new string[] { "backups/", "output/", "temp/" });
			// The ignored folders are exactly backups, output and temp, which are the folders
			// created above that hold generated or copied data.
			File.SetAttributes(savePath + "/.gitignore", FileAttributes.ReadOnly);

			// Create .gitattributes, to define the folder as text
			File.WriteAllLines(savePath + "/.gitattributes",
				new string[]
				{
					"* text=auto",
					"*.jpg filter=lfs diff=lfs merge=lfs -text",
					"*.jpeg filter=lfs diff=lfs merge=lfs -text",
					"*.png filter=lfs diff=lfs merge=lfs -text",
					"*.gif filter=lfs diff=lfs merge=lfs -text",
					"*.psd filter=lfs diff=lfs merge=lfs -text",
					"*.ai filter=lfs diff=lfs merge=lfs -text",
					"*.tga filter=lfs diff=lfs merge=lfs -text",
					"*.tif filter=lfs diff=lfs merge=lfs -text",
					"*.tiff filter=lfs diff=lfs merge=lfs -text",
					"*.bmp filter=lfs diff=lfs merge=lfs -text",
					"*.pdf filter=lfs diff=lfs merge=lfs -text",
					"*.zip filter=lfs diff=lfs merge=lfs -text",
					"*.ttf filter=lfs diff=lfs merge=lfs -text"
				});
			// Binary asset types are routed through Git LFS, and everything else is normalised as
			// text.
			File.SetAttributes(savePath + "/.gitattributes", FileAttributes.ReadOnly);
			
			// Create the .cc file, with an info text
			string projectFilePath = savePath + "/" + new DirectoryInfo(savePath).Name + ".cc";

			// The .cc file takes the folder's own name. For example, savePath "/x/Deck" gives
			// "/x/Deck/Deck.cc", the path that ConvertOldFormatToNewFormat hands back to the
			// caller.
			JObject projectInfoFile = new JObject();
			projectInfoFile["info"] = "Card Creator project folder";
			projectInfoFile["note"] = "If you want to move the project to another folder you need to move the entire parent folder";
			
			File.WriteAllText(projectFilePath, projectInfoFile.ToString());
		}

		/// <summary>
		/// Extract images from .cc old format project file and move to a new folder
		/// </summary>
		/// <param name="filePath">Project file path</param>
		/// <param name="convertedProjectDir">Converted project directory</param>
		void ExtractAllInlineImages(string filePath, string convertedProjectDir)
		{
			// Extracts the whole archive a second time, into temp/unzip inside the new project
			// folder, only to pick up the inline images stored under data/images.
			using (ZipFile projectFile = ZipFile.Read(filePath))
			{
				string tempPath = convertedProjectDir + "/temp/unzip";
				Directory.CreateDirectory(tempPath);

				// Extract everything
				foreach (var entry in projectFile)
				{
					ExtractEntryInside(entry, tempPath);
				}

				string inlineImagesPath = tempPath + "/data/images";
				if (Directory.Exists(inlineImagesPath))
				{
					// Move images to project subfolder
					foreach (var filePathSrc in Directory.EnumerateFileSystemEntries(inlineImagesPath))
					{
						// Each image keeps its file name and is moved, not copied, into
						// assets/images_inline. The path updates in ConvertOldFormatToNewFormat
						// point blueprints and cardsets at that folder.
						File.Move(filePathSrc, convertedProjectDir + "/assets/images_inline/" + Path.GetFileName(filePathSrc));
					}
				}

				// Delete temp path
				if (!string.IsNullOrEmpty(tempPath))
				{
					Directory.Delete(tempPath, true);
				}
			}
		}

		/// <summary>
		/// Writes one JSON file per part of the new data folder: project, one per blueprint and one
		/// per cardset named by Id, variables, export and workspace. Each file is stamped with the
		/// matching Latest* version.
		/// </summary>
		void ConvertAndSaveDeserializedProject(DeserializedProject project, string convertedProjectDir)
		{
			//
			// Save creator info
			//
			project.Info.Name = Core.Get<ProjectManager>().NameWithoutExtension;
			string projectInfo = ProjectSerializerJSON.Serialize(LatestProjectVersion, project.Info);
			File.WriteAllText(convertedProjectDir + "/data/project.json", projectInfo);

			//
			// Save card formats as blueprints
			//
			foreach (CardFormat blueprint in project.Formats)
			{
				string blueprintJson = BlueprintSerializerJSON.Serialize(LatestBlueprintVersion, blueprint);
				File.WriteAllText(convertedProjectDir + "/data/blueprints/" + blueprint.Id + ".json", blueprintJson);
			}

			//
			// Save cardsets
			//
			int cardsetNumber = 0;
			foreach (CardSet cardset in project.Collection.CardSetList)
			{
				// The pre-increment numbers cardsets from 1, in list order, so the first cardset
				// is written with 1 and the third with 3.
				string cardsetJson = CardSetSerializerJSON.Serialize(LatestCardSetVersion, cardset, ++cardsetNumber);
				File.WriteAllText(convertedProjectDir + "/data/cardsets/" + cardset.Id + ".json", cardsetJson);
			}

			//
			// Save variables
			//
			string variables = VariablesSerializerJSON.Serialize(LatestVariablesVersion, project.Variables, project.CodeReplacements, project.InlineGraphics);
			File.WriteAllText(convertedProjectDir + "/data/variables.json", variables);

			//
			// Save export settings
			//
			var exportManager = Core.Get<ExportManager>();
			// Export settings come from the running ExportManager's PrintSettings, not from the
			// legacy project.
			string exportSettings = ExportSettingsSerializerJSON.Serialize(LatestExportSettingsVersion, exportManager.PrintSettings);
			File.WriteAllText(convertedProjectDir + "/data/export.json", exportSettings);

			//
			// Save workspace settings with default values
			//
			string workspaceSettings = WorkspaceSettingsSerializerJSON.Serialize(LatestWorkspaceSettingsVersion, new WorkspaceSettings());
			// Workspace settings are not carried over; a default WorkspaceSettings is written.
			File.WriteAllText(convertedProjectDir + "/data/workspace.json", workspaceSettings);
		}

		void CopyOldBackups(string projectId, string convertedProjectDir)
		{
			// Legacy backups are looked up under the application's persistent data folder. Each
			// subfolder there is checked for a child named after the project id.
			DirectoryInfo backupsPath = new DirectoryInfo(Application.persistentDataPath + "/backups");

			// Copy old backup files to the relative project backup folder
			if (backupsPath.Exists)
			{
				foreach (DirectoryInfo dir in backupsPath.GetDirectories())
				{
					DirectoryInfo projectBackupDir = new DirectoryInfo(dir.FullName + "/" + projectId);

					if (projectBackupDir.Exists)
					{
						// Only .cc and .zip files are copied; other files in the backup folder are
						// ignored.
						List<FileInfo> projectBackups = new List<FileInfo>(Array.FindAll(projectBackupDir.GetFiles(), x => x.Name.EndsWith(".cc") || x.Name.EndsWith(".zip")));
						foreach (FileInfo backup in projectBackups)
						{
							// Convert file name to work with Unity File dialog
							string timestamp = backup.Name;
							// Keeps the text after the last "(" in the name and removes every "-".
							// The next line then cuts 4 characters for .cc or 5 for .zip, which
							// covers the extension plus one trailing character.
							timestamp = timestamp.Substring(timestamp.LastIndexOf('(') + 1).Replace("-", "");
							timestamp = timestamp.Substring(0, timestamp.Length - (backup.Name.EndsWith(".cc") ? 4 : 5));
							// The remaining text must be at least 13 characters long or Insert
							// throws. For example, "ABCDEFGHIJKLMNO" becomes
							// "ABCD-EF-GHI__JK-LM-NO" after the six inserts, which run from the
							// highest index down so earlier positions do not shift.
							timestamp = timestamp.Insert(13, "-");
							timestamp = timestamp.Insert(11, "-");
							timestamp = timestamp.Insert(9, "_");
							timestamp = timestamp.Insert(9, "_");
							timestamp = timestamp.Insert(6, "-");
							timestamp = timestamp.Insert(4, "-");

							// Copy backup with new format
							System.IO.File.Copy(backup.FullName, convertedProjectDir + "/backups/" + timestamp + "_legacy.cc");
						}
					}
				}
			}
		}

		/// <summary>
		/// Converts an old format ZIP project to the new upgraded format
		/// </summary>
		/// <param name="filePath">Project file path</param>
		bool ConvertOldFormatToNewFormat(ref string filePath)
		{
			// The target folder sits beside the archive and is named after its file name without
			// extension, trimmed. For example, "/p/My Deck .cc" converts into "/p/My Deck".
			// Separators are turned into "/" so later string paths stay consistent.
			bool success = false;
			FileInfo projectFile = new FileInfo(filePath);
			string baseFolder = projectFile.Directory.FullName.Replace('\\', '/');
			string convertedProjectDir = baseFolder + "/" + Path.GetFileNameWithoutExtension(filePath).Trim();

			try
			{
				// Kept in an outer try so that a failure here, such as the folder already being
				// non-empty, is only logged and the existing folder is left in place.
				CreateFolderStructure(convertedProjectDir);

				try
				{
					// The original archive is copied into backups before anything else. It
					// survives in the new project even though it is deleted further down.
					System.IO.File.Copy(filePath, convertedProjectDir + "/backups/" + DateTime.Now.ToFileFriendlyFormat() + "_legacy.cc");
					
					// Images are moved into assets/images_inline before deserializing, so the path
					// updates below can point at their new location.
					ExtractAllInlineImages(filePath, convertedProjectDir);

					DeserializedProject project = ProjectSerializerXML.Deserialize(filePath);
					// Read before conversion because CopyOldBackups looks up legacy backup folders
					// by this id.
					string projectId = project.Info.Id.ToString();

					// The cache is cleared before the two update calls so paths from an earlier
					// conversion are not reused.
					ImagePathUpdater.ClearCache();

					// Update inline image paths to the new project path, before conversion
					ImagePathUpdater.UpdateBlueprintImagePaths(project.Formats, convertedProjectDir, baseFolder);
					ImagePathUpdater.UpdateCardsetImagePaths(project.Collection.CardSetList, convertedProjectDir, baseFolder);

					ConvertAndSaveDeserializedProject(project, convertedProjectDir);
					CopyOldBackups(projectId, convertedProjectDir);

					// Trigger new project backup save
					Core.Get<ProjectManager>().BackupSave(convertedProjectDir, convertedProjectDir + "/data");

					// Delete old project file
					File.Delete(filePath);

					// Hands the caller the .cc path created by CreateFolderStructure for this
					// folder.
					filePath = convertedProjectDir + "/" + new DirectoryInfo(convertedProjectDir).Name + ".cc";

					success = true;
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					if (!string.IsNullOrEmpty(convertedProjectDir))
					{
						// Read-only files created by CreateFolderStructure would make the
						// recursive delete fail, so their attributes are reset first.
						ClearReadOnlyAttributes(convertedProjectDir);
						Directory.Delete(convertedProjectDir, true);
					}
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}

			return success;
		}

		void ClearReadOnlyAttributes(string folder)
		{
			// Covers every file in every subfolder, which includes all the read-only markers
			// CreateFolderStructure creates.
			foreach (string path in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
			{
				File.SetAttributes(path, FileAttributes.Normal);
			}
		}

		void ConvertFormats(DirectoryInfo tempDir)
		{
			// Only *.ccf files in the formats folder of the extracted archive are processed. The
			// GetFiles call throws DirectoryNotFoundException if that folder is absent, and
			// UpgradeOldFormat catches it.
			FileInfo[] files = new DirectoryInfo(string.Format("{0}{1}{2}", tempDir.FullName, Path.DirectorySeparatorChar, FormatSerializerXML.RelativeFolder)).GetFiles("*.ccf");
			for (int i = 0; i < files.Length; i++)
			{
				XmlDocument formatDocument;
				bool formatConversionRequired = false;
				
				// The document is fully loaded and the read stream closed before File.Create
				// truncates the same file below.
				using (FileStream formatFileStream = System.IO.File.Open(files[i].FullName, FileMode.Open))
				{
					formatDocument = new XmlDocument();
					formatDocument.XmlResolver = null;
					formatDocument.Load(formatFileStream);
					formatConversionRequired = FormatSerializerXML.ConversionRequired(formatDocument);
				}

				if (formatConversionRequired)
				{
					using (FileStream formatFileStream = System.IO.File.Create(files[i].FullName))
					{
						// The converted XML is deserialized and serialized again, so the file is
						// written in the serializer's current layout.
						FormatSerializerXML.Serialize(FormatSerializerXML.Deserialize(ConvertFormat(formatDocument)), formatFileStream);
					}
				}
			}
		}

		XmlDocument ConvertFormat(XmlDocument format)
		{
			// Builds a chain that starts from the document's own version. For example, a document
			// at 3 with a latest of 7 starts with FormatConverterVersion3, then wraps it in
			// versions 4, 5, 6 and 7, and finally calls Convert on the outermost converter. A
			// version at or above the latest runs no loop steps.
			int version = GetFormatVersion(format);
			BaseFormatConverter currentConverter = GetInitialFormatConverter(version, format);

			for (int i = version + 1; i <= LatestOldFormatVersion; i++)
			{
				currentConverter = GetFormatConverter(i, currentConverter);
			}

			return currentConverter.Convert();
		}

		int GetFormatVersion(XmlDocument format)
		{
			// int.Parse throws if the compatibility attribute is missing or not an integer, which
			// aborts UpgradeOldFormat.
			return int.Parse(format.DocumentElement.GetAttribute(FormatSerializerXML.CompatibilityVersionTag));
		}

		BaseFormatConverter GetInitialFormatConverter(int version, XmlDocument format)
		{
			BaseFormatConverter converter;

			switch (version)
			{
				case 0:
				// An unknown version, including one above 7, starts from FormatConverterVersion0.
				default:
					converter = new FormatConverterVersion0(format);
					break;
				case 1:
					converter = new FormatConverterVersion1(format);
					break;
				case 2:
					converter = new FormatConverterVersion2(format);
					break;
				case 3:
					converter = new FormatConverterVersion3(format);
					break;
				case 4:
					converter = new FormatConverterVersion4(format);
					break;
				case 5:
					converter = new FormatConverterVersion5(format);
					break;
				case 6:
					converter = new FormatConverterVersion6(format);
					break;
				case 7:
					converter = new FormatConverterVersion7(format);
					break;
			}

			return converter;
		}

		BaseFormatConverter GetFormatConverter(int version, BaseFormatConverter previousConverter)
		{
			BaseFormatConverter converter = null;

			switch (version)
			{
				case 1:
				// Any step number not listed, including one above 7, wraps with
				// FormatConverterVersion1.
				default:
					converter = new FormatConverterVersion1(previousConverter);
					break;
				case 2:
					converter = new FormatConverterVersion2(previousConverter);
					break;
				case 3:
					converter = new FormatConverterVersion3(previousConverter);
					break;
				case 4:
					converter = new FormatConverterVersion4(previousConverter);
					break;
				case 5:
					converter = new FormatConverterVersion5(previousConverter);
					break;
				case 6:
					converter = new FormatConverterVersion6(previousConverter);
					break;
				case 7:
					converter = new FormatConverterVersion7(previousConverter);
					break;
			}

			return converter;
		}

		void ConvertCollection(DirectoryInfo tempDir)
		{
			string filePath = string.Format("{0}{1}{2}.{3}", tempDir.FullName, Path.DirectorySeparatorChar, CollectionSerializerXML.CollectionFileName, CollectionSerializerXML.CollectionExtension);

			XmlDocument collectionDocument;
			bool collectionConversionRequired = false;

			// Like ConvertFormats, the stream is closed before the same file is recreated. Here
			// the collection file is required, so a missing file throws.
			using (FileStream collectionFileStream = System.IO.File.Open(filePath, FileMode.Open))
			{
				collectionDocument = new XmlDocument();
				collectionDocument.XmlResolver = null;
				collectionDocument.Load(collectionFileStream);
				collectionConversionRequired = CollectionSerializerXML.ConversionRequired(collectionDocument);
			}

			if (collectionConversionRequired)
			{
				using (FileStream collectionFileStream = System.IO.File.Create(filePath))
				{
					CollectionSerializerXML.Serialize(CollectionSerializerXML.Deserialize(ConvertCollection(collectionDocument)), collectionFileStream);
				}
			}
		}

		XmlDocument ConvertCollection(XmlDocument collection)
		{
			// Follows the same chain pattern as ConvertFormat, with LatestOldCollectionVersion as
			// the end point.
			int version = GetCollectionVersion(collection);
			BaseCollectionConverter currentConverter = GetInitialCollectionConverter(version, collection);

			for (int i = version + 1; i <= LatestOldCollectionVersion; i++)
			{
				currentConverter = GetConverter(i, currentConverter);
			}

			return currentConverter.Convert();
		}
		
		BaseCollectionConverter GetInitialCollectionConverter(int version, XmlDocument collection)
		{
			BaseCollectionConverter converter;

			switch (version)
			{
				case 0:
				// Unknown versions start from CollectionConverterVersion0.
				default:
					converter = new CollectionConverterVersion0(collection);
					break;
				case 1:
					converter = new CollectionConverterVersion1(collection);
					break;
				case 2:
					converter = new CollectionConverterVersion2(collection);
					break;
				case 3:
					converter = new CollectionConverterVersion3(collection);
					break;
				case 4:
					converter = new CollectionConverterVersion4(collection);
					break;
				case 5:
					converter = new CollectionConverterVersion5(collection);
					break;
				case 6:
					converter = new CollectionConverterVersion6(collection);
					break;
			}

			return converter;
		}

		BaseCollectionConverter GetConverter(int version, BaseCollectionConverter previousConverter)
		{
			BaseCollectionConverter converter = null;

			switch (version)
			{
				case 1:
				// Unlisted step numbers wrap with CollectionConverterVersion1.
				default:
					converter = new CollectionConverterVersion1(previousConverter);
					break;
				case 2:
					converter = new CollectionConverterVersion2(previousConverter);
					break;
				case 3:
					converter = new CollectionConverterVersion3(previousConverter);
					break;
				case 4:
					converter = new CollectionConverterVersion4(previousConverter);
					break;
				case 5:
					converter = new CollectionConverterVersion5(previousConverter);
					break;
				case 6:
					converter = new CollectionConverterVersion6(previousConverter);
					break;
			}

			return converter;
		}

		int GetCollectionVersion(XmlDocument collection)
		{
			return int.Parse(collection.DocumentElement.GetAttribute(FormatSerializerXML.CompatibilityVersionTag));
		}

		void ConvertInlineGraphics(DirectoryInfo tempDir)
		{
			// Used for its side effect on a missing file: loading throws
			// DirectoryNotFoundException or FileNotFoundException, and the catch writes an empty
			// inline graphics file so ConvertVariables can load one.
			try
			{
				InlineGraphicsSerializerXML.ConversionRequired(GetInlineGraphicsDocument(tempDir));
			}
			catch (Exception e)
			{
				if (e is DirectoryNotFoundException || e is FileNotFoundException)
				{
					string inlineGraphicsFolderPath = string.Format("{0}{1}{2}", tempDir.FullName, Path.DirectorySeparatorChar, InlineGraphicsSerializerXML.RelativeFolder);
					if (!Directory.Exists(inlineGraphicsFolderPath))
					{
						Directory.CreateDirectory(inlineGraphicsFolderPath);
					}

					using (FileStream stream = System.IO.File.Open(string.Format("{0}{1}{2}", tempDir.FullName, Path.DirectorySeparatorChar, InlineGraphicsSerializerXML.RelativePath), FileMode.Create))
					{
						InlineGraphicsSerializerXML.Serialize(new List<InlineGraphic>(), stream, new DirectoryInfo(inlineGraphicsFolderPath));
					}
				}
				else
				{
					// Any other failure propagates and makes UpgradeOldFormat return false.
					throw;
				}
			}
		}

		XmlDocument GetInlineGraphicsDocument(DirectoryInfo tempDir)
		{
			string inlineGraphicsFilePath = string.Format("{0}{1}{2}", tempDir.FullName, Path.DirectorySeparatorChar, InlineGraphicsSerializerXML.RelativePath);
			return LoadXmlDocument(inlineGraphicsFilePath);
		}

		void ConvertCodeReplacement(DirectoryInfo tempDir)
		{
			try
			{
				// Same pattern as ConvertInlineGraphics. A missing code replacements file is
				// replaced with an empty one that ConvertVariables later loads.
				CodeReplacementSerializerXML.ConversionRequired(GetReplacementsDocument(tempDir));
			}
			catch (Exception e)
			{
				if (e is DirectoryNotFoundException || e is FileNotFoundException)
				{
					string codeReplacementFolderPath = string.Format("{0}{1}{2}", tempDir.FullName, Path.DirectorySeparatorChar, CodeReplacementSerializerXML.RelativeFolder);
					if (!Directory.Exists(codeReplacementFolderPath))
					{
						Directory.CreateDirectory(codeReplacementFolderPath);
					}

					using (FileStream stream = System.IO.File.Open(string.Format("{0}{1}{2}", tempDir.FullName, Path.DirectorySeparatorChar, CodeReplacementSerializerXML.RelativePath), FileMode.Create))
					{
						CodeReplacementSerializerXML.Serialize(new List<CodeReplacementEntry>(), stream);
					}
				}
				else
				{
					throw;
				}
			}
		}

		XmlDocument GetReplacementsDocument(DirectoryInfo tempDir)
		{
			string replacementsFilePath = string.Format("{0}{1}{2}", tempDir.FullName, Path.DirectorySeparatorChar, CodeReplacementSerializerXML.RelativePath);
			return LoadXmlDocument(replacementsFilePath);
		}

		void ConvertVariables(DirectoryInfo tempDir)
		{
			// When the file exists and needs conversion, it is rewritten with the converted
			// document. When it is missing, an empty document is built and passed through the same
			// chain.
			string variablesFilePath = string.Format("{0}{1}{2}", tempDir.FullName, Path.DirectorySeparatorChar, VariablesSerializerXML.RelativePath);

			try
			{
				XmlDocument variablesDocument = GetVariablesDocument(tempDir);

				if (VariablesSerializerXML.ConversionRequired(variablesDocument))
				{
					using (FileStream variablesStream = System.IO.File.Create(variablesFilePath))
					{
						XmlDocument replacementsDocument = GetReplacementsDocument(tempDir);
						XmlDocument inlineGraphicsDocument = GetInlineGraphicsDocument(tempDir);

						// Variables conversion needs the replacement and inline graphics documents
						// too, which is why those two steps run earlier in UpgradeOldFormat.
						variablesDocument = ConvertVariables(new VariablesPack(variablesDocument, replacementsDocument, inlineGraphicsDocument));
						VariablesSerializerXML.Serialize(VariablesSerializerXML.Deserialize(variablesDocument), variablesStream);
					}
				}
			}
			catch (Exception e)
			{
				if (e is DirectoryNotFoundException || e is FileNotFoundException)
				{
					string variablesFolderPath = string.Format("{0}{1}{2}", tempDir.FullName, Path.DirectorySeparatorChar, VariablesSerializerXML.RelativeFolder);
					if (!Directory.Exists(variablesFolderPath))
					{
						Directory.CreateDirectory(variablesFolderPath);
					}

					using (FileStream variablesStream = System.IO.File.Create(variablesFilePath))
					{
						XmlDocument variablesDocument = VariablesSerializerXML.Serialize(new List<VariableEntry>());
						// The empty document's version is forced to 0 so the whole variables
						// converter chain runs on it.
						variablesDocument.DocumentElement.Attributes[VariablesSerializerXML.CompatibilityVersionTag].Value = 0.ToString();
						XmlDocument replacementsDocument = GetReplacementsDocument(tempDir);
						XmlDocument inlineGraphicsDocument = GetInlineGraphicsDocument(tempDir);

						variablesDocument = ConvertVariables(new VariablesPack(variablesDocument, replacementsDocument, inlineGraphicsDocument));
						VariablesSerializerXML.Serialize(VariablesSerializerXML.Deserialize(variablesDocument), variablesStream);
					}
				}
				else
				{
					throw;
				}
			}
		}

		XmlDocument ConvertVariables(VariablesPack pack)
		{
			// The version is read through GetCollectionVersion, which reads the same compatibility
			// attribute from the variables root element.
			int version = GetCollectionVersion(pack.VariablesDocument);
			BaseVariablesConverter currentConverter = GetInitialConverter(version, pack);

			for (int i = version + 1; i <= LatestOldVariablesVersion; i++)
			{
				currentConverter = GetConverter(i, currentConverter);
			}

			return currentConverter.Convert().VariablesDocument;
		}
		
		BaseVariablesConverter GetInitialConverter(int version, VariablesPack pack)
		{
			BaseVariablesConverter converter;

			switch (version)
			{
				case 0:
				// Any version other than 1 starts from VariablesConverterVersion0.
				default:
					converter = new VariablesConverterVersion0(pack);
					break;
				case 1:
					converter = new VariablesConverterVersion1(pack);
					break;
			}

			return converter;
		}

		BaseVariablesConverter GetConverter(int version, BaseVariablesConverter previousConverter)
		{
			// Every step in the chain wraps with VariablesConverterVersion1, whatever the step
			// number.
			BaseVariablesConverter converter = new VariablesConverterVersion1(previousConverter);

			return converter;
		}

		XmlDocument GetVariablesDocument(DirectoryInfo tempDir)
		{
			string variablesFilePath = string.Format("{0}{1}{2}", tempDir.FullName, Path.DirectorySeparatorChar, VariablesSerializerXML.RelativePath);
			return LoadXmlDocument(variablesFilePath);
		}

		void ConvertPanelMaterials(DirectoryInfo tempDir)
		{
			DirectoryInfo panelMaterialsFolder = new DirectoryInfo(string.Format("{0}{1}{2}", tempDir.FullName, Path.DirectorySeparatorChar, PanelMaterialSerializerXML.RelativeFolder));
			// A missing panel materials folder is skipped. Otherwise ConversionRequired is called
			// once for each subfolder.
			if (panelMaterialsFolder.Exists)
			{
				foreach (DirectoryInfo dir in panelMaterialsFolder.GetDirectories())
				{
					PanelMaterialSerializerXML.ConversionRequired(dir);
				}
			}
		}

		ZipFile ConvertProject(ZipFile project)
		{
			// Same chain pattern as ConvertFormat, applied to the open zip archive, with
			// LatestOldProjectVersion as the end point.
			int version = ProjectSerializerXML.GetProjectVersion(project);
			BaseProjectConverter currentConverter = GetInitialProjectConverter(version, project);
			for (int i = version + 1; i <= LatestOldProjectVersion; i++)
			{
				currentConverter = GetConverter(i, currentConverter);
			}

			return currentConverter.Convert();
		}

		BaseProjectConverter GetConverter(int version, BaseProjectConverter previousConverter)
		{
			BaseProjectConverter converter = null;

			switch (version)
			{
				case 1:
				// Unlisted step numbers wrap with ProjectConverterVersion1.
				default:
					converter = new ProjectConverterVersion1(previousConverter);
					break;
				case 2:
					converter = new ProjectConverterVersion2(previousConverter);
					break;
				case 3:
					converter = new ProjectConverterVersion3(previousConverter);
					break;
			}

			return converter;
		}
		
		BaseProjectConverter GetInitialProjectConverter(int version, ZipFile project)
		{
			BaseProjectConverter converter;

			switch (version)
			{
				case 0:
				// Unknown versions start from ProjectConverterVersion0.
				default:
					converter = new ProjectConverterVersion0(project);
					break;
				case 1:
					converter = new ProjectConverterVersion1(project);
					break;
				case 2:
					converter = new ProjectConverterVersion2(project);
					break;
				case 3:
					converter = new ProjectConverterVersion3(project);
					break;
			}

			return converter;
		}

		void AddFilesRecursive(ZipFile zip, DirectoryInfo folder, string relativePath)
		{
			// Add files to zip
			FileInfo[] files = folder.GetFiles();
			for (int i = 0; i < files.Length; i++)
			{
				// relativePath is "" for the root and grows one folder per level. For example,
				// files two levels down go under "data/images/".
				zip.AddFile(files[i].FullName, relativePath);
			}

			// Add subfolder files to zip
			DirectoryInfo[] directories = folder.GetDirectories();
			for (int i = 0; i < directories.Length; i++)
			{
				AddFilesRecursive(zip, directories[i], relativePath + directories[i].Name + "/");
			}
		}

		static void ExtractEntryInside(ZipEntry entry, string targetFolder)
		{
			// A trailing separator is added so the prefix check matches whole folder names;
			// "/tmp/a" must not accept "/tmp/ab/...". An entry whose combined full path, after
			// resolving "..", falls outside that prefix throws before anything is written.
			string basePath = Path.GetFullPath(targetFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			string entryPath = Path.GetFullPath(Path.Combine(basePath, entry.FileName));
			if (!entryPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
			{
				throw new IOException("Archive entry \"" + entry.FileName + "\" points outside of the extraction folder");
			}
			// Existing files are overwritten, so extracting the same archive twice into one folder
			// does not fail.
			entry.Extract(targetFolder, ExtractExistingFileAction.OverwriteSilently);
		}

		XmlDocument LoadXmlDocument(string filePath)
		{
			XmlDocument document = new XmlDocument();
			// A null resolver stops DTDs and external entities from being fetched while loading.
			document.XmlResolver = null;
			// FileMode.Open throws FileNotFoundException or DirectoryNotFoundException for a
			// missing path. The Convert* methods catch those exceptions to create default files.
			using (FileStream fileStream = System.IO.File.Open(filePath, FileMode.Open))
			{
				document.Load(fileStream);
			}
			return document;
		}
	}
}
