/*
 * Upgrades a saved card collection XML document step by step through a chain of version
 * converters. Each converter is built either around a loaded document, which Convert hands back
 * unchanged, or around the converter for the version before it, whose Convert result it then edits
 * with ConvertFromPreviousFile. Nesting converters this way runs the steps from the innermost
 * outward, so a later step can rely on elements an earlier one added. Every step edits the same
 * XmlDocument in place through XPath queries on panel and panelContent elements, then returns it.
 */
using System;
using System.IO;
using System.Xml;

using UnityEngine;

using Color = UnityEngine.Color;

using Atto;

using CardCreator.Models;

namespace CardCreator.Logic {
	/// <summary>
	/// The constructor used decides the path Convert takes: each one sets only previousConverter or
	/// only originalFile.
	/// </summary>
	public abstract class BaseConverter<T> : IConverter<T> {
		private IConverter<T> previousConverter;
		private T originalFile;

		public BaseConverter(IConverter<T> previousConverter) {
			this.previousConverter = previousConverter;
		}

		/// <summary>
		/// If a null document is passed here, both fields stay null and Convert fails when it
		/// reaches previousConverter.
		/// </summary>
		public BaseConverter(T originalFile) {
			this.originalFile = originalFile;
		}

		protected abstract T ConvertFromPreviousFile(T previousFormat);

		/// <summary>
		/// Recursion runs down the chain to the converter that holds a document, and each level
		/// applies its own step on the way back up. Example: Version2 wrapping Version1 wrapping a
		/// document returns that document with the Version1 step applied and then the Version2
		/// step.
		/// </summary>
		public T Convert() {
			T convertedFile;

			if (originalFile != null) {
				convertedFile = originalFile;
			} else {
				var previousCollection = previousConverter.Convert();
				convertedFile = ConvertFromPreviousFile(previousCollection);
			}

			return convertedFile;
		}

		/// <summary>
		/// Each call creates a new folder, named with a fresh Guid, inside Unity's temporary cache
		/// path.
		/// </summary>
		protected static DirectoryInfo GetTemporaryDirectory() {
			string basePath = new DirectoryInfo(Application.temporaryCachePath).FullName;
			char dirSeparator = Path.DirectorySeparatorChar;
			return Directory.CreateDirectory(basePath + dirSeparator + Guid.NewGuid());
		}
	}

	public abstract class BaseCollectionConverter : BaseConverter<XmlDocument> {
		public BaseCollectionConverter(IConverter<XmlDocument> previousConverter) : base(previousConverter) { }
		public BaseCollectionConverter(XmlDocument originalFile) : base(originalFile) { }
	}

	public class CollectionConverterVersion0 : BaseCollectionConverter {
		public CollectionConverterVersion0(XmlDocument originalCollection) : base(originalCollection) { }
		/// <summary>
		/// This class has only the document constructor, so it always ends a chain and Convert
		/// never reaches this method.
		/// </summary>
		protected override XmlDocument ConvertFromPreviousFile(XmlDocument previousCollection) {
			return previousCollection;
		}
	}

	public class CollectionConverterVersion1 : BaseCollectionConverter {
		public CollectionConverterVersion1(IConverter<XmlDocument> previousConverter) : base(previousConverter) { }
		public CollectionConverterVersion1(XmlDocument originalFile) : base(originalFile) { }

		protected override XmlDocument ConvertFromPreviousFile(XmlDocument previousCollection) {
			AddPaddingAndRotation(previousCollection);
			AddColorAndOutline(previousCollection);

			return previousCollection;
		}

		/// <summary>
		/// Gives every panel a padding element with override="False" (bool.ToString capitalises)
		/// and a rotation element set to None. Padding goes right after formatPanelId and rotation
		/// right after padding, giving formatPanelId, padding, rotation. If formatPanelId is
		/// missing, the indexer returns null and InsertAfter puts padding first in the panel.
		/// </summary>
		private static void AddPaddingAndRotation(XmlDocument previousCollection) {
			string basePath = "//panel";
			var panelNodes = previousCollection.SelectNodes(basePath);

			for (int a = 0; a < panelNodes.Count; a++) {
				var node = panelNodes[a];

				XmlAttribute paddingOverrideAttribute = previousCollection.CreateAttribute("override");
				paddingOverrideAttribute.Value = false.ToString();
				XmlNode padding = previousCollection.CreateElement("padding");
				padding.Attributes.Append(paddingOverrideAttribute);
				padding.InnerText = Color.clear.ToHexadecimal();

				node.InsertAfter(padding, node["formatPanelId"]);

				XmlNode rotation = previousCollection.CreateElement("rotation");
				rotation.InnerText = PanelRotationType.None.ToString();
				node.InsertAfter(rotation, padding);
			}
		}

