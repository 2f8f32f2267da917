/*
 * Converts a CardFormat to and from an indented XML document. Writing goes from the root format
 * element to layout settings, then the front and back layer lists, then each layer's root panels,
 * then each panel's content format and, recursively, its children. Reading follows the same tree
 * through ReadFormat: it rebuilds layers, panels and content formats and then links each child
 * panel to its parent. The private name strings are shared by both directions, so the writer and
 * the reader agree on every element and attribute name. Several elements are optional on read and
 * fall back to fixed defaults when absent.
 */
using System;
using System.IO;
using System.Xml;
using CardCreator.Logic;
using CardCreator.Models;
using CardCreator.Utils;
using Atto;
using UnityEngine;

namespace CardCreator.Serialization
{
    /// <summary>
    /// Stateless: every member is static and the only fields are read-only name strings, so calls
    /// need no setup and no particular order.
    /// </summary>
    public static class FormatSerializerXML
    {
        /// <summary>
        /// Folder name followed by the platform separator, so a file name can be appended directly,
        /// giving "formats/" on Unix-like systems and "formats\" on Windows.
        /// </summary>
        public static readonly string RelativeFolder = string.Format("formats{0}", Path.DirectorySeparatorChar);
        /// <summary>
        /// Stored without a leading dot.
        /// </summary>
        public static readonly string FormatExtension = "ccf";

        #region Constants - Format XML
        /// <summary>
        /// Public so other code can read the stamp; Serialize puts it on the root element and
        /// ConversionRequired parses it back as an integer.
        /// </summary>
        public static readonly string CompatibilityVersionTag = "compatibilityVersion"; // Used as an attribute of the main Format tag.

        /// <summary>
        /// Lookups use the XmlElement indexer, which returns the first direct child element with
        /// that name, so one string can serve different parents: "padding" for layers and panels,
        /// "tint" for materials and images, "color" for text and scan codes.
        /// </summary>
        private static readonly string Format = "format";
        private static readonly string Id = "id";
        private static readonly string Name = "name";
        private static readonly string Description = "description";
        private static readonly string MainPanelId = "mainPanelId";
        private static readonly string LayoutSettings = "layoutSettings";
        private static readonly string Width = "width";
        private static readonly string Height = "height";
        private static readonly string GridSizeH = "gridSizeH";
        private static readonly string GridSizeV = "gridSizeV";
        private static readonly string Layers = "layers";
        private static readonly string FrontLayers = "frontLayers";
        private static readonly string BackLayers = "backLayers";
        private static readonly string Layer = "layer";
        private static readonly string LayerName = "layerName";
        private static readonly string LayerPadding = "padding";
        private static readonly string Spacing = "spacing";
        private static readonly string Panels = "panels";
        private static readonly string Panel = "panel";
        private static readonly string PanelName = "panelName";
        private static readonly string IsEnabled = "isEnabled";
        private static readonly string SortOrder = "sortOrder";
        private static readonly string IsLocked = "isLocked";
        private static readonly string AnchorMin = "anchorMin";
        private static readonly string AnchorMax = "anchorMax";
        private static readonly string AnchorMinRender = "anchorMinRender";
        private static readonly string AnchorMaxRender = "anchorMaxRender";
        private static readonly string PanelPadding = "padding";
        private static readonly string PanelMaterial = "panelMaterial";
        private static readonly string Selection = "selection";
        private static readonly string MaterialTint = "tint";
        private static readonly string SplitMode = "splitMode";
        private static readonly string Rotation = "rotation";
        private static readonly string Children = "children";
        private static readonly string PanelContentFormat = "panelContentFormat";
        private static readonly string PanelType = "panelType";
        private static readonly string Font = "font";
        private static readonly string PreferredFontSize = "preferredFontSize";
        private static readonly string LineSpacing = "lineSpacing";
        private static readonly string Color = "color";
        private static readonly string ImageScaling = "imageScaling";
        private static readonly string ImageOffset = "imageOffset";
        private static readonly string DefaultValue = "defaultValue";
        private static readonly string TextAnchor = "textAnchor";
        private static readonly string OutlineColor = "outlineColor";
        private static readonly string OutlineDistance = "outlineDistance";
        private static readonly string Image = "image";
        private static readonly string FitMode = "fitMode";
        private static readonly string Zoom = "zoom";
        private static readonly string Offset = "offset";
        private static readonly string Tint = "tint";
        private static readonly string Mask = "mask";
        private static readonly string Data = "data";
        private static readonly string ScanCodeFormat = "scanCodeFormat";
        private static readonly string ScanCodeColor = "color";

