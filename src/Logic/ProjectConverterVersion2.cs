/*
 * Upgrades a project archive to compatibility version 2 in two steps on the same ZipFile, each of
 * which saves the archive. First the info file is rewritten: compatibilityVersion is set to 2, and
 * per-content version elements and an empty fonts element are appended. Then the .ccf entries are
 * moved under a formats directory in the archive.
 */
#region Using Statements
using System.IO;
using System.Xml;
using System;
using Ionic.Zip;
#endregion

namespace CardCreator.Logic
{
	public class ProjectConverterVersion2 : BaseProjectConverter
	{
		#region Constructor

		public ProjectConverterVersion2(IConverter<ZipFile> previousConverter) : base(previousConverter)
		{

		}

		public ProjectConverterVersion2(ZipFile originalFile) : base(originalFile)
		{

		}

		#endregion

		#region Methods

		protected override ZipFile ConvertFromPreviousFile(ZipFile previousProject)
		{
			ZipFile newProject = previousProject;

			ModifyInfoFile(newProject, AddCompatibilityVersionNodes, AddFontsNode);

			MoveFormatFiles(newProject);

			return newProject;
		}

		private static void AddCompatibilityVersionNodes(XmlDocument infoDocument)
		{
			// The compatibilityVersion attribute must already exist, as ProjectConverterVersion1
			// sets it.
			XmlElement rootNode = infoDocument.DocumentElement;

			// Update info file version
			rootNode.Attributes["compatibilityVersion"].Value = "2";

			// Add version entries
			XmlElement formatVersion = infoDocument.CreateElement("formatVersion");
			// formatVersion starts at 3 and collectionVersion at 2; the remaining content versions
			// start at 0.
			formatVersion.InnerText = "3";
			rootNode.AppendChild(formatVersion);

			XmlElement collectionVersion = infoDocument.CreateElement("collectionVersion");
			collectionVersion.InnerText = "2";
			rootNode.AppendChild(collectionVersion);

			XmlElement variablesVersion = infoDocument.CreateElement("variablesVersion");
			variablesVersion.InnerText = "0";
			rootNode.AppendChild(variablesVersion);

			XmlElement codeReplacementVersion = infoDocument.CreateElement("codeReplacementVersion");
			codeReplacementVersion.InnerText = "0";
			rootNode.AppendChild(codeReplacementVersion);

			XmlElement inlineGraphicsVersion = infoDocument.CreateElement("inlineGraphicsVersion");
			inlineGraphicsVersion.InnerText = "0";
			rootNode.AppendChild(inlineGraphicsVersion);

			XmlElement panelMaterialVersion = infoDocument.CreateElement("panelMaterialVersion");
			panelMaterialVersion.InnerText = "0";
			rootNode.AppendChild(panelMaterialVersion);
		}

		private static void AddFontsNode(XmlDocument infoDocument)
		{
			XmlElement rootNode = infoDocument.DocumentElement;

			XmlElement fonts = infoDocument.CreateElement("fonts");
			rootNode.AppendChild(fonts);
		}

		/// <summary>
		/// Round-trips the .ccf entries through a temporary directory: each is extracted, the
		/// copies at the archive root are removed, and the extracted files are added back under
		/// formats/ before saving. The temporary directory is deleted even when a step throws.
		/// </summary>
		private static void MoveFormatFiles(ZipFile project)
		{
			DirectoryInfo tempDir = GetTemporaryDirectory();

			try
			{
				// Extract format files to temp dir
				var entryEnumerator = project.SelectEntries("*.ccf").GetEnumerator();
				while (entryEnumerator.MoveNext())
				{
					entryEnumerator.Current.Extract(tempDir.FullName);
				}

				// Replace format files with new location
				project.RemoveSelectedEntries("*.ccf", "");
				project.AddSelectedFiles("*.ccf", tempDir.FullName, $"formats{Path.DirectorySeparatorChar}");

				project.Save();
			}
			catch (Exception e)
			{
				throw e;
			}
			finally
			{
				// Delete temp dir
				Directory.Delete(tempDir.FullName, true);
			}
		}
		#endregion
	}
}
