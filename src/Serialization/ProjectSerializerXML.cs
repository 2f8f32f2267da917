/*
 * Saves a card project as one zip archive and loads it back. Each part is staged as files in a
 * temporary folder with a fresh Guid name, added to the archive, and the folder is deleted
 * afterwards. Serialize gives each part (formats, collection, variables, inline graphics, code
 * replacements, panel materials, info) to its own serializer and stores the result at a fixed
 * archive path. Deserialize extracts every entry and reads the same paths back. GetVersionInfo and
 * GetProjectVersion read only the info file, and ProjectVersionInfo compares its version numbers
 * with VersionManager to flag parts needing upgrade.
 */
using CardCreator.Logic;
using CardCreator.Models;
using Ionic.Zip;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

namespace CardCreator.Serialization
{
    public static class ProjectSerializerXML
    {
        /// <summary>
        /// Name and extension of the info file, which sits at the archive root as
        /// "projectInfo.cci". The entry-name lookups in GetVersionInfo and GetProjectVersion
        /// compare against exactly this combined string.
        /// </summary>
        public static readonly string InfoFileName = "projectInfo";
        public static readonly string InfoFileExtension = "cci";

        /// <summary>
        /// Attribute on the info root element that holds the project-level compatibility version,
        /// read back by GetVersionInfo and GetProjectVersion.
        /// </summary>
        public static readonly string CompatibilityVersionTag = "compatibilityVersion";

        /// <summary>
        /// Element names in the info XML: root "info", a child "id" with the Guid text, and a
        /// "fonts" element holding one "font" element per font name.
        /// </summary>
        public static readonly string Info = "info";
        public static readonly string Id = "id";
        public static readonly string Fonts = "fonts";
        public static readonly string Font = "font";

        /// <summary>
        /// Child elements of the info root, each holding one part's version as integer text;
        /// GetVersionInfo parses every one of them, so a file missing any of them cannot be read
        /// there.
        /// </summary>
        public static readonly string FormatVersion = "formatVersion";
        public static readonly string CollectionVersion = "collectionVersion";
        public static readonly string VariablesVersion = "variablesVersion";
        public static readonly string CodeReplacementVersion = "codeReplacementVersion";
        public static readonly string InlineGraphicsVersion = "inlineGraphicsVersion";
        public static readonly string PanelMaterialVersion = "panelMaterialVersion";

        /// <summary>
        /// Every list argument is iterated or passed on, so each must be non-null. The staging
        /// folder is created in the directory of savePath, e.g. "/p/deck.zip" stages into
        /// "/p/&lt;new guid&gt;". That folder is deleted in finally whether saving succeeds or
        /// throws.
        /// </summary>
        public static void Serialize(Guid id, List<string> fonts, List<CardFormat> formats, CardCollection collection, List<VariableEntry> variables, List<InlineGraphic> inlineGraphics, List<CodeReplacementEntry> codeReplacements, List<PanelMaterial> panelMaterials, string savePath)
        {
            using (ZipFile zip = new ZipFile())
            {
                string tempFolderPath = new FileInfo(savePath).Directory.FullName + Path.DirectorySeparatorChar + Guid.NewGuid();

                DirectoryInfo temp = Directory.CreateDirectory(tempFolderPath);

                try
                {
                    // Each helper writes its part into the staging folder and registers the
                    // resulting file or folder with the zip under its archive path; nothing is
                    // written to savePath until Save.
                    SerializeFormats(formats, zip, temp);
                    SerializeCollection(collection, zip, temp);
                    SerializeVariables(variables, zip, temp);
                    SerializeInlineGraphics(inlineGraphics, zip, temp);
                    SerializeCodeReplacements(codeReplacements, zip, temp);
                    SerializePanelMaterials(panelMaterials, zip, temp);
                    SerializeInfo(id, fonts, zip, temp);

                    // DotNetZip reads the registered files from disk only when Save runs, so the
                    // staging folder must still exist here and is removed only afterwards in
                    // finally.
                    zip.Save(savePath);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    // Recursive delete removes every staged file and subfolder along with the
                    // folder itself.
                    Directory.Delete(temp.FullName, true);
                }
            }
        }

