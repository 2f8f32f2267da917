/*
 * Rewrites the image references of card blueprints, card sets and inline graphics so they point
 * into a converted project's image folder, copying source files there when they live elsewhere.
 * Each reference is expanded by FilterImagePath and skipped if empty, an HTTP(S) address or not an
 * existing file. UpdateImagePath then picks its destination, and the stored value swaps the image
 * folder prefix for the project token. Blueprint and card set updates share the static
 * processedImages cache, so a source file is copied once across both until ClearCache; inline
 * graphics bypass that cache. Failures are logged per image and the loop moves on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CardCreator.Models;
using UnityEngine;

namespace CardCreator.Logic
{
    public class ImagePathUpdater
    {
        /// <summary>
        /// Placeholder prefixes for stored paths: FilterImagePath expands the first to
        /// Application.streamingAssetsPath and the second to a caller-supplied directory, and the
        /// update methods write the second back in front of paths inside the converted image
        /// folder.
        /// </summary>
        public static string streamingAssetsFilter = "%STREAMINGASSETS%";
        public static string projectFilter = "%PROJECT%";
        /// <summary>
        /// Maps a source file's full forward-slash path to the token path of its copy, so later
        /// panels using the same file reuse that copy instead of making another.
        /// </summary>
        static Dictionary<string, string> processedImages = new Dictionary<string, string>();

        /// <summary>
        /// Needed between conversions, because cached entries skip the copy, so files seen before
        /// would not reach a new destination folder.
        /// </summary>
        public static void ClearCache()
        {
            processedImages.Clear();
        }

        /// <summary>
        /// Rewrites the Image path of each image panel on every layer of each blueprint in place;
        /// oldProjectImagePath is what the project token expands to when reading the existing
        /// paths.
        /// </summary>
        public static void UpdateBlueprintImagePaths(List<CardFormat> blueprints, string convertedProjectDir, string oldProjectImagePath)
        {
            string convertedProjectImageDir = convertedProjectDir + "/assets/images";

            foreach (CardFormat blueprint in blueprints)
            {
                foreach (FormatLayer layer in blueprint.AllLayers)
                {
                    List<FormatPanel> imagePanels = FormatPanel.GetAllChildren(layer.RootPanels);
                    foreach (FormatPanel imagePanel in imagePanels)
                    {
                        if (imagePanel.PanelContentFormat.PanelType != PanelType.Image)
                        {
                            continue;
                        }

                        ImagePanelContentFormat imagePanelContentFormat = (ImagePanelContentFormat)imagePanel.PanelContentFormat;
                        string imagePath = FilterImagePath(imagePanelContentFormat.Image, oldProjectImagePath);
                        if (string.IsNullOrEmpty(imagePath))
                        {
                            continue;
                        }

                        try
                        {
                            var fileInfo = new FileInfo(imagePath);
                            // Remote images and missing files are left untouched.
                            if (!IsHttpUri(imagePath) && fileInfo.Exists)
                            {
                                // Forward slashes make the cache key and the prefix test in
                                // UpdateImagePath line up with the forward-slash folder path built
                                // above.
                                string originalImagePath = fileInfo.FullName.Replace('\\', '/');
                                if (processedImages.ContainsKey(originalImagePath))
                                {
                                    imagePanelContentFormat.Image = processedImages[originalImagePath];
                                }
                                else
                                {
                                    string destinationImagePath = UpdateImagePath(originalImagePath, convertedProjectImageDir);
                                    // Equal paths mean the file already lies in the converted
                                    // image folder, so no copy is made.
                                    if (originalImagePath != destinationImagePath)
                                    {
                                        Debug.Log("Copy image: "+ originalImagePath + " -> " + destinationImagePath);
                                        File.Copy(originalImagePath, destinationImagePath);
                                        // Example: "D:/new/assets/images/hero.png" with image
                                        // folder "D:/new/assets/images" is stored as
                                        // "%PROJECT%/hero.png".
                                        imagePanelContentFormat.Image = destinationImagePath.Replace(convertedProjectImageDir, projectFilter);
                                        // Only copied files are cached; files already in the
                                        // folder are re-prefixed each time they are met.
                                        processedImages.Add(originalImagePath, imagePanelContentFormat.Image);
                                    }
                                    else
                                    {
                                        imagePanelContentFormat.Image = originalImagePath.Replace(convertedProjectImageDir, projectFilter);
                                    }
                                }
                            }
                        }
                        catch(Exception e)
                        {
                            // Catches invalid paths rejected by FileInfo and failed copies; the
                            // panel keeps its old value.
                            Debug.LogError("Image path not valid: " + imagePath + "\n\n" + e.Message);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same procedure as the blueprint update, applied to the Uri of every image panel on every
        /// card layer, sharing the cache so a file used by both blueprints and cards is copied
        /// once.
        /// </summary>
        public static void UpdateCardsetImagePaths(List<CardSet> cardsets, string convertedProjectDir, string oldProjectImagePath)
        {
            string convertedProjectImageDir = convertedProjectDir + "/assets/images";

            foreach (CardSet cardset in cardsets)
            {
                foreach (CardInfo card in cardset.CardList)
                {
                    foreach (CardLayer layer in card.AllLayers)
                    {
                        foreach (CardPanel panel in layer.Panels)
                        {
                            if (panel.PanelContent.PanelType != PanelType.Image)
                            {
                                continue;
                            }

                            ImagePanelContent imagePanelContent = (ImagePanelContent)panel.PanelContent;
                            string imagePath = FilterImagePath(imagePanelContent.Uri, oldProjectImagePath);
                            if (string.IsNullOrEmpty(imagePath))
                            {
                                continue;
                            }

                            try
                            {
                                var fileInfo = new FileInfo(imagePath);
                                if (!IsHttpUri(imagePath) && fileInfo.Exists)
                                {
                                    string originalImagePath = fileInfo.FullName.Replace('\\', '/');
                                    if (processedImages.ContainsKey(originalImagePath))
                                    {
                                        imagePanelContent.Uri = processedImages[originalImagePath];
                                    }
                                    else
                                    {
                                        string destinationImagePath = UpdateImagePath(originalImagePath, convertedProjectImageDir);
                                        if (originalImagePath != destinationImagePath)
                                        {
                                            Debug.Log("Copy image: " + originalImagePath + " -> " + destinationImagePath);
                                            File.Copy(originalImagePath, destinationImagePath);
                                            imagePanelContent.Uri = destinationImagePath.Replace(convertedProjectImageDir, projectFilter);
                                            processedImages.Add(originalImagePath, imagePanelContent.Uri);
                                        }
                                        else
                                        {
                                            imagePanelContent.Uri = originalImagePath.Replace(convertedProjectImageDir, projectFilter);
                                        }
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                Debug.LogError("Image path not valid: " + imagePath + "\n\n" + e.Message);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies textures into a separate images_inline folder. With no cache, two graphics from
        /// the same source file each make a copy, the second under a GUID name because the first
        /// took the file name.
        /// </summary>
        public static void UpdateInlineGraphicImagePaths(List<InlineGraphic> graphics, string convertedProjectDir)
        {
            string convertedProjectImageDir = convertedProjectDir + "/assets/images_inline";

            foreach (InlineGraphic graphic in graphics)
            {
                // Here the project token expands to convertedProjectDir itself.
                string imagePath = FilterImagePath(graphic.TextureUri, convertedProjectDir);
                if (string.IsNullOrEmpty(imagePath))
                {
                    continue;
                }

                try
                {
                    var fileInfo = new FileInfo(imagePath);
                    if (!IsHttpUri(imagePath) && fileInfo.Exists)
                    {
                        string originalImagePath = fileInfo.FullName.Replace('\\', '/');
                        string destinationImagePath = UpdateImagePath(originalImagePath, convertedProjectImageDir);
                        if (originalImagePath != destinationImagePath)
                        {
                            Debug.Log("Copy image: " + originalImagePath + " -> " + destinationImagePath);
                            File.Copy(originalImagePath, destinationImagePath);
                            graphic.TextureUri = destinationImagePath.Replace(convertedProjectImageDir, projectFilter);
                        }
                        else
                        {
                            graphic.TextureUri = originalImagePath.Replace(convertedProjectImageDir, projectFilter);
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("Image path not valid: " + imagePath + "\n\n" + e.Message);
                }
            }
        }

        /// <summary>
        /// Example: "%PROJECT%/hero.png" with projectImagePath "D:/old/images" gives
        /// "D:/old/images/hero.png"; a path without a token is only normalised. The two tokens
        /// differ in their second character, so at most one prefix is applied.
        /// </summary>
        static public string FilterImagePath(string imagePath, string projectImagePath)
        {
            System.Text.StringBuilder result = new System.Text.StringBuilder();

            int startIndex = 0;
            if (imagePath.StartsWith(streamingAssetsFilter))
            {
                result.Append(Application.streamingAssetsPath);
                startIndex = streamingAssetsFilter.Length;
            }

            if (imagePath.StartsWith(projectFilter))
            {
                result.Append(projectImagePath);
                startIndex = projectFilter.Length;
            }

            result.Append(imagePath.Substring(startIndex));
            // Normalising after the join also turns backslashes in the prefix directory into
            // forward slashes.
            return result.ToString().Replace('\\', '/').Trim();
        }

        /// <summary>
        /// A path already inside imagesFolderPath comes back unchanged, which callers read as no
        /// copy needed; otherwise the file name is kept unless a file of that name already exists
        /// there.
        /// </summary>
        static public string UpdateImagePath(string imagePath, string imagesFolderPath)
        {
            string destImagePath = imagePath;

            if (!imagePath.StartsWith(imagesFolderPath))
            {
                string fileName = Path.GetFileName(imagePath);
                if (File.Exists(imagesFolderPath + "/" + fileName))
                {
                    // Example: "D:/old/a.png" when "D:/new/assets/images/a.png" exists gives a new
                    // GUID name with ".png" in that folder, so the copy does not collide with the
                    // existing file.
                    destImagePath = imagesFolderPath + "/" + Guid.NewGuid() + Path.GetExtension(imagePath);
                }
                else 
                {
                    destImagePath = imagesFolderPath + "/" + fileName;
                }
            }

            return destImagePath;
        }

        /// <summary>
        /// True only for absolute http or https URIs; relative paths and unparsable strings give
        /// false, and local absolute paths parse with the file scheme and also give false.
        /// </summary>
        public static bool IsHttpUri(string uri)
        {
            bool isHttpUri = false;
            Uri cleanUri;
            if (Uri.TryCreate(uri, UriKind.Absolute, out cleanUri))
            {
                isHttpUri = cleanUri.Scheme == Uri.UriSchemeHttp || cleanUri.Scheme == Uri.UriSchemeHttps;
            }
            return isHttpUri;
        }
    }
}