		/// <summary>
		/// Appends color and outlineColor at the end of every text panelContent, each with
		/// override="False" and a transparent colour value.
		/// </summary>
		private static void AddColorAndOutline(XmlDocument previousCollection) {
			string basePath = "//panelContent[@panelType='Text']";
			var panelNodes = previousCollection.SelectNodes(basePath);

			for (int a = 0; a < panelNodes.Count; a++) {
				var node = panelNodes[a];

				XmlAttribute colorOverrideAttribute = previousCollection.CreateAttribute("override");
				colorOverrideAttribute.Value = false.ToString();
				XmlNode color = previousCollection.CreateElement("color");
				color.Attributes.Append(colorOverrideAttribute);
				color.InnerText = Color.clear.ToHexadecimal();
				node.AppendChild(color);

				XmlAttribute outlineColorOverrideAttribute = previousCollection.CreateAttribute("override");
				outlineColorOverrideAttribute.Value = false.ToString();
				XmlNode outlineColor = previousCollection.CreateElement("outlineColor");
				outlineColor.Attributes.Append(outlineColorOverrideAttribute);
				outlineColor.InnerText = Color.clear.ToHexadecimal();
				node.AppendChild(outlineColor);
			}
		}
	}

	public class CollectionConverterVersion2 : BaseCollectionConverter {
		public CollectionConverterVersion2(IConverter<XmlDocument> previousConverter) : base(previousConverter) { }
		public CollectionConverterVersion2(XmlDocument originalFile) : base(originalFile) { }

		protected override XmlDocument ConvertFromPreviousFile(XmlDocument previousCollection) {
			AddIsEnabled(previousCollection);
			AddImageFields(previousCollection);

			return previousCollection;
		}

		/// <summary>
		/// Because this step runs after Version1 in a chain, isEnabled lands between formatPanelId
		/// and the padding that Version1 inserted: formatPanelId, isEnabled, padding, rotation.
		/// </summary>
		private static void AddIsEnabled(XmlDocument previousCollection) {
			string basePath = "//panel";
			var panelNodes = previousCollection.SelectNodes(basePath);

			for (int a = 0; a < panelNodes.Count; a++) {
				var node = panelNodes[a];

				XmlNode isEnabled = previousCollection.CreateElement("isEnabled");
				isEnabled.InnerText = true.ToString();
				node.InsertAfter(isEnabled, node["formatPanelId"]);
			}
		}

		/// <summary>
		/// Each image panelContent must already have a tint child, because AddTintIsSetAttribute
		/// appends to its attributes.
		/// </summary>
		private static void AddImageFields(XmlDocument previousCollection) {
			string basePath = "//panelContent[@panelType='Image']";
			var panelNodes = previousCollection.SelectNodes(basePath);

			for (int a = 0; a < panelNodes.Count; a++) {
				var node = panelNodes[a];

				AddImageFit(previousCollection, node);
				AddTintIsSetAttribute(previousCollection, node);
			}
		}

		private static void AddTintIsSetAttribute(XmlDocument previousCollection, XmlNode node) {
			XmlElement tint = node["tint"];
			XmlAttribute tintIsSet = previousCollection.CreateAttribute("override");
			tintIsSet.Value = false.ToString();
			tint.Attributes.Append(tintIsSet);
		}

		/// <summary>
		/// fitMode defaults to Fit with override False and sits directly after uri. Without a uri
		/// child, it goes first.
		/// </summary>
		private static void AddImageFit(XmlDocument previousCollection, XmlNode node) {
			XmlAttribute fitOverrideAttribute = previousCollection.CreateAttribute("override");
			fitOverrideAttribute.Value = false.ToString();
			XmlNode fit = previousCollection.CreateElement("fitMode");
			fit.Attributes.Append(fitOverrideAttribute);
			fit.InnerText = "Fit";
			node.InsertAfter(fit, node["uri"]);
		}
	}

	public class CollectionConverterVersion3 : BaseCollectionConverter {
		public CollectionConverterVersion3(IConverter<XmlDocument> previousConverter) : base(previousConverter) { }
		public CollectionConverterVersion3(XmlDocument originalFile) : base(originalFile) { }

		protected override XmlDocument ConvertFromPreviousFile(XmlDocument previousCollection) {
			FixOverridenTintInImages(previousCollection);

			return previousCollection;
		}

		/// <summary>
		/// Relies on Version2 having put an override attribute on every tint, or
		/// Attributes["override"] is null. Any tint whose stored colour is not fully clear is
		/// marked override="True", and a clear one stays False.
		/// </summary>
		private static void FixOverridenTintInImages(XmlDocument previousCollection) {
			string basePath = "//panelContent[@panelType='Image']";
			var panelNodes = previousCollection.SelectNodes(basePath);

			for (int a = 0; a < panelNodes.Count; a++) {
				var node = panelNodes[a]["tint"];
				if (node.InnerText.HexadecimalToColor() != Color.clear) {
					node.Attributes["override"].Value = true.ToString();
				}
			}
		}
	}

