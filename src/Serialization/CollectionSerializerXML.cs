/*
 * Converts a card collection to and from an XML document. Serialize walks the model from the top
 * down: collection, card sets, cards, front and back layer lists, panels, and one panel-content
 * element per panel, each level written inside the element its caller opened. Deserialize walks
 * the same tree, builds the child lists first and passes them into each parent's constructor.
 * Optional values are stored as elements whose text is the value and whose override attribute is
 * the set flag; WriteSettable writes them and GetSettable reads them back. The collection name and
 * compatibility version come from the shared ProjectManager and VersionManager services rather
 * than from the collection itself, and reading writes the name back into ProjectManager.
 */
using System;
using System.IO;
using System.Xml;
using UnityEngine;
using Atto;
using CardCreator.Models;
using CardCreator.Logic;

namespace CardCreator.Serialization
{
    /// <summary>
    /// Holds no state apart from the read-only tag names below. Writing and reading must use the
    /// same name for every element and attribute, because the reader finds children by name.
    /// </summary>
    public static class CollectionSerializerXML
    {
        public static readonly string CollectionFileName = "collection";
        public static readonly string CollectionExtension = "ccc";
        /// <summary>
        /// Root attribute that holds the version number WriteCollection writes and
        /// ConversionRequired compares.
        /// </summary>
        public static readonly string CompatibilityVersionTag = "compatibilityVersion";

        private static readonly string Collection = "collection";
        private static readonly string Name = "name";

        private static readonly string CardSets = "cardSets";
        private static readonly string CardSet = "cardSet";
        private static readonly string Id = "id";
        private static readonly string BlueprintId = "blueprintId";

        private static readonly string CardList = "cardList";
        private static readonly string Card = "card";
        private static readonly string CardSetId = "cardSetId";
        private static readonly string FormatId = "formatId";
        private static readonly string Amount = "amount";
        private static readonly string FrontLayers = "frontLayers";
        private static readonly string BackLayers = "backLayers";

        private static readonly string Layer = "layer";
        private static readonly string FormatLayerId = "formatLayerId";

        private static readonly string Panels = "panels";
        private static readonly string Panel = "panel";
        private static readonly string FormatPanelId = "formatPanelId";
        private static readonly string IsEnabled = "isEnabled";
        /// <summary>
        /// Every set flag in the file uses this same attribute name, override, on its own element,
        /// so only the element name tells the flags apart; all the Is...Set fields below hold this
        /// same text.
        /// </summary>
        private static readonly string IsPanelPaddingSet = "override";
        private static readonly string PanelPadding = "padding";
        private static readonly string Rotation = "rotation";
        private static readonly string PanelContent = "panelContent";

        private static readonly string PanelType = "panelType";

        private static readonly string Text = "text";
        private static readonly string Color = "color";
        private static readonly string IsColorSet = "override";
        private static readonly string OutlineColor = "outlineColor";
        private static readonly string OutlineDistance = "outlineDistance";
        private static readonly string IsOutlineSet = "override";
        private static readonly string IsImageScalingSet = "override";
        private static readonly string ImageScaling = "imageScaling";
        private static readonly string IsImageOffsetSet = "override";
        private static readonly string ImageOffset = "imageOffset";

        private static readonly string Uri = "uri";
        private static readonly string FitMode = "fitMode";
        private static readonly string IsFitModeSet = "override";
        private static readonly string Zoom = "zoom";
        private static readonly string IsZoomSet = "override";
        private static readonly string Offset = "offset";
        private static readonly string IsOffsetSet = "override";
        private static readonly string MaskUri = "maskUri";
        private static readonly string IsTintSet = "override";
        private static readonly string Tint = "tint";

        private static readonly string Icon = "icon";

        private static readonly string Data = "data";
        private static readonly string IsScanCodeColorSet = "override";
        /// <summary>
        /// Same text as Color. The two do not clash because scan-code content and text content go
        /// into different panelContent elements, and each lookup searches only the children of one
        /// element.
        /// </summary>
        private static readonly string ScanCodeColor = "color";

        #region Public methods