        #endregion

        /// <summary>
        /// Writes the whole format in one pass. The reader finds children by name rather than by
        /// position, so the element order here matters only for readability. Disposing the writer
        /// at the end of the using block flushes it, and with default settings the caller's stream
        /// is left open.
        /// </summary>
        public static void Serialize(CardFormat format, Stream stream)
        {
            var settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.NewLineOnAttributes = false;
            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {
                writer.WriteStartDocument();

                writer.WriteStartElement(Format);
                writer.WriteAttributeString(Id, format.Id.ToString());
                // The stamp is the current LatestOldFormatVersion, so a document written here
                // makes ConversionRequired return false under the same version manager.
                writer.WriteAttributeString(CompatibilityVersionTag, Core.Get<VersionManager>().LatestOldFormatVersion.ToString());
                // Name, description and main panel id go out as child elements of the root, unlike
                // the id and version, which are attributes.
                WriteMainAttributes(writer, format);
                WriteLayoutSettings(writer, format);
                WriteLayers(writer, format);
                writer.WriteEndElement(); // Format

                writer.WriteEndDocument();
            }
        }

        public static CardFormat Deserialize(Stream stream)
        {
            var xmlDocument = new XmlDocument();
            // With no resolver, external resources such as DTDs referenced by the document are not
            // fetched during loading.
            xmlDocument.XmlResolver = null;
            // Load drops insignificant whitespace by default, so the indentation written by
            // Serialize does not appear as extra child nodes in the index loops of the readers.
            xmlDocument.Load(stream);

            return ReadFormat(xmlDocument.DocumentElement);
        }

        /// <summary>
        /// Reads a document that is already loaded, for example one a caller has just passed to
        /// ConversionRequired, without parsing the stream again.
        /// </summary>
        public static CardFormat Deserialize(XmlDocument document)
        {
            return ReadFormat(document.DocumentElement);
        }

        public static bool ConversionRequired(XmlDocument document)
        {
            // GetAttribute returns an empty string when the stamp is missing, and int.Parse
            // rejects that with a FormatException. With a stamp of 3 and a latest version of 5
            // this returns true; a stamp of 5 or more returns false.
            var version = int.Parse((document.DocumentElement).GetAttribute(CompatibilityVersionTag));
            return (version < Core.Get<VersionManager>().LatestOldFormatVersion);
        }

        private static void WriteMainAttributes(XmlWriter writer, CardFormat format)
        {
            writer.WriteElementString(Name, format.Name);
            writer.WriteElementString(Description, format.Description);
            // Guid.ToString uses the hyphenated form, which the Guid constructor in ReadFormat
            // accepts.
            writer.WriteElementString(MainPanelId, format.MainPanelId.ToString());
        }

        private static void WriteLayoutSettings(XmlWriter writer, CardFormat format)
        {
            LayoutSettings layoutSettings = format.LayoutSettings;

            writer.WriteStartElement(LayoutSettings);
            writer.WriteElementString(Width, layoutSettings.Width.ToString());
            writer.WriteElementString(Height, layoutSettings.Height.ToString());
            writer.WriteElementString(GridSizeH, layoutSettings.GridSizeH.ToString());
            writer.WriteElementString(GridSizeV, layoutSettings.GridSizeV.ToString());
            writer.WriteEndElement();
        }

        private static void WriteLayers(XmlWriter writer, CardFormat format)
        {
            writer.WriteStartElement(Layers);
            // Front comes before back, each side in its own wrapper element, so ReadLayers can
            // fetch each side by name.
            WriteLayerList(writer, format.FrontLayers, FrontLayers);
            WriteLayerList(writer, format.BackLayers, BackLayers);
            writer.WriteEndElement();
        }

