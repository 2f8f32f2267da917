/*
 * Saves each panel material as its own folder under a root folder and loads materials back by
 * treating every subdirectory of that root as one material. Each folder holds a material.ccm XML
 * file (name, order, tint, selector and image entries) and an images subfolder with one PNG per
 * image. Writing goes WritePanelMaterial, then WritePanelMaterialFile, WritePanelMaterialImages
 * and each entry, and finally the PNG files. Reading goes ReadPanelMaterial, then
 * ReadMaterialImages, which rebuilds each sprite from its PNG and borders and registers it on the
 * material under its stored id. ConversionRequired reads the compatibility version from one
 * material file so it can be compared with VersionManager's latest.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Atto;
using CardCreator.Logic;
using CardCreator.Models;
using CardCreator.Utils;
using UnityEngine;

namespace CardCreator.Serialization
{
    public static class PanelMaterialSerializerXML
    {
        public static readonly string PanelMaterialFileName = "material";
        public static readonly string PanelMaterialExtension = "ccm";
        public static readonly string RelativeFolder = $"panelMaterials{Path.DirectorySeparatorChar}";
        public static readonly string ImagesRelativeFolder = $"images{Path.DirectorySeparatorChar}";
        public static readonly string CompatibilityVersionTag = "compatibilityVersion";

        private static readonly string PanelMaterial = "panelMaterial";
        private static readonly string Name = "name";
        private static readonly string Order = "order";
        private static readonly string Tint = "tint";
        private static readonly string Editable = "editable";
        private static readonly string Selector = "selector";
        private static readonly string Images = "images";
        private static readonly string Image = "image";
        private static readonly string Id = "id";
        private static readonly string ImageName = "name";
        private static readonly string Borders = "borders";
        private static readonly string MaterialPadding = "padding";

        public static void Serialize(List<CardCreator.Models.PanelMaterial> materials, DirectoryInfo rootFolder)
        {
            // Materials are written in list order. Two materials with the same name map to the
            // same folder, so the later one's material file replaces the earlier one's.
            for (int i = 0; i < materials.Count; i++)
            {
                WritePanelMaterial(materials[i], rootFolder);
            }
        }

        public static List<CardCreator.Models.PanelMaterial> Deserialize(DirectoryInfo rootFolder)
        {
            List<CardCreator.Models.PanelMaterial> list = new List<CardCreator.Models.PanelMaterial>();
            // Every subdirectory is read as a material, so a folder without material.ccm makes
            // File.OpenRead throw and ends the whole load. The list follows the order
            // GetDirectories returns, which is not guaranteed to be sorted.
            var directories = rootFolder.GetDirectories();
            for(int i = 0; i < directories.Length; i++)
            {
                list.Add(ReadPanelMaterial(directories[i]));
            }
            return list;
        }

        /// <summary>
        /// Here rootFolder is a single material's folder, not the folder that holds all materials.
        /// For example, "C:\proj\panelMaterials\Stone" gives
        /// "C:\proj\panelMaterials\Stone\material.ccm". A missing or non-numeric version attribute
        /// makes int.Parse throw.
        /// </summary>
        public static bool ConversionRequired(DirectoryInfo rootFolder)
        {
            string path = $"{rootFolder.FullName}{Path.DirectorySeparatorChar}{PanelMaterialFileName}.{PanelMaterialExtension}";
            using (FileStream stream = File.Open(path, FileMode.Open))
            {
                XmlDocument document = new XmlDocument();
                document.Load(stream);
                int version = int.Parse(document.DocumentElement.GetAttribute(CompatibilityVersionTag));
                return version < Atto.Core.Get<VersionManager>().LatestOldPanelMaterialVersion;
            }
        }

        private static void WritePanelMaterial(CardCreator.Models.PanelMaterial material, DirectoryInfo rootFolder)
        {
            // The material name is used directly as the folder name. For example, a root of "X"
            // and a name of "Stone" give "X\Stone", with images in "X\Stone\images\".
            // CreateDirectory returns an existing folder rather than failing, and File.Create
            // truncates an existing material file.
            string path = $"{rootFolder.FullName}{Path.DirectorySeparatorChar}{material.Name}";
            DirectoryInfo materialDirectory = Directory.CreateDirectory(path);
            DirectoryInfo imagesDirectory = Directory.CreateDirectory($"{path}{Path.DirectorySeparatorChar}{ImagesRelativeFolder}");

            using (FileStream file = File.Create($"{materialDirectory.FullName}{Path.DirectorySeparatorChar}{PanelMaterialFileName}.{PanelMaterialExtension}"))
            {
                XmlWriterSettings settings = new XmlWriterSettings
                {
                    Indent = true,
                    NewLineOnAttributes = false
                };

                using(XmlWriter writer = XmlWriter.Create(file, settings))
                {
                    writer.WriteStartDocument();
                    WritePanelMaterialFile(writer, material);
                    writer.WriteEndDocument();
                }
            }

            // The images are written only after the XML writer and file are disposed. An exception
            // while encoding a PNG therefore leaves a complete material file next to a partial
            // images folder.
            WriteImageFiles(material.Images, imagesDirectory);
        }

        private static void WritePanelMaterialFile(XmlWriter writer, CardCreator.Models.PanelMaterial material)
        {
            writer.WriteStartElement(PanelMaterial);
            writer.WriteAttributeString(CompatibilityVersionTag, Atto.Core.Get<VersionManager>().LatestOldPanelMaterialVersion.ToString());
            writer.WriteElementString(Name, material.Name);
            // The enum name is lowercased here, and ReadPanelMaterial parses it with ignoreCase
            // set to true, so the value round-trips.
            writer.WriteElementString(Order, material.Order.ToString().ToLower());
            writer.WriteStartElement(Tint);
            // bool.ToString writes "True" or "False", which bool.Parse accepts when the file is
            // read.
            writer.WriteAttributeString(Editable, material.IsTintEditable.ToString());
            writer.WriteString(material.Tint.ToHexadecimal());
            writer.WriteEndElement();
            writer.WriteElementString(Selector, material.Selector);
            WritePanelMaterialImages(writer, material.Images);
            writer.WriteEndElement();
        }

        private static void WritePanelMaterialImages(XmlWriter writer, List<MaterialImageEntry> images)
        {
            writer.WriteStartElement(Images);
            for(int i = 0; i < images.Count; i++)
            {
                WritePanelMaterialImageEntry(writer, images[i]);
            }
            writer.WriteEndElement();
        }

        private static void WritePanelMaterialImageEntry(XmlWriter writer, MaterialImageEntry image)
        {
            writer.WriteStartElement(Image);
            // The key is read back with int.Parse and passed to AddImage, so it must format as a
            // plain integer.
            writer.WriteAttributeString(Id, image.Key.ToString());
            writer.WriteElementString(ImageName, image.Image.Name);
            // Borders and padding are stored as Padding.ToString output and read back with
            // Padding.Parse, so those two methods must agree on the format.
            writer.WriteElementString(Borders, image.Image.Borders.ToString());
            writer.WriteElementString(MaterialPadding, image.Image.Padding.ToString());
            writer.WriteEndElement();
        }

        private static void WriteImageFiles(List<MaterialImageEntry> images, DirectoryInfo imagesDirectory)
        {
            for (int i = 0; i < images.Count; i++)
            {
                // Each PNG is named by its image name, which is the name ReadMaterialImages looks
                // up. Two entries that share a name overwrite the same file.
                File.WriteAllBytes($"{imagesDirectory.FullName}{Path.DirectorySeparatorChar}{images[i].Image.Name}.png", images[i].Image.Image.texture.EncodeToPNG());
            }
        }

        private static CardCreator.Models.PanelMaterial ReadPanelMaterial(DirectoryInfo folder)
        {
            CardCreator.Models.PanelMaterial material = new CardCreator.Models.PanelMaterial();

            using(FileStream stream = File.OpenRead($"{folder.FullName}{Path.DirectorySeparatorChar}{PanelMaterialFileName}.{PanelMaterialExtension}"))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(stream);
                XmlElement materialNode = doc.DocumentElement;
                material.Name = materialNode[Name].InnerText;
                // A missing element makes the indexer return null and throw, and an order name
                // that matches no MaterialOrder member makes Enum.Parse throw.
                material.Order = (MaterialOrder)System.Enum.Parse(typeof(MaterialOrder), materialNode[Order].InnerText, true);
                material.Tint = materialNode[Tint].InnerText.HexadecimalToColor();
                // The editable flag is an attribute on the tint element. If the attribute is
                // missing, the indexer returns null and .Value throws.
                material.IsTintEditable = bool.Parse(materialNode[Tint].Attributes[Editable].Value);
                material.Selector = materialNode[Selector].InnerText;
                string imageFolderPath = $"{folder.FullName}{Path.DirectorySeparatorChar}{ImagesRelativeFolder}";
                // The images folder path is passed to ReadMaterialImages, which checks each file
                // name against it before reading.
                ReadMaterialImages(materialNode[Images].ChildNodes, new DirectoryInfo(imageFolderPath), material);
            }
            return material;
        }

        private static void ReadMaterialImages(XmlNodeList imageNodes, DirectoryInfo imagesFolder, CardCreator.Models.PanelMaterial material)
        {
            for (int i = 0; i < imageNodes.Count; i++)
            {
                XmlNode node = imageNodes.Item(i);
                string name = node[ImageName].InnerText;
                Padding border = Padding.Parse(node[Borders].InnerText);
                Padding materialPadding = Padding.Parse(node[MaterialPadding].InnerText);
                // Image names come from the XML, so GetImagePath checks each one before it is
                // read.
                string imagePath = GetImagePath(imagesFolder, $"{name}.png");
                // The 0x0 texture is only a holder. LoadImage resizes it to the PNG's dimensions,
                // and the Rect below then covers the whole image.
                Texture2D texture = new Texture2D(0, 0);
                texture.LoadImage(File.ReadAllBytes(imagePath));
                // The sprite uses a centred pivot, 100 pixels per unit, no extrusion and a tight
                // mesh. Unity orders sprite borders as left, bottom, right, top, which is why the
                // Padding fields are reordered. A border Left of 10 keeps a 10-pixel unscaled
                // margin on the left when sliced.
                Sprite image = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100, 0, SpriteMeshType.Tight, new Vector4(border.Left, border.Bottom, border.Right, border.Top));
                MaterialImage materialImage = new MaterialImage(name, border, materialPadding, image);
                int id = int.Parse(node.Attributes[Id].Value);
                material.AddImage(id, materialImage);
            }
        }

        /// <summary>
        /// Resolves a file name inside the images folder and rejects any result outside it. For
        /// example, with a base of "C:\m\images\" the name "..\x.png" resolves to "C:\m\x.png",
        /// which fails the prefix test and throws an IOException.
        /// </summary>
        private static string GetImagePath(DirectoryInfo imagesFolder, string name)
        {
            string basePath = Path.GetFullPath(imagesFolder.FullName);
            // The trailing separator keeps the prefix test exact. Without it, a base of
            // "C:\m\images" would also accept "C:\m\images2\a.png".
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(Path.Combine(basePath, name));
            // The comparison ignores case, so a path that differs from the base only in letter
            // case is still accepted as inside the folder.
            if (!fullPath.StartsWith(basePath, System.StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException($"Image '{name}' is outside of the material images folder.");
            }
            return fullPath;
        }
    }
}