        /// <summary>
        /// Writes an indented document to the stream. Disposing the writer at the end of the using
        /// block flushes the output, and because CloseOutput keeps its default of false, the
        /// caller's stream stays open.
        /// </summary>
        public static void Serialize(CardCollection collection, Stream stream)
        {
            XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
            xmlWriterSettings.Indent = true;
            xmlWriterSettings.NewLineOnAttributes = false;

            using (XmlWriter writer = XmlWriter.Create(stream, xmlWriterSettings))
            {
                writer.WriteStartDocument();
                WriteCollection(writer, collection);
                writer.WriteEndDocument();
            }
        }
        
        /// <summary>
        /// Loads the whole stream into memory before reading; malformed XML throws XmlException
        /// from Load.
        /// </summary>
        public static CardCollection Deserialize(Stream stream)
        {
            XmlDocument document = new XmlDocument();
            // With no resolver set, external resources that a DTD refers to are not fetched while
            // loading.
            document.XmlResolver = null;
            document.Load(stream);

            return ReadCollection(document.DocumentElement);
        }

        /// <summary>
        /// Reads a document that is already loaded, so a caller can first pass the same document to
        /// ConversionRequired without loading the stream twice.
        /// </summary>
        public static CardCollection Deserialize(XmlDocument document)
        {
            return ReadCollection(document.DocumentElement);
        }

        /// <summary>
        /// Returns true when the file's version is below the latest old-collection version.
        /// Example: a file with compatibilityVersion 3, checked against a latest value of 4,
        /// returns true. A file just written by Serialize carries exactly the latest value and
        /// returns false. A missing attribute gives an empty string, which int.Parse rejects with a
        /// FormatException.
        /// </summary>
        public static bool ConversionRequired(XmlDocument document)
        {
            return (int.Parse(document.DocumentElement.GetAttribute(CompatibilityVersionTag)) < 
                Core.Get<VersionManager>().LatestOldCollectionVersion);
        }

        #endregion

        #region Private methods

        #region Serialization

        private static void WriteCollection(XmlWriter writer, CardCollection collection)
        {
            writer.WriteStartElement(Collection);
            // Writes the current latest value, so a file written here never makes
            // ConversionRequired return true.
            writer.WriteAttributeString(CompatibilityVersionTag, 
                    Core.Get<VersionManager>().LatestOldCollectionVersion.ToString());
            // The name comes from the open project, not from the collection argument;
            // ReadCollection writes it back to the project on load.
            writer.WriteElementString(Name, Core.Get<ProjectManager>().NameWithoutExtension);
            WriteCardSetList(writer, collection);
            writer.WriteEndElement();
        }

        /// <summary>
        /// The wrapper element is written even for an empty list, so the reader always finds the
        /// child it looks up. Children are written in list order, and the reader rebuilds the list
        /// in that same order.
        /// </summary>
        private static void WriteCardSetList(XmlWriter writer, CardCollection collection)
        { 
            writer.WriteStartElement(CardSets);

            for (int i = 0; i < collection.CardSetList.Count; i++)
            {
                WriteCardSet(writer, collection.CardSetList[i]);
            }
                        
            writer.WriteEndElement();
        }

        private static void WriteCardSet(XmlWriter writer, CardSet cardSet)
        {
            writer.WriteStartElement(CardSet);
            writer.WriteAttributeString(Id, cardSet.Id.ToString());
            writer.WriteElementString(Name, cardSet.Name);
            writer.WriteElementString(BlueprintId, cardSet.BlueprintId.ToString());
            WriteCardList(writer, cardSet.CardList);
            writer.WriteEndElement();
        }

        private static void WriteCardList(XmlWriter writer, System.Collections.Generic.List<CardInfo> cardList)
        {
            writer.WriteStartElement(CardList);

            for (int i = 0; i < cardList.Count; i++)
            {
                WriteCard(writer, cardList[i]);
            }

            writer.WriteEndElement();
        }