        /// <summary>
        /// Writes one file per format, named by the format's Id with FormatExtension, and stores it
        /// under RelativeFolder in the archive. No separator is inserted between the folder and the
        /// Id, so RelativeFolder must carry its own trailing separator for the file to land inside
        /// that folder.
        /// </summary>
        private static void SerializeFormats(List<CardFormat> formats, ZipFile zip, DirectoryInfo tempDir)
        {
            string formatsFolder = string.Format("{0}{1}{2}", tempDir.FullName, Path.DirectorySeparatorChar, FormatSerializerXML.RelativeFolder);

            // File.Create does not create missing directories, so the folder is made first.
            if (!Directory.Exists(formatsFolder))
            {
                Directory.CreateDirectory(formatsFolder);
            }

            for (int i = 0; i < formats.Count; i++)
            {
                string formatPath = string.Format("{0}{1}.{2}", formatsFolder, formats[i].Id, FormatSerializerXML.FormatExtension);

                using (FileStream fs = File.Create(formatPath))
                {
                    // The format is written while the stream is open; the zip only records the
                    // path here and reads the content at Save, after this using block has flushed
                    // and closed the file.
                    FormatSerializerXML.Serialize(formats[i], fs);
                    zip.AddFile(formatPath, FormatSerializerXML.RelativeFolder);
                }
            }
        }

        /// <summary>
        /// The collection file is added with an empty archive directory, placing it at the root
        /// beside the info file, where DeserializeCollection looks for it.
        /// </summary>
        private static void SerializeCollection(CardCollection collection, ZipFile zip, DirectoryInfo tempDir)
        {
            string collectionPath = string.Format("{0}{1}{2}.{3}", tempDir.FullName, Path.DirectorySeparatorChar, CollectionSerializerXML.CollectionFileName, CollectionSerializerXML.CollectionExtension);

            using (FileStream fs = File.Create(collectionPath))
            {
                CollectionSerializerXML.Serialize(collection, fs);
                zip.AddFile(collectionPath, "");
            }
        }

        private static void SerializeVariables(List<VariableEntry> variables, ZipFile zip, DirectoryInfo tempDir)
        {
            // RelativeFolder already ends in a separator, so the path joins without another one,
            // e.g. "<temp>/data/variables.ccv".
            string variablesPath = string.Format("{0}{1}{2}{3}.{4}", tempDir.FullName, Path.DirectorySeparatorChar, VariablesSerializerXML.RelativeFolder, VariablesSerializerXML.FileName, VariablesSerializerXML.FileExtension);

            string variablesFolder = string.Format("{0}{1}{2}", tempDir.FullName, Path.DirectorySeparatorChar, VariablesSerializerXML.RelativeFolder);
            // File.Open with FileMode.Create creates or truncates the file but not its directory,
            // so the folder is ensured first.
            if (!Directory.Exists(variablesFolder))
            {
                Directory.CreateDirectory(variablesFolder);
            }

            using (FileStream fs = File.Open(variablesPath, FileMode.Create))
            {
                VariablesSerializerXML.Serialize(variables, fs);
                zip.AddFile(variablesPath, VariablesSerializerXML.RelativeFolder);
            }
        }

