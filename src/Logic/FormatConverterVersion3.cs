/*
 * Upgrades a .ccf format document from version 2 to version 3 by editing the XmlDocument in place
 * and returning the same instance. Every panel gets an isLocked element set to False. Every image
 * panel content has its defaultImage, defaultMask and defaultTint elements renamed to image, mask
 * and tint, has its mask moved to the end, and gets fitMode, zoom and offset elements with default
 * values.
 */
#region Using Statements
using System;
using System.Xml;
using Atto;
using UnityEngine;
#endregion

namespace CardCreator.Logic
{
	/// <summary>
	/// Converts from .ccf format version 2 to version 3
	/// </summary>
	public class FormatConverterVersion3 : BaseFormatConverter
	{
		#region Constructors

		public FormatConverterVersion3(IConverter<XmlDocument> previousConverter)
			: base(previousConverter)
		{

		}

		public FormatConverterVersion3(XmlDocument originalFormat) : base(originalFormat)
		{

		}

		#endregion

		#region Methods

		protected override XmlDocument ConvertFromPreviousFile(XmlDocument previousFormat)
		{
			AddIsEditable(previousFormat);

			MakeImageContentChanges(previousFormat);

			return previousFormat;
		}

		#endregion

		#region Version 3 changes

		private static void AddIsEditable(XmlDocument previousFormat)
		{
			const string SELECTOR = "//panel";

			XmlNodeList selectedNodes = previousFormat.SelectNodes(SELECTOR);

			for (int i = 0; i < selectedNodes.Count; i++)
			{
				XmlNode newNode = previousFormat.CreateElement("isLocked");
				newNode.InnerText = false.ToString();

				XmlNode panel = selectedNodes[i];
				// InsertAfter with a null reference node inserts at the start, so a panel without
				// isEnabled gets isLocked as its first child.
				panel.InsertAfter(newNode, panel["isEnabled"]);
			}
		}

		private static void MakeImageContentChanges(XmlDocument previousFormat)
		{
			const string SELECTOR = "//panelContentFormat[@panelType='Image']";

			XmlNodeList selectedNodes = previousFormat.SelectNodes(SELECTOR);

			for (int i = 0; i < selectedNodes.Count; i++)
			{
				XmlNode node = selectedNodes[i];

				RenameNodes(previousFormat, node);

				// Appending a node that is already a child moves it, which places mask after all
				// the other children.
				node.AppendChild(node["mask"]);

				AddImageFitMode(previousFormat, node);
				// The order matters: zoom is placed after the fitMode just added, and offset after
				// that zoom.
				AddZoom(previousFormat, node);
				AddOffset(previousFormat, node);
			}
		}

		private static void RenameNodes(XmlDocument previousFormat, XmlNode node)
		{
			RenameNode(previousFormat, node["defaultImage"], "image");
			RenameNode(previousFormat, node["defaultMask"], "mask");
			RenameNode(previousFormat, node["defaultTint"], "tint");
		}

		private static void RenameNode(XmlDocument previousFormat, XmlNode node, string newName)
		{
			XmlNode renamed = previousFormat.CreateElement(newName);

			// Each move takes the child off the old node, so always taking the first child carries
			// all of them across in order; the attribute loop works the same way.
			while(node.HasChildNodes)
			{
				renamed.AppendChild(node.FirstChild);
			}

			var attributes = node.Attributes;

			while (attributes.Count > 0)
			{
				renamed.Attributes.Append(attributes[0]);
			}

			node.ParentNode.ReplaceChild(renamed, node);
		}

		private static void AddImageFitMode(XmlDocument previousFormat, XmlNode node)
		{
			XmlNode newNode = previousFormat.CreateElement("fitMode");
			newNode.InnerText = "Fit";

			node.InsertAfter(newNode, node["image"]);
		}

		private static void AddZoom(XmlDocument previousFormat, XmlNode node)
		{
			XmlNode zoom = previousFormat.CreateElement("zoom");
			zoom.InnerText = 1F.ToString();

			node.InsertAfter(zoom, node["fitMode"]);
		}

		private static void AddOffset(XmlDocument previousFormat, XmlNode node)
		{
			XmlNode offset = previousFormat.CreateElement("offset");
			offset.InnerText = Vector2.zero.Serialize();

			node.InsertAfter(offset, node["zoom"]);
		}

		#endregion
	}
}