        private static void WriteCard(XmlWriter writer, CardInfo card)
        {
            writer.WriteStartElement(Card);
            writer.WriteAttributeString(Id, card.Id.ToString());
            // Each card also stores its set's id, which ReadCard reads into CardInfo separately
            // from the parent element's id attribute.
            writer.WriteElementString(CardSetId, card.CardSetId.ToString());
            writer.WriteElementString(FormatId, card.FormatId.ToString());
            writer.WriteElementString(Amount, card.Amount.ToString());

            // Front layers are written before back layers. The reader looks up each list by name,
            // so it does not depend on this order.
            WriteLayerList(writer, card.FrontLayers, FrontLayers);
            WriteLayerList(writer, card.BackLayers, BackLayers);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Front and back layers both use this method; elementLabel picks the wrapper name that the
        /// reader later asks for, which keeps the two lists apart.
        /// </summary>
        private static void WriteLayerList(XmlWriter writer, 
            System.Collections.Generic.List<CardLayer> layerList, string elementLabel)
        {
            writer.WriteStartElement(elementLabel);

            for (int i = 0; i < layerList.Count; i++)
            {
                WriteLayer(writer, layerList[i]);
            }

            writer.WriteEndElement();
        }

        private static void WriteLayer(XmlWriter writer, CardLayer layer)
        {
            writer.WriteStartElement(Layer);
            writer.WriteAttributeString(Id, layer.Id.ToString());
            writer.WriteElementString(FormatLayerId, layer.FormatLayerId.ToString());
            // Here the wrapper name is always Panels, which is the name ReadLayer looks up.
            WritePanelList(writer, layer.Panels, Panels);
            writer.WriteEndElement();
        }

        private static void WritePanelList(XmlWriter writer,
            System.Collections.Generic.List<CardPanel> panelList, string elementLabel)
        {
            writer.WriteStartElement(elementLabel);

            for (int i = 0; i < panelList.Count; i++)
            {
                WritePanel(writer, panelList[i]);
            }

            writer.WriteEndElement();
        }

        private static void WritePanel(XmlWriter writer, CardPanel panel)
        {
            writer.WriteStartElement(Panel);
            writer.WriteAttributeString(Id, panel.Id.ToString());
            writer.WriteElementString(FormatPanelId, panel.FormatPanelId.ToString());
            // bool.ToString writes True or False, and bool.Parse reads either back on load because
            // it ignores case.
            writer.WriteElementString(IsEnabled, panel.IsEnabled.ToString());

            // Padding has the same shape as WriteSettable output but is written by hand: the set
            // flag goes in override, and the value text is written even when the flag is false.
            writer.WriteStartElement(PanelPadding);
            writer.WriteAttributeString(IsPanelPaddingSet, panel.Padding.IsSet.ToString());
            writer.WriteString(panel.Padding.Value.ToString());
            writer.WriteEndElement();

            writer.WriteElementString(Rotation, panel.Rotation.ToString());

            WritePanelContent(writer, panel.PanelContent);

            writer.WriteEndElement();
        }

        private static void WritePanelContent(XmlWriter writer, IPanelContent panelContent)
        {
            writer.WriteStartElement(PanelContent);
            // ReadPanelContent parses this type name with Enum.Parse to pick the matching reader,
            // so this attribute and both switches must cover the same names.
            writer.WriteAttributeString(PanelType, panelContent.PanelType.ToString());

            // Each writer casts to its concrete class with as, so PanelType must match the
            // content's runtime class. Any value outside the five cases throws.
            switch (panelContent.PanelType)
            {
                case Models.PanelType.None:
                    WriteNonePanelContent(writer, panelContent);
                    break;
                case Models.PanelType.Text:
                    WriteTextPanelContent(writer, panelContent);
                    break;
                case Models.PanelType.Image:
                    WriteImagePanelContent(writer, panelContent);
                    break;
                case Models.PanelType.Icon:
                    WriteIconPanelContent(writer, panelContent);
                    break;
                case Models.PanelType.ScanCode:
                    WriteScanCodePanelContent(writer, panelContent);
                    break;
                default:
                    throw new Exception("Unexpected PanelContentFormat type");
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// None content writes no children; its element holds only the panelType attribute.
        /// </summary>
        private static void WriteNonePanelContent(XmlWriter writer, IPanelContent panelContent)
        {
        }

        private static void WriteTextPanelContent(XmlWriter writer, IPanelContent panelContent)
        {
            TextPanelContent textPanelContent = panelContent as TextPanelContent;

            // Carriage returns are removed before writing, so "a\r\nb" is stored as "a\nb"; the
            // reader removes them again.
            writer.WriteElementString(Text, textPanelContent.Text.Value.Replace("\r", ""));
            WriteSettable(writer, Color, IsColorSet, 
                textPanelContent.Color.IsSet, textPanelContent.Color.Value.ToHexadecimal());
            WriteSettable(writer, OutlineColor, IsOutlineSet, 
                textPanelContent.OutlineColor.IsSet, textPanelContent.OutlineColor.Value.ToHexadecimal());
            WriteSettable(writer, OutlineDistance, IsOutlineSet,
                textPanelContent.OutlineDistance.IsSet, textPanelContent.OutlineDistance.Value.ToString());
            WriteSettable(writer, ImageScaling, IsImageScalingSet,
                textPanelContent.ImageScaling.IsSet, textPanelContent.ImageScaling.Value.ToString());
            // The offset text comes from the vector's Serialize and has to be in the form that
            // VectorUtils.Parse reads back.
            WriteSettable(writer, ImageOffset, IsImageOffsetSet,
                textPanelContent.ImageOffset.IsSet, textPanelContent.ImageOffset.Value.Serialize());
        }

        private static void WriteImagePanelContent(XmlWriter writer, IPanelContent panelContent)
        {
            ImagePanelContent imagePanelContent = panelContent as ImagePanelContent;

            // Uri and MaskUri are plain elements with no set flag, and their text is read back
            // unchanged.
            writer.WriteElementString(Uri, imagePanelContent.Uri);
            WriteSettable(writer, FitMode, IsFitModeSet, 
                imagePanelContent.FitMode.IsSet, imagePanelContent.FitMode.Value.ToString());
            WriteSettable(writer, Zoom, IsZoomSet,
                imagePanelContent.Zoom.IsSet, imagePanelContent.Zoom.Value.ToString());
            WriteSettable(writer, Offset, IsOffsetSet,
                imagePanelContent.Offset.IsSet, imagePanelContent.Offset.Value.Serialize());
            writer.WriteElementString(MaskUri, imagePanelContent.MaskUri);
            WriteSettable(writer, Tint, IsTintSet,
                imagePanelContent.Tint.IsSet, imagePanelContent.Tint.Value.ToHexadecimal());
        }

        private static void WriteIconPanelContent(XmlWriter writer, IPanelContent panelContent)
        {
            IconPanelContent iconPanelContent = panelContent as IconPanelContent;

            // The icon is stored as the single text its Serialize produces; CardCreator.Icon.Parse
            // turns that text back into an icon on read.
            writer.WriteElementString(Icon, iconPanelContent.Icon.Serialize());
        }

        private static void WriteScanCodePanelContent(XmlWriter writer, IPanelContent panelContent)
        {
            ScanCodePanelContent scanCodePanelContent = panelContent as ScanCodePanelContent;

            writer.WriteElementString(Data, scanCodePanelContent.Data);
            WriteSettable(writer, ScanCodeColor, IsScanCodeColorSet, 
                scanCodePanelContent.Color.IsSet, scanCodePanelContent.Color.Value.ToHexadecimal());
        }

        /// <summary>
        /// Always writes the value text, even when isSet is false; GetSettable drops that value on
        /// read. Example: an unset zoom of 2 is written as zoom with override False and text 2, and
        /// reads back as an empty Settable.
        /// </summary>
        private static void WriteSettable(
            XmlWriter writer, string elementLabel, string attributeLabel, bool isSet, string settableValue)
        {
            writer.WriteStartElement(elementLabel);
            writer.WriteAttributeString(attributeLabel, isSet.ToString());
            writer.WriteString(settableValue);
            writer.WriteEndElement();
        }

        #endregion

        #region Deserialization

        /// <summary>
        /// The project name is applied before the card sets are parsed, so it changes even if
        /// parsing the sets then throws.
        /// </summary>
        private static CardCollection ReadCollection(XmlElement collectionNode)
        {
            // The name element has to exist, because the indexer returns null when it is missing.
            // Only an empty name falls back to the localized unnamed text.
            string name = collectionNode[Name].InnerText;

            if (string.IsNullOrEmpty(name))
            {
                name = I2.Loc.ScriptLocalization.Common.Unnamed;
            }

            Core.Get<ProjectManager>().Name = name;
            // Any exception from reaching or setting Info.Name is caught and ignored, so loading
            // goes on with only ProjectManager.Name updated.
            try
            {
                Core.Get<ProjectManager>().Info.Name = name;
            }
            catch (Exception)
            { }

            return new CardCollection(ReadCardSetList(collectionNode[CardSets]));
        }

        private static System.Collections.Generic.List<CardSet> ReadCardSetList(XmlElement cardSetListNode)
        {
            System.Collections.Generic.List<CardSet> cardSetList = new System.Collections.Generic.List<CardSet>();

            // Every child node is assumed to be an element. XmlDocument drops the indentation
            // whitespace because PreserveWhitespace defaults to false, so Serialize output loaded
            // through Deserialize(Stream) has only element children here. A comment node would
            // become null through the as cast and fail inside ReadCardSet.
            for (int i = 0; i < cardSetListNode.ChildNodes.Count; i++)
            {
                cardSetList.Add(ReadCardSet(cardSetListNode.ChildNodes[i] as XmlElement));
            }

            return cardSetList;
        }

        private static CardSet ReadCardSet(XmlElement cardSetNode)
        {
            // GetAttribute returns an empty string when id is missing, and the Guid constructor
            // throws FormatException on that, as it does on any malformed text.
            Guid id = new Guid(cardSetNode.GetAttribute(Id));
            string name = cardSetNode[Name].InnerText;
            Guid blueprintId = new Guid(cardSetNode[BlueprintId].InnerText);
            System.Collections.Generic.List<CardInfo> cardList = ReadCardList(cardSetNode[CardList]);

            // The constructor takes the name before the ids, which is not the order they are read
            // in above.
            return new CardSet(name, id, blueprintId, cardList);
        }

        private static System.Collections.Generic.List<CardInfo> ReadCardList(XmlElement cardListNode)
        {
            System.Collections.Generic.List<CardInfo> cardList = new System.Collections.Generic.List<CardInfo>();

            for (int i = 0; i < cardListNode.ChildNodes.Count; i++)
            {
                cardList.Add(ReadCard(cardListNode.ChildNodes[i] as XmlElement));
            }

            return cardList;
        }

        private static CardInfo ReadCard(XmlElement cardNode)
        {
            Guid id = new Guid(cardNode.GetAttribute(Id));
            Guid cardSetId = new Guid(cardNode[CardSetId].InnerText);
            Guid formatId = new Guid(cardNode[FormatId].InnerText);
            // Amount has to be integer text; int.Parse throws on anything else, including an empty
            // element.
            int amount = int.Parse(cardNode[Amount].InnerText);
            System.Collections.Generic.List<CardLayer> frontLayers = ReadCardLayers(cardNode[FrontLayers]);
            System.Collections.Generic.List<CardLayer> backLayers = ReadCardLayers(cardNode[BackLayers]);

            return new CardInfo(id, cardSetId, formatId, amount, frontLayers, backLayers);
        }

        private static System.Collections.Generic.List<CardLayer> ReadCardLayers(XmlElement cardLayersNode)
        {
            System.Collections.Generic.List<CardLayer> cardLayerList = new System.Collections.Generic.List<CardLayer>();

            for (int i = 0; i < cardLayersNode.ChildNodes.Count; i++)
            {
                cardLayerList.Add(ReadLayer(cardLayersNode.ChildNodes[i] as XmlElement));
            }

            return cardLayerList;
        }

        private static CardLayer ReadLayer(XmlElement layerNode)
        {
            Guid id = new Guid(layerNode.GetAttribute(Id));
            Guid formatLayerId = new Guid(layerNode[FormatLayerId].InnerText);
            System.Collections.Generic.List<CardPanel> panelList = ReadCardPanels(layerNode[Panels]);

            return new CardLayer(id, formatLayerId, panelList);
        }

        private static System.Collections.Generic.List<CardPanel> ReadCardPanels(XmlElement cardPanelList)
        {
            System.Collections.Generic.List<CardPanel> cardPanelsList = new System.Collections.Generic.List<CardPanel>();

            for (int i = 0; i < cardPanelList.ChildNodes.Count; i++)
            {
                cardPanelsList.Add(ReadCardPanel(cardPanelList.ChildNodes[i] as XmlElement));
            }
            return cardPanelsList;
        }

        private static CardPanel ReadCardPanel(XmlElement panelNode)
        {
            Guid id = new Guid(panelNode.GetAttribute(Id));
            Guid formatPanelId = new Guid(panelNode[FormatPanelId].InnerText);
            // bool.Parse accepts True or False in any letter case and throws on any other text.
            bool isEnabled = bool.Parse(panelNode[IsEnabled].InnerText);
            bool isPaddingSet = bool.Parse(panelNode[PanelPadding].GetAttribute(IsPanelPaddingSet));
            // The padding is parsed before the flag is used, and GetSettable then throws it away
            // when the flag is false.
            Padding padding = Padding.Parse(panelNode[PanelPadding].InnerText);
            // Enum.Parse takes the name that ToString wrote on save, and throws ArgumentException
            // for a name the enum does not have.
            PanelRotationType rotation = (PanelRotationType)Enum.Parse(typeof(PanelRotationType),
                panelNode[Rotation].InnerText);
            IPanelContent panelContent = ReadPanelContent(panelNode[PanelContent]);

            return new CardPanel(id, formatPanelId, isEnabled, 
                GetSettable(padding, isPaddingSet), rotation, panelContent);
        }

        private static IPanelContent ReadPanelContent(XmlElement panelContentNode)
        {
            IPanelContent panelContent = null;
            // A name that PanelType does not have makes Enum.Parse throw before the switch. The
            // default case only catches numeric text, such as 7, that parses to a value outside
            // the five names.
            PanelType panelType = (PanelType)Enum.Parse(typeof(PanelType), panelContentNode.GetAttribute(PanelType));

            switch (panelType)
            {
                case Models.PanelType.None:
                    panelContent = ReadNonePanelContent(panelContentNode);
                    break;
                case Models.PanelType.Text:
                    panelContent = ReadTextPanelContent(panelContentNode);
                    break;
                case Models.PanelType.Image:
                    panelContent = ReadImagePanelContent(panelContentNode);
                    break;
                case Models.PanelType.Icon:
                    panelContent = ReadIconPanelContent(panelContentNode);
                    break;
                case Models.PanelType.ScanCode:
                    panelContent = ReadScanCodePanelContent(panelContentNode);
                    break;
                default:
                    throw new Exception("Unexpected PanelContentFormat type");
            }

            return panelContent;
        }

        private static IPanelContent ReadNonePanelContent(XmlElement panelContentNode)
        {
            return new NonePanelContent();
        }

        private static IPanelContent ReadTextPanelContent(XmlElement panelContentNode)
        {
            // The nested initializer sets Value on the object the Text property already holds; it
            // does not replace that object.
            TextPanelContent panelContent = new TextPanelContent
            {
                Text = { Value = panelContentNode[Text].InnerText.Replace("\r", "") }
            };
            // Color and OutlineColor are required. Attributes returns null for a missing override
            // attribute and the indexer returns null for a missing element, so either absence
            // throws.
            bool isColorSet = bool.Parse(panelContentNode[Color].Attributes[IsColorSet].Value);
            Color color = panelContentNode[Color].InnerText.HexadecimalToColor();
            panelContent.Color = GetSettable(color, isColorSet);

            bool isOutlineColorSet = bool.Parse(panelContentNode[OutlineColor].Attributes[IsOutlineSet].Value);
            Color outlineColor = panelContentNode[OutlineColor].InnerText.HexadecimalToColor();
            panelContent.OutlineColor = GetSettable(outlineColor, isOutlineColorSet);

            // Defaults to 1 when the element is absent, so text content with no outlineDistance
            // element still loads.
            float outlineDistance = 1;
            if (panelContentNode[OutlineDistance] != null)
            {
                outlineDistance = float.Parse(panelContentNode[OutlineDistance].InnerText);
            }
            // The distance takes its set flag from the outline color's attribute; the override
            // attribute on the outlineDistance element itself is not read.
            panelContent.OutlineDistance = GetSettable(outlineDistance, isOutlineColorSet);

            // Image scaling and image offset are optional. A missing element gives an unset value
            // with a default of 1 or zero, while an element that is present must carry both the
            // flag and text that parses.
            bool isImageScalingSet = false;
            float imageScaling = 1;
            if (panelContentNode[ImageScaling] != null)
            {
                isImageScalingSet = bool.Parse(panelContentNode[ImageScaling].Attributes[IsImageScalingSet].Value);
                imageScaling = float.Parse(panelContentNode[ImageScaling].InnerText);
            }
            panelContent.ImageScaling = GetSettable(imageScaling, isImageScalingSet);

            bool isImageOffsetSet = false;
            Vector2 imageOffset = Vector2.zero;
            if (panelContentNode[ImageOffset] != null)
            {
                isImageOffsetSet = bool.Parse(panelContentNode[ImageOffset].Attributes[IsImageOffsetSet].Value);
                imageOffset = Utils.VectorUtils.Parse(panelContentNode[ImageOffset].InnerText);
            }
            panelContent.ImageOffset = GetSettable(imageOffset, isImageOffsetSet);

            return panelContent;
        }

        private static IPanelContent ReadImagePanelContent(XmlElement panelContentNode)
        {
            ImagePanelContent panelContent = new ImagePanelContent
            {
                Uri = panelContentNode[Uri].InnerText
            };
            // Every image element is required, unlike the optional ones in the text reader; a
            // missing one throws when its attribute or text is read.
            bool isFitModeSet = bool.Parse(panelContentNode[FitMode].Attributes[IsFitModeSet].Value);
            ImageFitMode fitMode = (ImageFitMode)Enum.Parse(typeof(ImageFitMode), panelContentNode[FitMode].InnerText);
            panelContent.FitMode = GetSettable(fitMode, isFitModeSet);

            bool isZoomSet = bool.Parse(panelContentNode[Zoom].Attributes[IsZoomSet].Value);
            float zoom = float.Parse(panelContentNode[Zoom].InnerText);
            panelContent.Zoom = GetSettable(zoom, isZoomSet);

            bool isOffsetSet = bool.Parse(panelContentNode[Offset].Attributes[IsOffsetSet].Value);
            Vector2 offset = Utils.VectorUtils.Parse(panelContentNode[Offset].InnerText);
            panelContent.Offset = GetSettable(offset, isOffsetSet);

            // The mask uri is taken as it stands, including an empty string.
            panelContent.MaskUri = panelContentNode[MaskUri].InnerText;

            bool isTintSet = bool.Parse(panelContentNode[Tint].Attributes[IsTintSet].Value);
            Color tint = panelContentNode[Tint].InnerText.HexadecimalToColor();
            panelContent.Tint = GetSettable(tint, isTintSet);

            return panelContent;
        }

        private static IPanelContent ReadIconPanelContent(XmlElement panelContentNode)
        {
            return new IconPanelContent
            { 
                Icon = CardCreator.Icon.Parse(panelContentNode[Icon].InnerText)
            };
        }

        private static IPanelContent ReadScanCodePanelContent(XmlElement panelContentNode)
        {
            ScanCodePanelContent panelContent = new ScanCodePanelContent
            {
                Data = panelContentNode[Data].InnerText
            };
            bool isColorSet = bool.Parse(panelContentNode[ScanCodeColor].Attributes[IsScanCodeColorSet].Value);
            Color color = panelContentNode[ScanCodeColor].InnerText.HexadecimalToColor();
            panelContent.Color = GetSettable(color, isColorSet);

            return panelContent;
        }

        /// <summary>
        /// The value is assigned only when isSet is true. Otherwise the newly built Settable is
        /// returned untouched and the parsed value is dropped, which is why values written for
        /// unset fields never reach the model.
        /// </summary>
        private static Settable<T> GetSettable<T>(T value, bool isSet)
        {
            Settable<T> settable = new Settable<T>();
            if (isSet)
            {
                settable.Value = value;
            }
            return settable;
        }

        #endregion

        #endregion
    }
}