        /// <summary>
        /// Stages the inline-graphics XML plus the image files its serializer writes. The
        /// serializer is given the folder itself so it can place images in the ImagesRelativeFolder
        /// subfolder next to the XML.
        /// </summary>
        private static void SerializeInlineGraphics(List<InlineGraphic> inlineGraphics, ZipFile zip, DirectoryInfo tempDir)
        {
            string inlineGraphicsPath = string.Format("{0}{1}{2}{3}.{4}", tempDir.FullName, Path.DirectorySeparatorChar, InlineGraphicsSerializerXML.RelativeFolder, InlineGraphicsSerializerXML.FileName, InlineGraphicsSerializerXML.FileExtension);

            string inlineGraphicsFolder = string.Format("{0}{1}{2}", tempDir.FullName, Path.DirectorySeparatorChar, InlineGraphicsSerializerXML.RelativeFolder);
            if (!Directory.Exists(inlineGraphicsFolder))
            {
                Directory.CreateDirectory(inlineGraphicsFolder);
            }

            using (FileStream fs = File.Open(inlineGraphicsPath, FileMode.Create))
            {
                // The serializer must finish writing the images before the directory listing
                // below, since only files present at that moment are added.
                InlineGraphicsSerializerXML.Serialize(inlineGraphics, fs, new DirectoryInfo(inlineGraphicsFolder));

                zip.AddFile(inlineGraphicsPath, InlineGraphicsSerializerXML.RelativeFolder);

                DirectoryInfo imagesDir = new DirectoryInfo(string.Format("{0}{1}{2}{3}", tempDir.FullName, Path.DirectorySeparatorChar, InlineGraphicsSerializerXML.RelativeFolder, InlineGraphicsSerializerXML.ImagesRelativeFolder));
                // GetFiles throws if the images folder does not exist after serialization, and it
                // lists only files directly in that folder, so nested subfolders are not archived.
                FileInfo[] files = imagesDir.GetFiles();

                // Archive folder for the images is the two relative folders joined, mirroring
                // their location in the staging folder so extraction restores the same layout.
                string zipFolder = string.Format("{0}{1}", InlineGraphicsSerializerXML.RelativeFolder, InlineGraphicsSerializerXML.ImagesRelativeFolder);

                for (int i = 0; i < files.Length; i++)
                {
                    zip.AddFile(files[i].FullName, zipFolder);
                }
            }
        }

        /// <summary>
        /// Same staging pattern as variables: ensure the folder, write the XML through a stream,
        /// register the file under RelativeFolder.
        /// </summary>
        private static void SerializeCodeReplacements(List<CodeReplacementEntry> customReplacements, ZipFile zip, DirectoryInfo tempDir)
        {
            string replacementsPath = string.Format("{0}{1}{2}{3}.{4}", tempDir.FullName, Path.DirectorySeparatorChar, CodeReplacementSerializerXML.RelativeFolder, CodeReplacementSerializerXML.FileName, CodeReplacementSerializerXML.FileExtension);

            string replacementsFolder = string.Format("{0}{1}{2}", tempDir.FullName, Path.DirectorySeparatorChar, CodeReplacementSerializerXML.RelativeFolder);
            if (!Directory.Exists(replacementsFolder))
            {
                Directory.CreateDirectory(replacementsFolder);
            }

            using (FileStream fs = File.Open(replacementsPath, FileMode.Create))
            {
                CodeReplacementSerializerXML.Serialize(customReplacements, fs);
                zip.AddFile(replacementsPath, CodeReplacementSerializerXML.RelativeFolder);
            }
        }

        /// <summary>
        /// The panel material serializer writes straight into a folder rather than a stream, and
        /// the whole folder is then added with AddDirectory, which takes every file inside it under
        /// RelativeFolder.
        /// </summary>
        private static void SerializePanelMaterials(List<PanelMaterial> panelMaterials, ZipFile zip, DirectoryInfo tempDir)
        {
            string panelMaterialsFolder = string.Format("{0}{1}{2}", tempDir.FullName, Path.DirectorySeparatorChar, PanelMaterialSerializerXML.RelativeFolder);

            if (!Directory.Exists(panelMaterialsFolder))
            {
                Directory.CreateDirectory(panelMaterialsFolder);
            }

            DirectoryInfo panelMaterialsFolderInfo = new DirectoryInfo(panelMaterialsFolder);

            PanelMaterialSerializerXML.Serialize(panelMaterials, panelMaterialsFolderInfo);

            zip.AddDirectory(panelMaterialsFolder, PanelMaterialSerializerXML.RelativeFolder);
        }