        private static void WriteLayerList(XmlWriter writer, System.Collections.Generic.List<FormatLayer> layerList, string elementName)
        {
            writer.WriteStartElement(elementName);
            // List order is kept in the file, and ReadLayersSide adds the layers back in the same
            // order.
            for (int i = 0; i < layerList.Count; ++i)
            {
                WriteLayer(writer, layerList[i]);
            }
            writer.WriteEndElement();
        }

        private static void WriteLayer(XmlWriter writer, FormatLayer layer)
        {
            writer.WriteStartElement(Layer);
            writer.WriteAttributeString(Id, layer.Id.ToString());
            writer.WriteElementString(LayerName, layer.LayerName);
            writer.WriteElementString(LayerPadding, layer.Padding.ToString());
            writer.WriteElementString(Spacing, layer.Spacing.ToString());

            // Only the layer's root panels are listed here; nested panels end up inside their
            // parent's children element through the recursion in WriteFormatPanel.
            WriteFormatPanels(writer, layer.RootPanels, Panels);
            writer.WriteEndElement(); // Layer
        }

        /// <summary>
        /// The wrapper element is written even for an empty list, because ReadPanels reads the
        /// child nodes of the wrapper and needs it present.
        /// </summary>
        private static void WriteFormatPanels(XmlWriter writer, System.Collections.Generic.List<FormatPanel> panels, string elementName)
        {
            writer.WriteStartElement(elementName);
            for (int i = 0; i < panels.Count; ++i)
            {
                WriteFormatPanel(writer, panels[i]);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Recursive: each panel writes its content format and then its children through
        /// WriteFormatPanels, so a panel nested three levels deep sits inside three children
        /// elements.
        /// </summary>
        private static void WriteFormatPanel(XmlWriter writer, FormatPanel panel)
        {
            writer.WriteStartElement(Panel);
            writer.WriteAttributeString(Id, panel.Id.ToString());
            writer.WriteElementString(PanelName, panel.PanelName);
            // bool.ToString writes "True" or "False", which bool.Parse in ReadPanel accepts.
            writer.WriteElementString(IsEnabled, panel.IsEnabled.ToString());
            writer.WriteElementString(SortOrder, panel.SortOrder.ToString());
            writer.WriteElementString(IsLocked, panel.IsLocked.ToString());
            writer.WriteElementString(AnchorMin, panel.AnchorMin.Serialize());
            writer.WriteElementString(AnchorMax, panel.AnchorMax.Serialize());
            writer.WriteElementString(AnchorMinRender, panel.AnchorMinRender.Serialize());
            writer.WriteElementString(AnchorMaxRender, panel.AnchorMaxRender.Serialize());
            writer.WriteElementString(PanelPadding, panel.Padding.ToString());
            // The material is a single element: its selection index and tint are attributes, and
            // its material name is the element text, which ReadPanel reads back as InnerText.
            writer.WriteStartElement(PanelMaterial);
            writer.WriteAttributeString(Selection, panel.PanelMaterial.Selection.ToString());
            writer.WriteAttributeString(MaterialTint, panel.PanelMaterial.Tint.ToHexadecimal());
            writer.WriteString(panel.PanelMaterial.MaterialName);
            writer.WriteEndElement();
            // Enums are written by member name and parsed back with Enum.Parse, so renaming an
            // enum member makes existing files fail to load.
            writer.WriteElementString(SplitMode, panel.SplitMode.ToString());
            writer.WriteElementString(Rotation, panel.Rotation.ToString());

            WritePanelContentFormat(writer, panel.PanelContentFormat);
            WriteFormatPanels(writer, panel.Children, Children);
            writer.WriteEndElement(); // Panel
        }

        private static void WritePanelContentFormat(XmlWriter writer, IPanelContentFormat panelContent)
        {
            writer.WriteStartElement(PanelContentFormat);
            // The type goes out as an attribute; ReadPanelContentFormat switches on it to choose
            // which child elements to read.
            writer.WriteAttributeString(PanelType, panelContent.PanelType.ToString());

            // Each case casts panelContent to the class that belongs to its PanelType using as.
            // Content whose PanelType does not match its class becomes null there and throws on
            // the first property access.
            switch (panelContent.PanelType)
            {
                case CardCreator.Models.PanelType.None:
                    {
                        WriteNonePanelContent(writer, panelContent);
                        break;
                    }
                case CardCreator.Models.PanelType.Text:
                    {
                        WriteTextPanelContent(writer, panelContent);
                        break;
                    }
                case CardCreator.Models.PanelType.Image:
                    {
                        WriteImagePanelContent(writer, panelContent);
                        break;
                    }
                case CardCreator.Models.PanelType.Icon:
                    {
                        WriteIconPanelContent(writer, panelContent);
                        break;
                    }
                case CardCreator.Models.PanelType.ScanCode:
                    {
                        WriteScanCodePanelContent(writer, panelContent);
                        break;
                    }
                // Any PanelType value not listed in the cases, such as an integer cast to the
                // enum, stops serialization with an exception.
                default: { throw new Exception("Unexpected PanelContentFormat type"); }
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// None content has no fields, so only the wrapper element and its panelType attribute are
        /// written.
        /// </summary>
        private static void WriteNonePanelContent(XmlWriter writer, IPanelContentFormat panelContent)
        {
        }

        private static void WriteTextPanelContent(XmlWriter writer, IPanelContentFormat panelContent)
        {
            TextPanelContentFormat fmtPanelContent = panelContent as TextPanelContentFormat;
            writer.WriteElementString(Font, fmtPanelContent.FontName);
            writer.WriteElementString(PreferredFontSize, fmtPanelContent.PreferredFontSize.ToString());
            writer.WriteElementString(LineSpacing, fmtPanelContent.LineSpacing.ToString());
            writer.WriteElementString(Color, fmtPanelContent.Color.ToHexadecimal());
            writer.WriteElementString(ImageScaling, fmtPanelContent.ImageScaling.ToString());
            writer.WriteElementString(ImageOffset, fmtPanelContent.ImageOffset.Serialize());
            // Carriage returns are dropped so that line breaks are stored as bare newlines; for
            // example "A\r\nB" is written as "A\nB".
            writer.WriteElementString(DefaultValue, fmtPanelContent.DefaultValue.Replace("\r", ""));
            writer.WriteElementString(TextAnchor, fmtPanelContent.Anchor.ToString());
            writer.WriteElementString(OutlineColor, fmtPanelContent.OutlineColor.ToHexadecimal());
            writer.WriteElementString(OutlineDistance, fmtPanelContent.OutlineDistance.ToString());
        }

        private static void WriteImagePanelContent(XmlWriter writer, IPanelContentFormat panelContent)
        {
            ImagePanelContentFormat fmtPanelContent = panelContent as ImagePanelContentFormat;
            writer.WriteElementString(Image, fmtPanelContent.Image);
            writer.WriteElementString(FitMode, fmtPanelContent.FitMode.ToString());
            writer.WriteElementString(Zoom, fmtPanelContent.Zoom.ToString());
            writer.WriteElementString(Offset, fmtPanelContent.Offset.Serialize());
            writer.WriteElementString(Tint, fmtPanelContent.Tint.ToHexadecimal());
            writer.WriteElementString(Mask, fmtPanelContent.Mask);
        }

        private static void WriteIconPanelContent(XmlWriter writer, IPanelContentFormat panelContent)
        {
            IconPanelContentFormat fmtPanelContent = panelContent as IconPanelContentFormat;
            // The icon is turned into a string that ReadIconPanelContentFormat hands back to
            // Icon.Parse.
            writer.WriteElementString(DefaultValue, fmtPanelContent.DefaultValue.Serialize());
        }

        private static void WriteScanCodePanelContent(XmlWriter writer, IPanelContentFormat panelContent)
        {
            ScanCodePanelContentFormat fmtPanelContent = panelContent as ScanCodePanelContentFormat;
            writer.WriteElementString(ScanCodeFormat, fmtPanelContent.Format.ToString());
            writer.WriteElementString(Data, fmtPanelContent.Data);
            writer.WriteElementString(ScanCodeColor, fmtPanelContent.Color.ToHexadecimal());
        }

        /// <summary>
        /// The required parts are the id attribute, name, main panel id, layout settings and
        /// layers. A missing child element gives null, so the InnerText access or a later indexer
        /// throws; a missing id gives an empty string, which the Guid constructor rejects.
        /// </summary>
        private static CardFormat ReadFormat(XmlElement formatNode)
        {
            Guid id = new Guid(formatNode.GetAttribute(Id));
            string name = formatNode[Name].InnerText;
            // The description is read back when present; otherwise a loaded format keeps whatever
            // Description the constructor gives it.
            Guid mainPanelId = new Guid(formatNode[MainPanelId].InnerText);
            // The id from the file is passed in, so a loaded format keeps the identity it was
            // saved with.
            CardFormat cardFormat = new CardFormat(name, id)
            {
                MainPanelId = mainPanelId
            };
            if (formatNode[Description] != null)
            {
                cardFormat.Description = formatNode[Description].InnerText;
            }
            // Both readers fill in the CardFormat created above instead of returning new objects.
            ReadLayoutSettings(cardFormat, formatNode[LayoutSettings]);
            ReadLayers(cardFormat, formatNode[Layers]);
            return cardFormat;
        }

        private static void ReadLayoutSettings(CardFormat format, XmlElement layoutSettingsNode)
        {
            // Width and height are required; float.Parse throws on missing or non-numeric text.
            format.LayoutSettings.Width = float.Parse(layoutSettingsNode[Width].InnerText);
            format.LayoutSettings.Height = float.Parse(layoutSettingsNode[Height].InnerText);

            // Load only if available as we've added support for this later.
            float gridSizeH = 0.232f;
            float gridSizeV = 0.5f;
            // Both grid sizes must be present to be used. If a file has gridSizeH but not
            // gridSizeV, both values fall back to 0.232 and 0.5.
            if (layoutSettingsNode[GridSizeH] != null && layoutSettingsNode[GridSizeV] != null)
            {
                gridSizeH = float.Parse(layoutSettingsNode[GridSizeH].InnerText);
                gridSizeV = float.Parse(layoutSettingsNode[GridSizeV].InnerText);
            }
            format.LayoutSettings.GridSizeH = gridSizeH;
            format.LayoutSettings.GridSizeV = gridSizeV;
        }

        private static void ReadLayers(CardFormat format, XmlElement layersNode)
        {
            // Front layers are added before back layers, each side in file order through AddLayer.
            ReadLayersSide(format, CardSide.Front, layersNode[FrontLayers]);
            ReadLayersSide(format, CardSide.Back, layersNode[BackLayers]);
        }

        private static void ReadLayersSide(CardFormat format, CardSide cardSide, XmlElement layersNode)
        {
            // Each child node is treated as a layer element, so the wrapper is expected to hold
            // only layer elements.
            for (int i = 0; i < layersNode.ChildNodes.Count; i++)
            {
                FormatLayer layer = ReadLayer(layersNode.ChildNodes[i] as XmlElement);
                format.AddLayer(layer, cardSide);
            }
        }

        private static FormatLayer ReadLayer(XmlElement layerNode)
        {
            // Reads the same shape that WriteLayer produces: an id attribute, then name, padding
            // and spacing elements and a panels wrapper.
            Guid id = new Guid(layerNode.GetAttribute(Id));
            string name = layerNode[LayerName].InnerText;
            float padding = float.Parse(layerNode[LayerPadding].InnerText);
            float spacing = float.Parse(layerNode[Spacing].InnerText);
            System.Collections.Generic.List<FormatPanel> panels = ReadPanels(layerNode[Panels]);
            return new FormatLayer(id, name, padding, spacing, panels);
        }

        /// <summary>
        /// An empty wrapper gives an empty list; nested children are built through ReadPanel
        /// calling back into this method.
        /// </summary>
        private static System.Collections.Generic.List<FormatPanel> ReadPanels(XmlElement panelsNode)
        {
            System.Collections.Generic.List<FormatPanel> panels = new System.Collections.Generic.List<FormatPanel>();
            for (int i = 0; i < panelsNode.ChildNodes.Count; ++i)
            {
                panels.Add(ReadPanel(panelsNode.ChildNodes[i] as XmlElement));
            }
            return panels;
        }

        private static FormatPanel ReadPanel(XmlElement panelNode)
        {
            Guid id = new Guid(panelNode.GetAttribute(Id));
            string panelName = panelNode[PanelName].InnerText;
            bool isEnabled = bool.Parse(panelNode[IsEnabled].InnerText);
            int sortOrder = int.Parse(panelNode[SortOrder].InnerText);
            bool isLocked = bool.Parse(panelNode[IsLocked].InnerText);
            Vector2 anchorMin = VectorUtils.Parse(panelNode[AnchorMin].InnerText);
            Vector2 anchorMax = VectorUtils.Parse(panelNode[AnchorMax].InnerText);
            // The value (-1, -1) is kept unless both render anchors are present; a file with only
            // one of them keeps both at (-1, -1).
            Vector2 anchorMinRender = -Vector2.one;
            Vector2 anchorMaxRender = -Vector2.one;
            // Load only if available as we've added support for this later.
            if (panelNode[AnchorMinRender] != null && panelNode[AnchorMaxRender] != null)
            {
                anchorMinRender = VectorUtils.Parse(panelNode[AnchorMinRender].InnerText);
                anchorMaxRender = VectorUtils.Parse(panelNode[AnchorMaxRender].InnerText);
            }
            // In the cast and in typeof, SplitMode resolves to the enum type, because type-name
            // lookup ignores fields; as the indexer argument it is the string field.
            SplitMode splitMode = (SplitMode)Enum.Parse(typeof(SplitMode), panelNode[SplitMode].InnerText);
            Padding padding = Padding.Parse(panelNode[PanelPadding].InnerText);

            // The element text gives the material name. Attributes[...] returns null for a missing
            // attribute, so the following .Value access then throws.
            PanelMaterialDefinition panelMaterial = new PanelMaterialDefinition(
                panelNode[PanelMaterial].InnerText,
                int.Parse(panelNode[PanelMaterial].Attributes[Selection].Value),
                panelNode[PanelMaterial].Attributes[MaterialTint].Value.HexadecimalToColor()
            );

            PanelRotationType rotation = (PanelRotationType)Enum.Parse(typeof(PanelRotationType), panelNode[Rotation].InnerText);

            IPanelContentFormat panelContentFormat = ReadPanelContentFormat(panelNode[PanelContentFormat]);
            System.Collections.Generic.List<FormatPanel> childrenPanels = ReadPanels(panelNode[Children]);
            // The parent is passed as null because it does not exist yet: the children were built
            // first by ReadPanels, and their Parent links are set right after construction.
            FormatPanel panel = new FormatPanel(id, null, panelName, sortOrder, isEnabled, isLocked, anchorMin, anchorMax, anchorMinRender, anchorMaxRender,
                padding, panelMaterial, splitMode, rotation, panelContentFormat, childrenPanels);
            // Only direct children are linked here; each deeper level was linked to its own parent
            // when its own ReadPanel call returned.
            for (int i = 0; i < childrenPanels.Count; ++i)
            {
                childrenPanels[i].Parent = panel;
            }
            return panel;
        }

        private static IPanelContentFormat ReadPanelContentFormat(XmlElement contentNode)
        {
            IPanelContentFormat panelContentFormat = null;
            // The panelType attribute decides which reader runs. Enum.Parse throws for an unknown
            // name, and an empty attribute fails the same way.
            PanelType panelType = (PanelType)Enum.Parse(typeof(PanelType), contentNode.GetAttribute(PanelType));
            switch (panelType)
            {
                case CardCreator.Models.PanelType.None: { panelContentFormat = ReadNonePanelContentFormat(contentNode); break; }
                case CardCreator.Models.PanelType.Image: { panelContentFormat = ReadImagePanelContentFormat(contentNode); break; }
                case CardCreator.Models.PanelType.Text: { panelContentFormat = ReadTextPanelContentFormat(contentNode); break; }
                case CardCreator.Models.PanelType.Icon: { panelContentFormat = ReadIconPanelContentFormat(contentNode); break; }
                case CardCreator.Models.PanelType.ScanCode: { panelContentFormat = ReadScanCodePanelContentFormat(contentNode); break; }
                default: { throw new Exception("Unexpected PanelContentFormat type"); }
            }
            return panelContentFormat;
        }

        /// <summary>
        /// The content node is not used, since None content stores nothing.
        /// </summary>
        private static IPanelContentFormat ReadNonePanelContentFormat(XmlElement contentNode)
        {
            return new NonePanelContentFormat();
        }

        private static IPanelContentFormat ReadTextPanelContentFormat(XmlElement contentNode)
        {
            TextPanelContentFormat fmtPanelContent = new TextPanelContentFormat
            {
                FontName = contentNode[Font].InnerText
            };
            // The font name is passed to AddFont before LoadFont is called with the same name, and
            // FontName keeps the raw name so the writer can store it again.
            Core.Get<FontManager>().AddFont(contentNode[Font].InnerText);
            fmtPanelContent.Font = Core.Get<FontManager>().LoadFont(contentNode[Font].InnerText);

            // int.Parse accepts only whole numbers, so "24" loads while "24.5" throws.
            fmtPanelContent.PreferredFontSize = int.Parse(contentNode[PreferredFontSize].InnerText);
            fmtPanelContent.LineSpacing = float.Parse(contentNode[LineSpacing].InnerText);

            // Load only if available as we've added support for this later.
            float imageScaling = 1;
            // A missing element leaves the scaling at 1, and a missing offset below leaves it at
            // (0, 0).
            if (contentNode[ImageScaling] != null)
            {
                imageScaling = float.Parse(contentNode[ImageScaling].InnerText);
            }
            fmtPanelContent.ImageScaling = imageScaling;

            Vector2 imageOffset = Vector2.zero;
            // Load only if available as we've added support for this later.
            if (contentNode[ImageOffset] != null)
            {
                imageOffset = VectorUtils.Parse(contentNode[ImageOffset].InnerText);
            }
            fmtPanelContent.ImageOffset = imageOffset;

            fmtPanelContent.Color = contentNode[Color].InnerText.HexadecimalToColor();
            // Carriage returns are removed again, so text edited with Windows line endings still
            // loads with bare newlines.
            fmtPanelContent.DefaultValue = contentNode[DefaultValue].InnerText.Replace("\r", "");
            fmtPanelContent.Anchor = (RichTextAnchor)Enum.Parse(typeof(RichTextAnchor), contentNode[TextAnchor].InnerText);
            fmtPanelContent.OutlineColor = contentNode[OutlineColor].InnerText.HexadecimalToColor();

            // The outline distance is optional and defaults to 1, while the outline color above is
            // required.
            float outlineDistance = 1;
            if (contentNode[OutlineDistance] != null)
            {
                outlineDistance = float.Parse(contentNode[OutlineDistance].InnerText);
            }
            fmtPanelContent.OutlineDistance = outlineDistance;

            return fmtPanelContent;
        }

        private static IPanelContentFormat ReadImagePanelContentFormat(XmlElement contentNode)
        {
            // Every image field is required here: none has a fallback, unlike several fields in
            // the text reader.
            return new ImagePanelContentFormat
            {
                Image = contentNode[Image].InnerText,
                FitMode = (ImageFitMode)Enum.Parse(typeof(ImageFitMode), contentNode[FitMode].InnerText),
                Zoom = float.Parse(contentNode[Zoom].InnerText),
                Offset = VectorUtils.Parse(contentNode[Offset].InnerText),
                Tint = contentNode[Tint].InnerText.HexadecimalToColor(),
                Mask = contentNode[Mask].InnerText
            };
        }

        private static IPanelContentFormat ReadIconPanelContentFormat(XmlElement contentNode)
        {
            // Icon.Parse reads the string that Icon.Serialize wrote in WriteIconPanelContent.
            return new IconPanelContentFormat
            {
                DefaultValue = Icon.Parse(contentNode[DefaultValue].InnerText)
            };
        }

        private static IPanelContentFormat ReadScanCodePanelContentFormat(XmlElement contentNode)
        {
            // Reads the same three elements that WriteScanCodePanelContent writes; the format text
            // must match the name of a ScanCodeFormat member.
            return new ScanCodePanelContentFormat
            {
                Format = (ScanCodeFormat)Enum.Parse(typeof(ScanCodeFormat), contentNode[ScanCodeFormat].InnerText),
                Data = contentNode[Data].InnerText,
                Color = contentNode[ScanCodeColor].InnerText.HexadecimalToColor()
            };
        }
    }
}
