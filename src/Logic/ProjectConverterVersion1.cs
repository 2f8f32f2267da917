/*
 * Upgrades a project archive to compatibility version 1 by passing AddGuidNode to ModifyInfoFile,
 * which rewrites the info file inside the same ZipFile and saves it.
 */
#region Using Statements
using System;
using System.Xml;
using Ionic.Zip;
#endregion

namespace CardCreator.Logic
{
	public class ProjectConverterVersion1 : BaseProjectConverter
	{
		#region Constructor

		public ProjectConverterVersion1(IConverter<ZipFile> previousConverter) : base(previousConverter)
		{

		}

		public ProjectConverterVersion1(ZipFile originalFile) : base(originalFile)
		{

		}

		#endregion

		#region Methods

		protected override ZipFile ConvertFromPreviousFile(ZipFile previousProject)
		{
			ZipFile newProject = previousProject;

			ModifyInfoFile(newProject, AddGuidNode);

			return newProject;
		}

		private static void AddGuidNode(XmlDocument infoDocument)
		{
			XmlElement rootNode = infoDocument.DocumentElement;

			XmlNode newNode = infoDocument.CreateElement("id");
			// A fresh GUID is made on each run, so converting the same project twice gives two
			// different ids.
			newNode.InnerText = Guid.NewGuid().ToString();

			rootNode.AppendChild(newNode);

			// Update compatibility version attributes
			rootNode.SetAttribute("compatibilityVersion", "1");
		}
		#endregion
	}
}