        /// <summary>
        /// Writes the info XML to the root of the staging folder with indented elements and
        /// attributes kept on their element's line.
        /// </summary>
        private static void SerializeInfo(Guid id, List<string> fonts, ZipFile zip, DirectoryInfo tempDir)
        {
            string infoPath = string.Format("{0}{1}{2}.{3}", tempDir.FullName, Path.DirectorySeparatorChar, InfoFileName, InfoFileExtension);

            using (FileStream fs = File.Create(infoPath))
            {
                var writerSettings = new XmlWriterSettings();
                writerSettings.Indent = true;
                writerSettings.NewLineOnAttributes = false;

                using (XmlWriter writer = XmlWriter.Create(fs, writerSettings))
                {
                    writer.WriteStartDocument();

                    WriteInfo(id, fonts, writer);

                    writer.WriteEndDocument();
                    // Registered while the writer is still open; the content is flushed when the
                    // writer and stream close at the end of these using blocks, well before Save
                    // reads it.
                    zip.AddFile(infoPath, "");
                }
            }
        }

        /// <summary>
        /// Produces &lt;info compatibilityVersion="n"&gt;&lt;id/&gt;, one element per part version,
        /// then &lt;fonts&gt;, in that order.
        /// </summary>
        private static void WriteInfo(Guid id, List<string> fonts, XmlWriter writer)
        {
            var versionManager = Atto.Core.Get<VersionManager>();
            writer.WriteStartElement(Info);
            // The attribute has to be written right after WriteStartElement and before any child
            // element, otherwise XmlWriter throws InvalidOperationException.
            WriteProjectVersion(writer);
            writer.WriteElementString(Id, id.ToString());
            // Every version written is the VersionManager's current value, not the version the
            // parts were loaded with, so a saved info file always states the current versions.
            writer.WriteElementString(FormatVersion, versionManager.LatestOldFormatVersion.ToString());
            writer.WriteElementString(CollectionVersion, versionManager.LatestOldCollectionVersion.ToString());
            writer.WriteElementString(VariablesVersion, versionManager.LatestOldVariablesVersion.ToString());
            writer.WriteElementString(CodeReplacementVersion, versionManager.LatestOldCodeReplacementVersion.ToString());
            writer.WriteElementString(InlineGraphicsVersion, versionManager.LatestOldInlineGraphicsVersion.ToString());
            writer.WriteElementString(PanelMaterialVersion, versionManager.LatestOldPanelMaterialVersion.ToString());
            WriteFonts(fonts, writer);
            writer.WriteEndElement();
        }

        private static void WriteProjectVersion(XmlWriter writer)
        {
            int version = Atto.Core.Get<VersionManager>().LatestOldProjectVersion;

            writer.WriteAttributeString(CompatibilityVersionTag, version.ToString());
        }

