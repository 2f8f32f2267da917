/*
 * Writes a list of code replacement entries to an XML stream and reads such a stream back into
 * entries. Serialize emits a root element carrying the current compatibility version, with one
 * child per entry holding its code and its custom replacement text. Deserialize loads the document
 * and rebuilds one entry per child of the root. ConversionRequired lets a caller compare a loaded
 * document's stored version with the latest version from VersionManager before deserializing it.
 */
using System.Collections.Generic;
using System.Xml;
using CardCreator.Logic;
using Atto;
using System.IO;
using Debug = UnityEngine.Debug;

namespace CardCreator.Serialization {
    public static class CodeReplacementSerializerXML
    {
        public static readonly string FileName = "codeReplacement";
        public static readonly string FileExtension = "cccr";
        public static readonly string FullFileName = string.Format("{0}.{1}", FileName, FileExtension);
        public static readonly string RelativeFolder = string.Format("data{0}", Path.DirectorySeparatorChar);
        /// <summary>
        /// With FullFileName "codeReplacement.cccr" and a '/' separator, this resolves to
        /// "data/codeReplacement.cccr".
        /// </summary>
        public static readonly string RelativePath = string.Format("{0}{1}", RelativeFolder, FullFileName);

        /// <summary>
        /// Element and attribute names shared by the writer and the reader, so changing one changes
        /// the file format in both directions.
        /// </summary>
        public static readonly string CompatibilityVersionTag = "compatibilityVersion";
        public static readonly string CodeReplacements = "codeReplacements";
        public static readonly string CodeReplacement = "codeReplacement";
        public static readonly string Code = "code";
        public static readonly string Value = "value";

        public static void Serialize(List<CodeReplacementEntry> customReplacements, Stream stream){
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.NewLineOnAttributes = false;

            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {
                writer.WriteStartDocument();
                WriteCodeReplacements(writer, customReplacements);
                writer.WriteEndDocument();
            }
        }

        public static List<CodeReplacementEntry> Deserialize(Stream stream){
            XmlDocument xmlDocument = new XmlDocument();
            // A null resolver keeps the load from fetching external resources, such as DTDs, that
            // the document references.
            xmlDocument.XmlResolver = null;
            xmlDocument.Load(stream);
            return ReadCodeReplacements(xmlDocument.DocumentElement);
        }

        public static bool ConversionRequired(XmlDocument document){
            var element = document.DocumentElement;
            var revisionAttribute = element.GetAttribute(CompatibilityVersionTag);
            // The attribute must parse as an integer; a stored version of 3 against a latest of 4
            // reports that conversion is needed, while equal values do not.
            return int.Parse(revisionAttribute) < Atto.Core.Get<VersionManager>().LatestOldCodeReplacementVersion;
        }


        private static void WriteCodeReplacements(XmlWriter writer, List<CodeReplacementEntry> customReplacements){
            writer.WriteStartElement(CodeReplacements);
            // The version written is always the latest known, so a freshly saved file never
            // reports that it needs conversion.
            writer.WriteAttributeString(CompatibilityVersionTag, (Atto.Core.Get<VersionManager>().LatestOldCodeReplacementVersion).ToString());

            for (int i = 0; i < customReplacements.Count; i++){
                WriteCodeReplacement(writer, customReplacements[i]);
            }

            writer.WriteEndElement();
        }

        private static void WriteCodeReplacement(XmlWriter writer, CodeReplacementEntry replacementEntry){
            writer.WriteStartElement(CodeReplacement);
            writer.WriteElementString(Code, replacementEntry.Code);
            writer.WriteElementString(Value, replacementEntry.GetCustomReplacement());
            writer.WriteEndElement();
        }

        private static List<CodeReplacementEntry> ReadCodeReplacements(XmlElement codeReplacementsNode){
            List<CodeReplacementEntry> ret = new List<CodeReplacementEntry>();

            for (int i = 0; i < codeReplacementsNode.ChildNodes.Count; i++){
                // Every child node of the root is treated as an entry, so each must be an element
                // containing both code and value children for ReadCodeReplacement to read it.
                ret.Add(ReadCodeReplacement(codeReplacementsNode.ChildNodes[i] as XmlElement));
            }

            return ret;
        }

        private static CodeReplacementEntry ReadCodeReplacement(XmlElement codeReplacement){
            string code = codeReplacement[Code].InnerText;
            string value = codeReplacement[Value].InnerText;
            return new CodeReplacementEntry(code, value);
        }

    }
}
