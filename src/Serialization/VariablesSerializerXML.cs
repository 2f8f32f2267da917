/*
 * Converts a list of variables to and from XML. The root "variables" element carries the current
 * variables compatibility version, with one "variable" element per entry whose type attribute
 * names the VariableType and whose text is the entry's code. The stream overloads do the work; the
 * XmlDocument overloads wrap them, and ConversionRequired checks a loaded document's version.
 */
using CardCreator.Logic;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace CardCreator.Serialization
{
    public class VariablesSerializerXML
    {
        public static readonly string FileName = "variables";
        public static readonly string FileExtension = "ccv";
        public static readonly string FullFileName = string.Format("{0}.{1}", FileName, FileExtension);
        /// <summary>
        /// RelativeFolder ends in the platform separator, e.g. "data/", so RelativePath joins
        /// without another one into "data/variables.ccv".
        /// </summary>
        public static readonly string RelativeFolder = string.Format("data{0}", Path.DirectorySeparatorChar);
        public static readonly string RelativePath = string.Format("{0}{1}", RelativeFolder, FullFileName);

        public static readonly string CompatibilityVersionTag = "compatibilityVersion";
        public static readonly string Variables = "variables";
        public static readonly string Variable = "variable";
        public static readonly string Type = "type";

        public static void Serialize(List<VariableEntry> variables, Stream stream)
        {
            var writerSettings = new XmlWriterSettings();
            writerSettings.Indent = true;
            writerSettings.NewLineOnAttributes = false;

            using (XmlWriter writer = XmlWriter.Create(stream, writerSettings))
            {
                writer.WriteStartDocument();
                WriteVariables(writer, variables);
                writer.WriteEndDocument();
            }
        }

        /// <summary>
        /// Builds the XML through a MemoryStream. Closing the writer in the stream overload flushes
        /// it without closing the MemoryStream, and Position is reset to 0 so Load reads from the
        /// start.
        /// </summary>
        public static XmlDocument Serialize(List<VariableEntry> variables)
        {
            XmlDocument document = new XmlDocument();

            using (MemoryStream ms = new MemoryStream())
            {
                Serialize(variables, ms);
                ms.Position = 0;
                document.Load(ms);
            }

            return document;
        }

        public static List<VariableEntry> Deserialize(Stream stream)
        {
            XmlDocument document = new XmlDocument();
            document.Load(stream);

            return Deserialize(document);
        }

        public static List<VariableEntry> Deserialize(XmlDocument document)
        {
            return ReadVariables(document.DocumentElement);
        }

        /// <summary>
        /// True when the stored version is below the current one, e.g. stored 1 against current 2;
        /// a missing attribute gives an empty string and int.Parse throws.
        /// </summary>
        public static bool ConversionRequired(XmlDocument document)
        {
            bool conversionRequired = int.Parse(document.DocumentElement.GetAttribute(CompatibilityVersionTag)) < Atto.Core.Get<VersionManager>().LatestOldVariablesVersion;
            return conversionRequired;
        }

        private static void WriteVariables(XmlWriter writer, List<VariableEntry> variables)
        {
            writer.WriteStartElement(Variables);
            writer.WriteAttributeString(CompatibilityVersionTag, Atto.Core.Get<VersionManager>().LatestOldVariablesVersion.ToString());
            for (int i = 0; i < variables.Count; i++)
            {
                WriteVariable(writer, variables[i]);
            }
            writer.WriteEndElement();
        }

        private static void WriteVariable(XmlWriter writer, VariableEntry variableEntry)
        {
            writer.WriteStartElement(Variable);
            writer.WriteAttributeString(Type, variableEntry.Type.ToString());
            // WriteString escapes markup characters, so the code text reads back unchanged through
            // InnerText.
            writer.WriteString(variableEntry.Code);
            writer.WriteEndElement();
        }

        private static List<VariableEntry> ReadVariables(XmlElement variablesNode)
        {
            var variablesList = new List<VariableEntry>();
            for (int i = 0; i < variablesNode.ChildNodes.Count; i++)
            {
                variablesList.Add(ReadVariable(variablesNode.ChildNodes[i] as XmlElement));
            }
            return variablesList;
        }

        /// <summary>
        /// The type is matched case-insensitively: "InlineGraphic" and "Image" both become Image,
        /// and any other name, such as "Text", falls back to Text.
        /// </summary>
        private static VariableEntry ReadVariable(XmlElement variable)
        {
            VariableType type = VariableType.Text;
            // The type attribute must exist; without it the Attributes indexer returns null and
            // reading .Value throws.
            string typeName = variable.Attributes[Type].Value.ToLower();
            if (typeName == "inlinegraphic" || typeName == VariableType.Image.ToString().ToLower())
            {
                type = VariableType.Image;
            }

            string code = variable.InnerText;

            return new VariableEntry(type, code);
        }
    }
}