        /// <summary>
        /// An empty font list still writes an empty fonts element.
        /// </summary>
        private static void WriteFonts(List<string> fonts, XmlWriter writer)
        {
            writer.WriteStartElement(Fonts);
            for (int i = 0; i < fonts.Count; i++)
            {
                writer.WriteElementString(Font, fonts[i]);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Extracts the archive at filePath into a Guid-named folder beside it, reads the info
        /// first and then each part, and deletes the folder in finally. Every reader runs inside
        /// the try, so all files still exist while they are read.
        /// </summary>
        public static DeserializedProject Deserialize(string filePath)
        {
            List<CardFormat> formats;
            CardCollection collection;
            List<VariableEntry> variables;
            List<InlineGraphic> inlineGraphics;
            List<CodeReplacementEntry> customReplacements;
            List<PanelMaterial> panelMaterials;
            ProjectInfo projectInfo;

            using (ZipFile zip = ZipFile.Read(filePath))
            {
                string tempFolderPath = new FileInfo(filePath).Directory.FullName + Path.DirectorySeparatorChar + Guid.NewGuid();

                DirectoryInfo temp = Directory.CreateDirectory(tempFolderPath);

                try
                {
                    // Each entry goes through ExtractEntry, which throws before extracting any
                    // entry whose path resolves outside the temporary folder.
                    foreach (ZipEntry entry in zip)
                    {
                        ExtractEntry(entry, temp);
                    }
                    projectInfo = DeserializeInfo(temp);
                    // Creation date and version are not read from the archive; they are
                    // overwritten with the current time and the running application's version.
                    projectInfo.CreationDate = DateTime.Now;
                    projectInfo.CreationVersion = Application.version;
                    // Formats and panel materials return empty lists when their folders are
                    // missing, while the collection, variables, inline graphics and code
                    // replacements are opened at fixed paths with File.OpenRead, which throws
                    // FileNotFoundException if the file is absent.
                    formats = DeserializeFormats(temp);
                    collection = DeserializeCollection(temp);
                    variables = DeserializeVariables(temp);
                    inlineGraphics = DeserializeInlineGraphics(temp);
                    customReplacements = DeserializeCodeReplacements(temp);
                    panelMaterials = DeserializePanelMaterials(temp);
                }
                catch (Exception ex)
                {
                    // The exception is logged to the Unity console before being rethrown; the
                    // finally block still deletes the temporary folder.
                    Debug.LogException(ex);
                    throw ex;
                }
                finally
                {
                    Directory.Delete(temp.FullName, true);
                }
            }

            // Workspace settings are not stored in the archive, so a loaded project always
            // receives a fresh default instance.
            WorkspaceSettings workspaceSettings = new WorkspaceSettings();

            return new DeserializedProject(formats, collection, variables, inlineGraphics, customReplacements, panelMaterials, projectInfo, workspaceSettings);
        }

        /// <summary>
        /// Extracts every entry of an already opened archive into a folder under
        /// Application.temporaryCachePath and returns only the info read from it. The ZipFile
        /// belongs to the caller and is not disposed here.
        /// </summary>
        public static ProjectInfo GetInfo(ZipFile file)
        {
            string tempFolderPath = new DirectoryInfo(Application.temporaryCachePath).FullName + Path.DirectorySeparatorChar + Guid.NewGuid();

            DirectoryInfo temp = Directory.CreateDirectory(tempFolderPath);

            ProjectInfo projectInfo;

            try
            {
                foreach (ZipEntry entry in file)
                {
                    ExtractEntry(entry, temp);
                }
                projectInfo = DeserializeInfo(temp);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                Directory.Delete(temp.FullName, true);
            }

            return projectInfo;
        }

        /// <summary>
        /// Extracts one entry into targetDir after checking that its resolved path stays under that
        /// folder.
        /// </summary>
        private static void ExtractEntry(ZipEntry entry, DirectoryInfo targetDir)
        {
            string basePath = Path.GetFullPath(targetDir.FullName);
            // A trailing separator keeps the prefix check from matching a sibling folder: base
            // "/t/abc/" does not match "/t/abcd/x", while "/t/abc" would.
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }

            // GetFullPath collapses ".." segments, e.g. base "/t/abc/" with entry "../x" resolves
            // to "/t/x", fails the ordinal prefix check and throws IOException.
            string entryPath = Path.GetFullPath(Path.Combine(basePath, entry.FileName));
            if (!entryPath.StartsWith(basePath, StringComparison.Ordinal))
            {
                throw new IOException(string.Format("Archive entry '{0}' is outside the extraction folder.", entry.FileName));
            }

            // Files already present at the target are replaced without prompting.
            entry.Extract(targetDir.FullName, ExtractExistingFileAction.OverwriteSilently);
        }

        /// <summary>
        /// Reads every file with FormatExtension from the formats folder; a missing folder yields
        /// an empty list. The order is whatever GetFiles returns, not the order used when saving.
        /// </summary>
        private static List<CardFormat> DeserializeFormats(DirectoryInfo tempDir)
        {
            List<CardFormat> formats = new List<CardFormat>();

            DirectoryInfo formatDir = new DirectoryInfo(string.Format("{0}{1}{2}", tempDir.FullName, Path.DirectorySeparatorChar, FormatSerializerXML.RelativeFolder));
            if (formatDir.Exists)
            {
                FileInfo[] formatFiles = formatDir.GetFiles(string.Format("*.{0}", FormatSerializerXML.FormatExtension));
                for (int i = 0; i < formatFiles.Length; i++)
                {
                    using (FileStream fs = File.OpenRead(formatFiles[i].FullName))
                    {
                        formats.Add(FormatSerializerXML.Deserialize(fs));
                    }
                }
            }

            return formats;
        }

        /// <summary>
        /// Reads the collection from the archive root; File.OpenRead throws if the file is absent.
        /// </summary>
        private static CardCollection DeserializeCollection(DirectoryInfo tempDir)
        {
            CardCollection collection;
            string collectionPath = string.Format("{0}{1}{2}.{3}", tempDir.FullName, Path.DirectorySeparatorChar, CollectionSerializerXML.CollectionFileName, CollectionSerializerXML.CollectionExtension);
            using (FileStream fs = File.OpenRead(collectionPath))
            {
                collection = CollectionSerializerXML.Deserialize(fs);
            }
            return collection;
        }

        private static List<VariableEntry> DeserializeVariables(DirectoryInfo tempDir)
        {
            List<VariableEntry> variables;
            string variablesPath = string.Format("{0}{1}{2}{3}.{4}", tempDir.FullName, Path.DirectorySeparatorChar, VariablesSerializerXML.RelativeFolder, VariablesSerializerXML.FileName, VariablesSerializerXML.FileExtension);
            using (FileStream fs = File.OpenRead(variablesPath))
            {
                variables = VariablesSerializerXML.Deserialize(fs);
            }
            return variables;
        }

        /// <summary>
        /// The folder is passed along with the XML stream so the serializer can resolve image files
        /// from the extracted images subfolder before the temporary folder is deleted.
        /// </summary>
        private static List<InlineGraphic> DeserializeInlineGraphics(DirectoryInfo tempDir)
        {
            List<InlineGraphic> inlineGraphics;
            string inlineGraphicsPath = string.Format("{0}{1}{2}{3}.{4}", tempDir.FullName, Path.DirectorySeparatorChar, InlineGraphicsSerializerXML.RelativeFolder, InlineGraphicsSerializerXML.FileName, InlineGraphicsSerializerXML.FileExtension);
            using (FileStream fs = File.OpenRead(inlineGraphicsPath))
            {
                string inlineGraphicsFolder = string.Format("{0}{1}{2}", tempDir.FullName, Path.DirectorySeparatorChar, InlineGraphicsSerializerXML.RelativeFolder);
                inlineGraphics = InlineGraphicsSerializerXML.Deserialize(fs, new DirectoryInfo(inlineGraphicsFolder));
            }
            return inlineGraphics;
        }

        private static List<CodeReplacementEntry> DeserializeCodeReplacements(DirectoryInfo tempDir)
        {
            List<CodeReplacementEntry> customReplacements;
            string replacementsPath = string.Format("{0}{1}{2}{3}.{4}", tempDir.FullName, Path.DirectorySeparatorChar, CodeReplacementSerializerXML.RelativeFolder, CodeReplacementSerializerXML.FileName, CodeReplacementSerializerXML.FileExtension);
            using (FileStream fs = File.OpenRead(replacementsPath))
            {
                customReplacements = CodeReplacementSerializerXML.Deserialize(fs);
            }
            return customReplacements;
        }

        /// <summary>
        /// The panel material serializer reads a whole folder; if the archive has no such folder
        /// the result is an empty list instead of an error.
        /// </summary>
        private static List<PanelMaterial> DeserializePanelMaterials(DirectoryInfo tempDir)
        {
            List<PanelMaterial> panelMaterials;

            DirectoryInfo panelMaterialDir = new DirectoryInfo(string.Format("{0}{1}{2}", tempDir.FullName, Path.DirectorySeparatorChar, PanelMaterialSerializerXML.RelativeFolder));
            if (panelMaterialDir.Exists)
            {
                panelMaterials = PanelMaterialSerializerXML.Deserialize(panelMaterialDir);
            }
            else
            {
                panelMaterials = new List<PanelMaterial>();
            }

            return panelMaterials;
        }

        /// <summary>
        /// Loads the root-level info file and builds the ProjectInfo from its root element.
        /// </summary>
        private static ProjectInfo DeserializeInfo(DirectoryInfo tempDir)
        {
            ProjectInfo projectInfo;
            string infoPath = string.Format("{0}{1}{2}.{3}", tempDir.FullName, Path.DirectorySeparatorChar, InfoFileName, InfoFileExtension);
            using (FileStream fs = File.OpenRead(infoPath))
            {
                XmlDocument document = new XmlDocument();
                document.Load(fs);
                projectInfo = ReadInfo(document.DocumentElement);
            }
            return projectInfo;
        }

        /// <summary>
        /// Only the id is read here. The indexer returns the first child element named "id" or
        /// null, so a missing element throws NullReferenceException, and non-Guid text makes
        /// Guid.Parse throw FormatException.
        /// </summary>
        private static ProjectInfo ReadInfo(XmlElement infoNode)
        {
            return new ProjectInfo(Guid.Parse(infoNode[Id].InnerText));
        }

        /// <summary>
        /// Collects the InnerText of every child node of the fonts element, in document order.
        /// </summary>
        private static List<string> ReadFonts(XmlElement fontsNode)
        {
            var fonts = new List<string>();
            for (int i = 0; i < fontsNode.ChildNodes.Count; i++)
            {
                fonts.Add(fontsNode.ChildNodes[i].InnerText);
            }
            return fonts;
        }

        /// <summary>
        /// Reads only the info entry of the archive at filePath, extracting it into a Guid-named
        /// folder beside the archive, and returns all stored version numbers.
        /// </summary>
        public static ProjectVersionInfo GetVersionInfo(string filePath)
        {
            ProjectVersionInfo version;

            using (ZipFile zip = ZipFile.Read(filePath))
            {
                string tempFolderPath = new FileInfo(filePath).Directory.FullName + Path.DirectorySeparatorChar + Guid.NewGuid();

                DirectoryInfo temp = Directory.CreateDirectory(tempFolderPath);

                try
                {
                    string infoFileName = string.Format("{0}.{1}", InfoFileName, InfoFileExtension);

                    ZipEntry infoEntry = null;
                    var zipEntryEnumerator = zip.Entries.GetEnumerator();

                    // The scan stops at the first entry whose archive name equals
                    // "projectInfo.cci" exactly; entries stored in folders carry a path prefix and
                    // never match.
                    while (infoEntry == null && zipEntryEnumerator.MoveNext())
                    {
                        if (zipEntryEnumerator.Current.FileName == infoFileName)
                        {
                            infoEntry = zipEntryEnumerator.Current;
                        }
                    }

                    // Only the info entry is extracted, so the rest of the archive is never
                    // written to disk here.
                    infoEntry.Extract(temp.FullName, ExtractExistingFileAction.OverwriteSilently);

                    string infoPath = string.Format("{0}{1}{2}.{3}", temp.FullName, Path.DirectorySeparatorChar, InfoFileName, InfoFileExtension);
                    using (FileStream fs = File.OpenRead(infoPath))
                    {
                        XmlDocument document = new XmlDocument();
                        document.Load(fs);
                        XmlElement root = document.DocumentElement;

                        // GetAttribute returns an empty string when the attribute is missing,
                        // which makes int.Parse throw FormatException.
                        int projectVersion = int.Parse(root.GetAttribute(CompatibilityVersionTag));
                        // Each version element must be present and hold integer text, or reading
                        // fails with NullReferenceException or FormatException.
                        int formatVersion = int.Parse(root[FormatVersion].InnerText);
                        int collectionVersion = int.Parse(root[CollectionVersion].InnerText);
                        int variablesVersion = int.Parse(root[VariablesVersion].InnerText);
                        int codeReplacementVersion = int.Parse(root[CodeReplacementVersion].InnerText);
                        int inlineGraphicsVersion = int.Parse(root[InlineGraphicsVersion].InnerText);
                        int panelMaterialVersion = int.Parse(root[PanelMaterialVersion].InnerText);

                        version = new ProjectVersionInfo(projectVersion, formatVersion, collectionVersion, variablesVersion, codeReplacementVersion, inlineGraphicsVersion, panelMaterialVersion);
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    Directory.Delete(temp.FullName, true);
                }
            }

            return version;
        }

        /// <summary>
        /// Returns only the compatibility attribute of the info file from an already opened
        /// archive, staging it under Application.temporaryCachePath. The caller keeps ownership of
        /// the ZipFile.
        /// </summary>
        public static int GetProjectVersion(ZipFile zipFile)
        {
            string tempFolderPath = new DirectoryInfo(Application.temporaryCachePath).FullName + Path.DirectorySeparatorChar + Guid.NewGuid();
            DirectoryInfo temp = Directory.CreateDirectory(tempFolderPath);
            string filePath = string.Format("{0}{1}{2}.{3}", temp.FullName, Path.DirectorySeparatorChar, InfoFileName, InfoFileExtension);

            int projectVersion;
            try
            {
                var zipEntryEnumerator = zipFile.Entries.GetEnumerator();
                bool found = false;
                string infoFileName = string.Format("{0}.{1}", InfoFileName, InfoFileExtension);
                // Extraction happens inside the scan, and found stops it after the first
                // root-level entry named "projectInfo.cci".
                while (!found && zipEntryEnumerator.MoveNext())
                {
                    if (zipEntryEnumerator.Current.FileName == infoFileName)
                    {
                        zipEntryEnumerator.Current.Extract(temp.FullName, ExtractExistingFileAction.OverwriteSilently);
                        found = true;
                    }
                }

                // If no info entry was found nothing was extracted, so File.OpenRead throws
                // FileNotFoundException; the finally block still removes the folder.
                using (FileStream fs = File.OpenRead(filePath))
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(fs);
                    projectVersion = int.Parse(document.DocumentElement.GetAttribute(CompatibilityVersionTag));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                Directory.Delete(temp.FullName, true);
            }

            return projectVersion;
        }
    }

    /// <summary>
    /// Holds the version numbers read from a project's info file and reports, per part, whether the
    /// stored version is older than the VersionManager's current one.
    /// </summary>
    public class ProjectVersionInfo
    {
        /// <summary>
        /// Resolved once in the constructor; every upgrade flag reads its current value from this
        /// instance when evaluated.
        /// </summary>
        private VersionManager versionManager;

        public int ProjectVersion { get; private set; }
        public int FormatVersion { get; private set; }
        public int CollectionVersion { get; private set; }
        public int VariablesVersion { get; private set; }
        public int CodeReplacementVersion { get; private set; }
        public int InlineGraphicsVersion { get; private set; }
        public int PanelMaterialVersion { get; private set; }

        /// <summary>
        /// True only when the stored version is strictly lower, e.g. stored 2 with current 3 gives
        /// true, while equal or higher stored values give false.
        /// </summary>
        public bool ProjectNeedsToUpgrade { get { return ProjectVersion < versionManager.LatestOldProjectVersion; } }

        /// <summary>
        /// Each per-part flag applies the same strict less-than rule to its own stored and current
        /// version pair.
        /// </summary>
        public bool FormatsNeedToUpgrade { get { return FormatVersion < versionManager.LatestOldFormatVersion; } }
        public bool CollectionNeedsToUpgrade { get { return CollectionVersion < versionManager.LatestOldCollectionVersion; } }
        public bool VariablesNeedsToUpgrade { get { return VariablesVersion < versionManager.LatestOldVariablesVersion; } }
        public bool CodeReplacementNeedsToUpgrade { get { return CodeReplacementVersion < versionManager.LatestOldCodeReplacementVersion; } }
        public bool InlineGraphicsNeedsToUpgrade { get { return InlineGraphicsVersion < versionManager.LatestOldInlineGraphicsVersion; } }
        public bool PanelMaterialNeedsToUpgrade { get { return PanelMaterialVersion < versionManager.LatestOldPanelMaterialVersion; } }

        public ProjectVersionInfo(int projectVersion, int formatVersion, int collectionVersion, int variablesVersion, int codeReplacementVersion, int inlineGraphicsVersion, int panelMaterialVersion)
        {
            versionManager = Atto.Core.Get<VersionManager>();

            ProjectVersion = projectVersion;
            FormatVersion = formatVersion;
            CollectionVersion = collectionVersion;
            VariablesVersion = variablesVersion;
            CodeReplacementVersion = codeReplacementVersion;
            InlineGraphicsVersion = inlineGraphicsVersion;
            PanelMaterialVersion = panelMaterialVersion;
        }
    }
}
