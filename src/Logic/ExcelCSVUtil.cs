using System;
using System.Collections.Generic;
using System.IO;
using CardCreator.Models;
using CardCreator.UI;
using UnityEngine;
using Atto;



namespace CardCreator.Logic {
    /// <summary>
    /// Contains methods for performing common actions on Excel CSV files.
    /// </summary>
    public static class ExcelCSVUtil {
        /// <summary>
        /// Rebuilds the collection screen. 
        /// Useful when the currently visible card set's fields or amounts have changed, and need to be refreshed.
        /// </summary>
        public static void RefreshCollectionScreen() {
            // Errors are logged and not rethrown, so calling this from a finally block cannot hide
            // the original exception.
            try {
                Core.Get<HistoryManager>().Clear();
                // Thumbnails are cached, so the cache is dropped before the rebuild. Otherwise
                // edited cards could keep showing old images.
                Core.Get<ThumbnailGenerator>().ClearCache();
                Core.Get<ScreenManager>().ShowScreen(ScreenType.Collection);
                UnityEngine.Object.FindObjectOfType<CollectionListController>().RefreshUI();
                Canvas.ForceUpdateCanvases();
            } catch (Exception ex) {
                Debug.LogException(ex);
            }
        }

        /// <summary>
        /// Returns the current value of the provided panel content format, if able.
        /// </summary>
        public static string GetPanelData(IPanelContentFormat panelContent) {
            string data = "";

            switch (panelContent.PanelType) {
                case PanelType.Text:
                    data = (panelContent as TextPanelContentFormat).DefaultValue;
                    break;
                case PanelType.Image:
                    data = (panelContent as ImagePanelContentFormat).Image;
                    break;
                case PanelType.Icon:
                    data = (panelContent as IconPanelContentFormat).DefaultValue.Image.ToString();
                    break;
                case PanelType.ScanCode:
                    data = (panelContent as ScanCodePanelContentFormat).Data;
                    break;
                default:
                    break;
            }

            return data;
        }
        /// <summary>
        /// Returns the current value of the provided panel content.
        /// </summary>
        public static string GetPanelData(IPanelContent panelContent) {
            string data = "";

            // A null content gives "", so callers can pass the result of a panel lookup that found
            // nothing.
            if (panelContent != null) {
                switch (panelContent.PanelType) {
                    case PanelType.Text:
                        data = (panelContent as TextPanelContent).Text.Value;
                        break;
                    case PanelType.Image:
                        data = (panelContent as ImagePanelContent).Uri;
                        break;
                    case PanelType.Icon:
                        data = (panelContent as IconPanelContent).Icon.Image.ToString();
                        break;
                    case PanelType.ScanCode:
                        data = (panelContent as ScanCodePanelContent).Data;
                        break;
                    default:
                        break;
                }
            }

            return data;
        }
        /// <summary>
        /// Applies the provided data to the provided panel content. 
        /// The blueprint panel is used to determine the min/max values.
        /// </summary>
        public static void SetPanelData(IPanelContent panel, IPanelContentFormat blueprintPanel, string data) {
            // blueprintPanel must be the format of the same panel type; it is cast to the matching
            // format type.
            switch (panel.PanelType) {
                case PanelType.Text:
                    (panel as TextPanelContent).Text.Value = data;
                    break;
                case PanelType.Image:
                    var imageBlueprint = (blueprintPanel as ImagePanelContentFormat);
                    var image = (panel as ImagePanelContent);

                    // An empty value, or one equal to the layout's default image, leaves the
                    // card's image unchanged. The tint comes from the layout only when the card
                    // has none set.
                    if (!string.IsNullOrEmpty(data) && data != imageBlueprint.Image) {
                        image.Uri = data;
                        if (!image.Tint.IsSet) {
                            image.Tint.Value = imageBlueprint.Tint;
                        }
                    }
                    break;
                case PanelType.Icon:
                    var iconBlueprint = (blueprintPanel as IconPanelContentFormat);
                    var icon = (panel as IconPanelContent);

                    // IDs don't have a slash in them, so we can use that as the delimiter.
                    string newIconSetID = "";
                    string newInternalIconID = "";
                    // "Fantasy/Sword" gives set "Fantasy" and icon "Sword". A value with no slash,
                    // or with more than one, changes nothing.
                    if (data.Contains("/")) {
                        string[] idPair = data.Split('/');

                        if (idPair.Length == 2) {
                            newIconSetID = idPair[0];
                            newInternalIconID = idPair[1];
                        }
                    }

                    if (!string.IsNullOrEmpty(newIconSetID) && !string.IsNullOrEmpty(newInternalIconID)) {
                        IconImageData oldIcon = iconBlueprint.DefaultValue.Image;

                        // A value equal to the layout's default icon changes nothing.
                        if ((newIconSetID != oldIcon.IconSetName || newInternalIconID != oldIcon.IconName)) {
                            icon.Icon.Image.IconSetName = newIconSetID;
                            icon.Icon.Image.IconName = newInternalIconID;

                            // Colors from the layout fill in only where the card has no color of
                            // its own.
                            if (!icon.Icon.IsPrimaryColorSet) {
                                icon.Icon.PrimaryColor = iconBlueprint.DefaultValue.PrimaryColor;
                            }

                            if (!icon.Icon.IsSecondaryColorSet) {
                                icon.Icon.SecondaryColor = iconBlueprint.DefaultValue.SecondaryColor;
                            }
                        }
                    }
                    break;
                case PanelType.ScanCode:
                    (panel as ScanCodePanelContent).Data = data;
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Creates a card layer list based on the provided design layer list.
        /// </summary>
        public static List<CardLayer> CopyBlueprintLayerInfo(List<FormatLayer> blueprintLayers) {
            List<CardLayer> result = new List<CardLayer>();

            // One card layer is built per layout layer, with nested panels flattened into a single
            // list. New GUIDs are created, and each item is linked back through the layout's panel
            // and layer IDs.
            foreach (FormatLayer frontLayer in blueprintLayers) {
                List<CardPanel> frontPanelList = new List<CardPanel>();
                // Flatten the layer list.
                foreach (FormatPanel panel in FormatPanel.GetAllChildren(frontLayer.RootPanels)) {
                    IPanelContent content = null;
                    switch (panel.PanelContentFormat.PanelType) {
                        case PanelType.None:
                            content = new NonePanelContent();
                            break;
                        case PanelType.Text:
                            content = new TextPanelContent();
                            break;
                        case PanelType.Image:
                            content = new ImagePanelContent();
                            break;
                        case PanelType.Icon:
                            content = new IconPanelContent();
                            break;
                        case PanelType.ScanCode:
                            content = new ScanCodePanelContent();
                            break;
                        // An unknown panel type leaves content null.
                        default:
                            break;
                    }
                    // Because isSet is false, the card panel's padding holds no value of its own.
                    // Rotation starts as None.
                    CardPanel cardPanel = new CardPanel(Guid.NewGuid(), panel.Id, panel.IsEnabled, GetSettable(panel.Padding, false), PanelRotationType.None, content);
                    frontPanelList.Add(cardPanel);
                }
                CardLayer cardLayer = new CardLayer(Guid.NewGuid(), frontLayer.Id, frontPanelList);
                result.Add(cardLayer);
            }
            return result;
        }

        private static Settable<T> GetSettable<T>(T value, bool isSet) {
            Settable<T> s = new Settable<T>();
            if (isSet) {
                s.Value = value;
            }
            return s;
        }

        public static string ReplaceInvalidFileNameChars(string filename) {
            // Each invalid character becomes one "_", so "A/B" becomes "A_B".
            return String.Join("_", filename.Split(Path.GetInvalidFileNameChars()));
        }
    }
}
