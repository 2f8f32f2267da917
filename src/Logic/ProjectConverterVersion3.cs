/*
 * Upgrades a project archive to compatibility version 3 by rewriting its info file through
 * ModifyInfoFile, setting compatibilityVersion to 3, collectionVersion to 3 and variablesVersion
 * to 1.
 */
#region Using Statements
using System.Xml;
using Ionic.Zip;
#endregion

namespace CardCreator.Logic
{
	public class ProjectConverterVersion3 : BaseProjectConverter
	{
		#region Constructor

		public ProjectConverterVersion3(IConverter<ZipFile> previousConverter) : base(previousConverter)
		{

		}

		public ProjectConverterVersion3(ZipFile originalFile) : base(originalFile)
		{

		}

		#endregion

		#region Methods

		protected override ZipFile ConvertFromPreviousFile(ZipFile previousProject)
		{
			ZipFile newProject = previousProject;

			ModifyInfoFile(newProject, UpdateCompatibilityVersionTags);

			return newProject;
		}

		private static void UpdateCompatibilityVersionTags(XmlDocument infoDocument)
		{
			// This expects the attribute and version elements that ProjectConverterVersion2 adds;
			// the other version elements keep their values.
			XmlElement rootNode = infoDocument.DocumentElement;

			// Update info file version
			rootNode.Attributes["compatibilityVersion"].Value = "3";

			// Update version tags
			rootNode["collectionVersion"].InnerText = "3";

			rootNode["variablesVersion"].InnerText = "1";
		}
		#endregion
	}
}
