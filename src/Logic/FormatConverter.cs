/*
 * Upgrades a card format XML document through a chain of version converters that share the
 * collection converters' base. Each converter either returns a loaded document or edits, in place,
 * the result of the converter before it. Version1 reshapes panels and text contents, and Version2
 * adds a material to each panel after the padding that Version1 creates.
 */
using System.Xml;

using UnityEngine;

using Atto;

using CardCreator.Models;

namespace CardCreator.Logic {
	public abstract class BaseFormatConverter : BaseConverter<XmlDocument> {
		public BaseFormatConverter(IConverter<XmlDocument> previousConverter) : base(previousConverter) { }
		public BaseFormatConverter(XmlDocument originalFormat) : base(originalFormat) { }
	}

	public class FormatConverterVersion0 : BaseFormatConverter {
		public FormatConverterVersion0(IConverter<XmlDocument> previousConverter) : base(previousConverter) { }
		public FormatConverterVersion0(XmlDocument originalFormat) : base(originalFormat) { }

		protected override XmlDocument ConvertFromPreviousFile(XmlDocument previousFormat) {
			return previousFormat;
		}
	}

	public class FormatConverterVersion1 : BaseFormatConverter {
		public FormatConverterVersion1(IConverter<XmlDocument> previousConverter) : base(previousConverter) { }
		public FormatConverterVersion1(XmlDocument originalFormat) : base(originalFormat) { }

		protected override XmlDocument ConvertFromPreviousFile(XmlDocument previousFormat) {
			AddPaddingAndRotation(previousFormat);
			AddOutline(previousFormat);

			return previousFormat;
		}

		/// <summary>
		/// Each panel gets a padding holding default(Padding) right after anchorMax. Its isFlipped
		/// element is swapped for a rotation of Rot0, so the old flip value is dropped, and
		/// ReplaceChild needs every panel to have an isFlipped child.
		/// </summary>
		private static void AddPaddingAndRotation(XmlDocument document) {
			string basePath = "//panel";
			var panelNodes = document.SelectNodes(basePath);

			Padding defaultPadding = default(Padding);

			for (int a = 0; a < panelNodes.Count; a++) {
				var node = panelNodes[a];

				XmlNode padding = document.CreateElement("padding");
				padding.InnerText = defaultPadding.ToString();
				node.InsertAfter(padding, node["anchorMax"]);

				XmlNode rotation = document.CreateElement("rotation");
				rotation.InnerText = PanelRotationType.Rot0.ToString();
				node.ReplaceChild(rotation, node["isFlipped"]);
			}
		}

		private static void AddOutline(XmlDocument document) {
			string basePath = "//panelContentFormat[@panelType='Text']";
			var panelNodes = document.SelectNodes(basePath);

			for (int a = 0; a < panelNodes.Count; a++) {
				var node = panelNodes[a];

				XmlNode outlineColor = document.CreateElement("outlineColor");
				// The outline defaults to white with zero alpha, so it is invisible.
				outlineColor.InnerText = new UnityEngine.Color(1, 1, 1, 0).ToHexadecimal();
				node.AppendChild(outlineColor);
			}
		}
	}

	public class FormatConverterVersion2 : BaseFormatConverter {
		public FormatConverterVersion2(IConverter<XmlDocument> previousConverter) : base(previousConverter) { }
		public FormatConverterVersion2(XmlDocument originalFormat) : base(originalFormat) { }

		protected override XmlDocument ConvertFromPreviousFile(XmlDocument previousFormat) {
			string basePath = "//panel";
			var panelNodes = previousFormat.SelectNodes(basePath);

			// One default material, named Blank with selection 0 and a clear tint, supplies the
			// values for every panel. Each panelMaterial is inserted after padding, which is why
			// this step must follow Version1.
			PanelMaterialDefinition defaultMaterial = new PanelMaterialDefinition("Blank", 0, UnityEngine.Color.clear);

			for (int a = 0; a < panelNodes.Count; a++) {
				var node = panelNodes[a];

				XmlNode mat = previousFormat.CreateElement("panelMaterial");
				XmlAttribute matSelection = previousFormat.CreateAttribute("selection");
				matSelection.Value = defaultMaterial.Selection.ToString();
				mat.Attributes.Append(matSelection);
				XmlAttribute matTint = previousFormat.CreateAttribute("tint");
				matTint.Value = defaultMaterial.Tint.ToHexadecimal();
				mat.Attributes.Append(matTint);
				mat.InnerText = defaultMaterial.MaterialName;

				node.InsertAfter(mat, node["padding"]);
			}

			return previousFormat;
		}
	}
}