	public class CollectionConverterVersion4 : BaseCollectionConverter {
		public CollectionConverterVersion4(IConverter<XmlDocument> previousConverter) : base(previousConverter) { }
		public CollectionConverterVersion4(XmlDocument originalFile) : base(originalFile) { }

		/// <summary>
		/// Group 1 takes the size value, which may have decimals or a percent sign. Group 2 lazily
		/// takes the text up to the nearest closing tag.
		/// </summary>
		private static readonly string SizeRegexPattern = @"<size=(\d*\.?\d+%?)>(.*?)</size>";

		protected override XmlDocument ConvertFromPreviousFile(XmlDocument previousCollection) {
			string basePath = "//panelContent[@panelType='Text']/text";
			var panelNodes = previousCollection.SelectNodes(basePath);

			// Every integer size in text panels is scaled by this factor and rounded: size=46
			// gives 49.99999, which rounds to 50, and size=30 gives 32.6, which rounds to 33.
			float resizeFactor = 1.0869565f;

			foreach (XmlNode node in panelNodes) {
				string text = node.InnerText;

				if (!string.IsNullOrEmpty(text)) {
					node.InnerText = System.Text.RegularExpressions.Regex.Replace(
						text, SizeRegexPattern, (match) => {
							string newText;

							int oldFontSize;
							// Values such as 1.5 or 80% match the pattern but fail integer
							// parsing, so their tag is written back as it was.
							if (int.TryParse(match.Groups[1].Value, out oldFontSize)) {
								int newFontSize = Mathf.RoundToInt(oldFontSize * resizeFactor);
								newText = string.Format("<size={0}>{1}</size>", newFontSize, match.Groups[2].Value);
							} else {
								newText = match.ToString();
							}

							return newText;
						});
				}
			}

			return previousCollection;
		}
	}

	public class CollectionConverterVersion5 : BaseCollectionConverter {
		public CollectionConverterVersion5(IConverter<XmlDocument> previousConverter) : base(previousConverter) { }
		public CollectionConverterVersion5(XmlDocument originalFile) : base(originalFile) { }

		protected override XmlDocument ConvertFromPreviousFile(XmlDocument previousCollection) {
			EditImageNodes(previousCollection);
			return previousCollection;
		}

		private static void EditImageNodes(XmlDocument previousCollection) {
			string basePath = "//panelContent[@panelType='Image']";
			var panelNodes = previousCollection.SelectNodes(basePath);

			for (int a = 0; a < panelNodes.Count; a++) {
				var node = panelNodes[a];

				// An image with a non-empty uri gets override True on both offset and zoom, and
				// one without a uri gets False. The uri, offset and zoom children must all exist.
				bool isSet = !string.IsNullOrEmpty(node["uri"].InnerText);

				AddOffsetIsSet(previousCollection, node, isSet);
				AddZoomIsSet(previousCollection, node, isSet);
			}
		}

		private static void AddOffsetIsSet(XmlDocument previousCollection, XmlNode node, bool isSet) {
			XmlElement offset = node["offset"];
			XmlAttribute tintIsSet = previousCollection.CreateAttribute("override");
			tintIsSet.Value = isSet.ToString();
			offset.Attributes.Append(tintIsSet);
		}

		private static void AddZoomIsSet(XmlDocument previousCollection, XmlNode node, bool isSet) {
			XmlElement zoom = node["zoom"];
			XmlAttribute tintIsSet = previousCollection.CreateAttribute("override");
			tintIsSet.Value = isSet.ToString();
			zoom.Attributes.Append(tintIsSet);
		}
	}

	public class CollectionConverterVersion6 : BaseCollectionConverter {
		public CollectionConverterVersion6(IConverter<XmlDocument> previousConverter) : base(previousConverter) { }
		public CollectionConverterVersion6(XmlDocument originalFile) : base(originalFile) { }

		protected override XmlDocument ConvertFromPreviousFile(XmlDocument previousCollection) {
			EditImageNodes(previousCollection);

			return previousCollection;
		}

		private static void EditImageNodes(XmlDocument previousCollection) {
			string basePath = "//panelContent[@panelType='Image']";
			var panelNodes = previousCollection.SelectNodes(basePath);

			for (int a = 0; a < panelNodes.Count; a++) {
				ResetOffset(panelNodes[a]);
			}
		}

		/// <summary>
		/// Setting InnerText replaces the element's children but keeps its attributes, so the
		/// override flag added by Version5 survives the reset.
		/// </summary>
		private static void ResetOffset(XmlNode node) {
			node["offset"].InnerText = Vector2.zero.Serialize();
		}
	}
}
