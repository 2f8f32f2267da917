/*
 * Writes a list of inline graphics to an XML stream and reads it back, keeping each graphic's
 * pixels in a separate PNG named by its id in an images folder under the project root. Serialize
 * opens a root element stamped with VersionManager's latest compatibility version. It writes one
 * child element per graphic and saves each PNG as it goes. Deserialize loads the XML and rebuilds
 * each graphic from its element but leaves the image on disk. ConversionRequired compares the
 * stored version with the latest one, so a caller can tell whether the file is older than the
 * current format.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Atto;
using CardCreator.Logic;
using CardCreator.Utils;
using UnityEngine;

namespace CardCreator.Serialization
{
    public static class InlineGraphicsSerializerXML
    {
        public static readonly string FileName = "inlineGraphics";
        public static readonly string FileExtension = "ccig";
        public static readonly string FullFileName = $"{FileName}.{FileExtension}";
        public static readonly string RelativeFolder = $"data{Path.DirectorySeparatorChar}";
        public static readonly string RelativePath = $"{RelativeFolder}{FullFileName}";
        public static readonly string ImagesRelativeFolder = $"images{Path.DirectorySeparatorChar}";
        public static readonly string CompatibilityVersionTag = "compatibilityVersion";

        private static readonly string InlineGraphics = "inlineGraphics";
        private static readonly string InlineGraphic = "inlineGraphic";
        private static readonly string Id = "id";
        private static readonly string Name = "name";
        private static readonly string Tint = "tint";
        private static readonly string Offset = "offset";
        private static readonly string Scale = "scale";

        public static void Serialize(List<InlineGraphic> inlineGraphics, Stream stream, DirectoryInfo rootFolder)
        {
            XmlWriterSettings settings = new XmlWriterSettings
            {
                Indent = true,
                NewLineOnAttributes = false
            };

            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {
                writer.WriteStartDocument();
                WriteInlineGraphics(writer, inlineGraphics, rootFolder);
                writer.WriteEndDocument();
            }
        }

        public static List<InlineGraphic> Deserialize(Stream stream, DirectoryInfo rootFolder)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(stream);
            return ReadInlineGraphics(doc.DocumentElement, rootFolder);
        }

        public static bool ConversionRequired(XmlDocument document)
        {
            // A missing or non-numeric compatibilityVersion attribute makes int.Parse throw. For
            // example, a stored 2 against a latest value of 3 returns true, and 3 against 3
            // returns false.
            int version = int.Parse(document.DocumentElement.GetAttribute(CompatibilityVersionTag));
            return version < Atto.Core.Get<VersionManager>().LatestOldInlineGraphicsVersion;
        }

        private static void WriteInlineGraphics(XmlWriter writer, List<InlineGraphic> graphicsList, DirectoryInfo rootFolder) 
        {
            writer.WriteStartElement(InlineGraphics);
            writer.WriteAttributeString(CompatibilityVersionTag, Core.Get<VersionManager>().LatestOldInlineGraphicsVersion.ToString());
            // The images folder is concatenated straight after rootFolder.FullName with no
            // separator added, so the root must already end in one. For example, a root of
            // "C:\proj\" gives "C:\proj\images\", and the same rule applies to the PNG paths in
            // WriteInlineGraphic.
            string path = $"{rootFolder.FullName}{ImagesRelativeFolder}";
            if (!Directory.Exists($"{rootFolder.FullName}{ImagesRelativeFolder}"))
            {
                Directory.CreateDirectory(path);
            }

            for (int i = 0; i < graphicsList.Count; i++)
            {
                WriteInlineGraphic(writer, graphicsList[i], rootFolder);
            }
            writer.WriteEndElement();
        }

        private static void WriteInlineGraphic(XmlWriter writer, InlineGraphic graphic, DirectoryInfo rootFolder)
        {
            writer.WriteStartElement(InlineGraphic);
            writer.WriteAttributeString(Id, graphic.Id.ToString());
            writer.WriteElementString(Name, graphic.Name);
            writer.WriteElementString(Tint, graphic.Tint.ToHexadecimal());
            writer.WriteElementString(Offset, graphic.Offset.Serialize());
            writer.WriteElementString(Scale, graphic.Scale.Serialize());
            // Each PNG is written while the XML is still open, so an exception partway through the
            // list leaves the earlier images on disk. The file name is the Guid's default string
            // form, which is the same form ReadInlineGraphic puts into TextureUri.
            File.WriteAllBytes($"{rootFolder.FullName}{ImagesRelativeFolder}{graphic.Id}.png", graphic.Sprite.texture.EncodeToPNG());
            writer.WriteEndElement();
        }

        private static List<InlineGraphic> ReadInlineGraphics(XmlElement graphicsListNode, DirectoryInfo rootFolder)
        {
            List<InlineGraphic> graphics = new List<InlineGraphic>();
            // Every child node must be an inlineGraphic element. A child of any other node type
            // becomes null through the as cast and then fails inside ReadInlineGraphic.
            for (int i = 0; i < graphicsListNode.ChildNodes.Count; i++)
            {
                graphics.Add(ReadInlineGraphic(graphicsListNode.ChildNodes[i] as XmlElement, rootFolder));
            }
            return graphics;
        }

        private static InlineGraphic ReadInlineGraphic(XmlElement inlineGraphicNode, DirectoryInfo rootFolder)
        {
            InlineGraphic graphic = new InlineGraphic();
            // The Guid constructor throws if the id attribute is missing or malformed. Likewise, a
            // missing name, tint, offset or scale element gives a null indexer result and throws.
            graphic.Id = new System.Guid(inlineGraphicNode.GetAttribute(Id));
            graphic.Name = inlineGraphicNode[Name].InnerText;
            graphic.Tint = inlineGraphicNode[Tint].InnerText.HexadecimalToColor();
            graphic.Offset = VectorUtils.Parse(inlineGraphicNode[Offset].InnerText);
            graphic.Scale = VectorUtils.Parse(inlineGraphicNode[Scale].InnerText);
            // No texture is loaded here. The graphic only records a URI built from the %PROJECT%
            // token and its id, so the PNG is read later by whatever resolves that URI.
            graphic.TextureUri = $"%PROJECT%/{graphic.Id}.png";
            return graphic;
        }
    }
}
