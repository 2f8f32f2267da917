/*
 * Converts card blueprints (CardFormat) to and from JSON text using Newtonsoft's JObject and
 * JArray. Serialize writes the blueprint's layout settings, then its front and back layers. Each
 * layer's panel tree is flattened into one array in which every panel carries its parent's id.
 * Deserialize reads the same keys back and fills in defaults for anything missing. It rebuilds
 * each layer's tree by attaching panels to parents already loaded, and appends the finished
 * blueprint to a list the caller supplies. Panel content is dispatched on PanelType to one writer
 * and one reader per type, and the static tag strings are the key names both directions share.
 */
using Atto;
using CardCreator;
using CardCreator.Models;
using CardCreator.Utils;
using I2.Loc;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;

public class BlueprintSerializerJSON : MonoBehaviour
{
    /// <summary>
    /// Key names shared by the writer and the reader; renaming one means files already written with
    /// the old key no longer match, and the reader falls back to the default it passes for that
    /// key.
    /// </summary>
    static readonly string blueprintVersionTag = "version";
    static readonly string blueprintIdTag = "blueprint_id";
    static readonly string blueprintNameTag = "name";
    static readonly string blueprintLayoutSizeTag = "layout_size";
    static readonly string blueprintLayoutGridSizeTag = "layout_grid_size";
    static readonly string blueprintLayoutGridOffsetTag = "layout_grid_offset";
    static readonly string blueprintLayoutGridSquareTag = "layout_grid_square";
    static readonly string blueprintLayoutGridCenteredTag = "layout_grid_centered";
    static readonly string blueprintMainPanelIdTag = "main_panel_id";
    static readonly string blueprintFrontLayersTag = "front_layers";
    static readonly string blueprintBackLayersTag = "back_layers";

    /// <summary>
    /// Layer keys are written on each layer object, so "name" can repeat the blueprint's key
    /// without clashing; the same holds for the panel, text and image tags that reuse "name",
    /// "color" or "uri".
    /// </summary>
    static readonly string layerIdTag = "layer_id";
    static readonly string layerNameTag = "name";
    static readonly string layerPaddingTag = "padding";
    static readonly string layerSpacingTag = "spacing";
    static readonly string layerPanelsTag = "panels";

    static readonly string panelIdTag = "panel_id";
    static readonly string panelNameTag = "name";
    static readonly string panelEnabledTag = "enabled";
    static readonly string panelLockedTag = "locked";
    static readonly string panelRotationTag = "rotation";
    static readonly string panelPaddingTag = "padding";
    static readonly string panelSortModeTag = "sort_mode";
    static readonly string panelMaterialNameTag = "material_name";
    static readonly string panelMaterialSelectionTag = "material_selection";
    static readonly string panelMaterialTintTag = "material_tint";
    static readonly string panelAnchorMinTag = "anchor_min";
    static readonly string panelAnchorMinRenderTag = "anchor_min_render";
    static readonly string panelAnchorMaxTag = "anchor_max";
    static readonly string panelAnchorMaxRenderTag = "anchor_max_render";
    static readonly string panelDataTypeTag = "type";
    static readonly string panelDataTag = "data";
    static readonly string panelSplitModeTag = "split_mode";
    static readonly string panelParentIdTag = "parent_panel_id";

    static readonly string textPanelFontFamilyTag = "font_family";
    static readonly string textPanelFontPreferredSizeTag = "font_preferred_size";
    static readonly string textPanelLineSpacingTag = "line_spacing";
    static readonly string textPanelTextAnchorTag = "text_anchor";
    static readonly string textPanelContentTag = "text";
    static readonly string textPanelColorTag = "color";
    static readonly string textPanelOutlineLengthTag = "outline_length";
    static readonly string textPanelOutlineColorTag = "outline_color";
    static readonly string textPanelImageScalingTag = "image_scaling";
    static readonly string textPanelImageOffsetTag = "image_offset";

    static readonly string imagePanelUriTag = "uri";
    static readonly string imagePanelMaskUriTag = "mask_uri";
    static readonly string imagePanelFitModeTag = "fit_mode";
    static readonly string imagePanelZoomTag = "zoom";
    static readonly string imagePanelOffsetTag = "offset";
    static readonly string imagePanelTintTag = "tint";

    static readonly string iconPanelUriTag = "uri";
    static readonly string iconPanelTintTag = "color_tint";
    static readonly string iconPanelBackgroundColorTag = "color_background";

    static readonly string scanCodePanelFormatTag = "format";
    /// <summary>
    /// This "data" sits inside a panel's nested data object, separate from the panel-level "data"
    /// key that holds that object.
    /// </summary>
    static readonly string scanCodePanelDataTag = "data";
    static readonly string scanCodePanelColorTag = "color";

    /// <summary>
    /// Writes jsonVersion as given. Width/Height and GridSizeH/GridSizeV are each packed into a
    /// Vector2 so the reader can recover them with GetVector2 as x and y. JToken.ToString()
    /// produces Newtonsoft's indented formatting.
    /// </summary>
    public static string Serialize(float jsonVersion, CardFormat blueprint)
    {
        return new JObject
        {
            { blueprintVersionTag, jsonVersion },
            { blueprintIdTag, blueprint.Id },
            { blueprintNameTag, blueprint.Name },
            { blueprintLayoutSizeTag, new Vector2(blueprint.LayoutSettings.Width, blueprint.LayoutSettings.Height).Serialize() },
            { blueprintLayoutGridSizeTag, new Vector2(blueprint.LayoutSettings.GridSizeH, blueprint.LayoutSettings.GridSizeV).Serialize() },
            { blueprintLayoutGridOffsetTag, blueprint.LayoutSettings.Offset.Serialize() },
            { blueprintLayoutGridSquareTag, blueprint.LayoutSettings.SquareGrid },
            { blueprintLayoutGridCenteredTag, blueprint.LayoutSettings.CenterIntersection },
            { blueprintMainPanelIdTag, blueprint.MainPanelId },
            { blueprintFrontLayersTag, SerializeLayers(blueprint.FrontLayers) },
            { blueprintBackLayersTag, SerializeLayers(blueprint.BackLayers) }
        }.ToString();
    }

    /// <summary>
    /// Only RootPanels are passed in. Descendants are reached through SerializePanels' recursion,
    /// and roots get Guid.Empty as their parent id, which the reader treats as top-level.
    /// </summary>
    static JArray SerializeLayers(List<FormatLayer> layers)
    {
        JArray layersJson = new JArray();

        foreach (var l in layers)
        {
            JObject layerJson = new JObject();
            JArray panelsJson = new JArray();

            SerializePanels(l.RootPanels, panelsJson, Guid.Empty);

            layerJson[layerIdTag] = l.Id;
            layerJson[layerNameTag] = l.LayerName;
            layerJson[layerPaddingTag] = l.Padding;
            layerJson[layerSpacingTag] = l.Spacing;
            layerJson[layerPanelsTag] = panelsJson;

            layersJson.Add(layerJson);
        }
        return layersJson;
    }

    /// <summary>
    /// Pre-order depth-first walk that appends to one shared flat array. A panel is added before
    /// its Children are visited, so every parent precedes its descendants, and DeserializePanels
    /// relies on this because it can only attach a child to a parent it has already read. Example:
    /// root A with child B and grandchild C is written as A (parent empty), B (parent A), C (parent
    /// B).
    /// </summary>
    static void SerializePanels(List<FormatPanel> panels, JArray panelsJson, Guid panelParentId)
    {
        foreach (var p in panels)
        {
            JObject panelJson = new JObject();
            // Content is serialized first, so an unsupported panel type throws before this panel
            // is added to the array.
            JObject panelDataJson = SerializePanelData(p.PanelContentFormat);

            panelJson[panelIdTag] = p.Id;
            panelJson[panelNameTag] = p.PanelName;
            panelJson[panelEnabledTag] = p.IsEnabled;
            panelJson[panelLockedTag] = p.IsLocked;
            // Rotation is written as its integer value; the reader turns it back into
            // PanelRotationType with GetEnum, defaulting to Rot0.
            panelJson[panelRotationTag] = (int)p.Rotation;
            // Written as Padding's string form and read back through Padding.Parse, which gets "0,
            // 0, 0, 0" when the key is absent.
            panelJson[panelPaddingTag] = p.Padding.ToString();
            panelJson[panelMaterialNameTag] = p.PanelMaterial.MaterialName;
            panelJson[panelMaterialSelectionTag] = p.PanelMaterial.Selection;
            panelJson[panelMaterialTintTag] = p.PanelMaterial.Tint.ToHexadecimal();
            panelJson[panelAnchorMinTag] = p.AnchorMin.Serialize();
            panelJson[panelAnchorMinRenderTag] = p.AnchorMinRender.Serialize();
            panelJson[panelAnchorMaxTag] = p.AnchorMax.Serialize();
            panelJson[panelAnchorMaxRenderTag] = p.AnchorMaxRender.Serialize();
            // The lowercased enum name; the reader maps it back to PanelType with GetEnum and uses
            // it to choose which content reader handles the "data" object.
            panelJson[panelDataTypeTag] = p.PanelContentFormat.PanelType.ToString().ToLower();
            panelJson[panelDataTag] = panelDataJson;
            panelJson[panelSortModeTag] = p.SortOrder.ToString();
            panelJson[panelSplitModeTag] = p.SplitMode.ToString().ToLower();
            panelJson[panelParentIdTag] = panelParentId;

            panelsJson.Add(panelJson);

            // Recursing after the Add, with this panel's id as the parent, is what keeps the
            // parent-before-child order.
            SerializePanels(p.Children, panelsJson, p.Id);
        }
    }

    /// <summary>
    /// Casts the content with "as" to the concrete type matching PanelType. None produces an empty
    /// object, and any other unlisted value throws, which aborts the whole Serialize call; the
    /// reading side returns null content for such types instead.
    /// </summary>
    static JObject SerializePanelData(IPanelContentFormat data)
    {
        JObject json = null;
        switch (data.PanelType)
        {
            case PanelType.None:
                json = new JObject();
                break;
            case PanelType.Text:
                json = SerializeTextPanelData(data as TextPanelContentFormat);
                break;
            case PanelType.Image:
                json = SerializeImagePanelData(data as ImagePanelContentFormat);
                break;
            case PanelType.Icon:
                json = SerializeIconPanelData(data as IconPanelContentFormat);
                break;
            case PanelType.ScanCode:
                json = SerializeScanCodePanelData(data as ScanCodePanelContentFormat);
                break;
            default:
                throw new Exception("Unsupported panel type");
        }
        return json;
    }

    static JObject SerializeTextPanelData(TextPanelContentFormat data)
    {
        // Carriage returns are stripped from the text, so "a\r\nb" is stored as "a\nb" and the
        // reader gets plain newlines back. Colors are written as hexadecimal strings, and the
        // reader parses them with GetColor.
        return new JObject
        {
            { textPanelFontFamilyTag, data.FontName },
            { textPanelFontPreferredSizeTag, data.PreferredFontSize },
            { textPanelLineSpacingTag, data.LineSpacing },
            { textPanelTextAnchorTag, data.Anchor.ToString().ToLower() },
            { textPanelContentTag, data.DefaultValue.Replace("\r", "") },
            { textPanelColorTag, data.Color.ToHexadecimal() },
            { textPanelOutlineLengthTag, data.OutlineDistance },
            { textPanelOutlineColorTag, data.OutlineColor.ToHexadecimal() },
            { textPanelImageScalingTag, data.ImageScaling },
            { textPanelImageOffsetTag, data.ImageOffset.Serialize() }
        };
    }

    static JObject SerializeImagePanelData(ImagePanelContentFormat data)
    {
        return new JObject
        {
            { imagePanelUriTag, data.Image },
            { imagePanelMaskUriTag, data.Mask },
            { imagePanelFitModeTag, data.FitMode.ToString().ToLower() },
            { imagePanelZoomTag, data.Zoom },
            { imagePanelOffsetTag, data.Offset.Serialize() },
            { imagePanelTintTag, data.Tint.ToHexadecimal() }
        };
    }

    /// <summary>
    /// Only the icon's DefaultValue is stored: the image through VectorImageDataUtils.Serialize,
    /// plus the primary and secondary colors as hex under the tint and background keys.
    /// DeserializeIconPanelData recombines these three values.
    /// </summary>
    static JObject SerializeIconPanelData(IconPanelContentFormat data)
    {
        return new JObject
        {
            { iconPanelUriTag, VectorImageDataUtils.Serialize(data.DefaultValue.Image) },
            { iconPanelTintTag, data.DefaultValue.PrimaryColor.ToHexadecimal() },
            { iconPanelBackgroundColorTag, data.DefaultValue.SecondaryColor.ToHexadecimal() }
        };
    }

    static JObject SerializeScanCodePanelData(ScanCodePanelContentFormat data)
    {
        return new JObject
        {
            { scanCodePanelFormatTag, data.Format.ToString().ToLower() },
            { scanCodePanelDataTag, data.Data },
            { scanCodePanelColorTag, data.Color.ToHexadecimal() }
        };
    }

    /// <summary>
    /// Returns without adding anything when the text is not valid JSON, so the caller can only
    /// notice a failure through the list's count. A blueprint without an id gets a fresh
    /// Guid.NewGuid on every load, and a missing name uses the localized new-blueprint string.
    /// </summary>
    public static void Deserialize(string json, List<CardFormat> blueprints)
    {
        if (!json.IsValidJson())
        {
            return;
        }

        JToken blueprintJson = JToken.Parse(json);
        Guid id = blueprintJson.GetValue(blueprintIdTag, Guid.NewGuid());
        string name = blueprintJson.GetValue(blueprintNameTag, ScriptLocalization.Collection.NewBlueprint);
        Guid mainPanelId = blueprintJson.GetValue(blueprintMainPanelIdTag, Guid.Empty);
        // Fallback layout size and grid values used only when the keys are absent.
        Vector2 layoutSize = blueprintJson.GetVector2(blueprintLayoutSizeTag, new Vector2(45f, 85f));
        Vector2 layoutGridSize = blueprintJson.GetVector2(blueprintLayoutGridSizeTag, new Vector2(0.232f, 0.5f));
        Vector2 layoutGridOffset = blueprintJson.GetVector2(blueprintLayoutGridOffsetTag, Vector2.zero);
        bool layoutGridSquare = blueprintJson.GetValue(blueprintLayoutGridSquareTag, false);
        bool layoutGridCentered = blueprintJson.GetValue(blueprintLayoutGridCenteredTag, false);

        CardFormat blueprint = new CardFormat(name, id);
        blueprint.MainPanelId = mainPanelId;
        blueprint.LayoutSettings.Width = layoutSize.x;
        blueprint.LayoutSettings.Height = layoutSize.y;
        blueprint.LayoutSettings.GridSizeH = layoutGridSize.x;
        blueprint.LayoutSettings.GridSizeV = layoutGridSize.y;
        blueprint.LayoutSettings.Offset = layoutGridOffset;
        blueprint.LayoutSettings.SquareGrid = layoutGridSquare;
        blueprint.LayoutSettings.CenterIntersection = layoutGridCentered;

        // Layers are optional. The sub-array is turned back into a string and parsed again by
        // DeserializeLayers, which checks it again. Front layers are added before back layers.
        if (blueprintJson.HasValue(blueprintFrontLayersTag))
        {
            DeserializeLayers(blueprintJson[blueprintFrontLayersTag].ToString(), CardSide.Front, blueprint);
        }

        if (blueprintJson.HasValue(blueprintBackLayersTag))
        {
            DeserializeLayers(blueprintJson[blueprintBackLayersTag].ToString(), CardSide.Back, blueprint);
        }

        // The blueprint is appended only after both layer sets are loaded; the list belongs to the
        // caller and is never cleared here.
        blueprints.Add(blueprint);
    }

    /// <summary>
    /// Takes a JSON array of layers. Each element becomes a FormatLayer, added through AddLayer on
    /// the given side in array order, with default id, name "Layer", and zero padding and spacing
    /// when those keys are absent. Invalid JSON adds nothing.
    /// </summary>
    public static void DeserializeLayers(string json, CardSide side, CardFormat blueprint)
    {
        if (!json.IsValidJson())
        {
            return;
        }

        var layersJson = JArray.Parse(json);
        foreach (var layerJson in layersJson)
        {
            Guid layerId = layerJson.GetValue(layerIdTag, Guid.NewGuid());
            string name = layerJson.GetValue(layerNameTag, "Layer");
            float padding = layerJson.GetValue(layerPaddingTag, 0f);
            float spacing = layerJson.GetValue(layerSpacingTag, 0f);
            List<FormatPanel> panels = new List<FormatPanel>();

            if (layerJson.HasValue(layerPanelsTag))
            {
                DeserializePanels(layerJson[layerPanelsTag].ToString(), panels);
            }

            blueprint.AddLayer(new FormatLayer(layerId, name, padding, spacing, panels), side);
        }
    }

    /// <summary>
    /// The panels list receives only top-level panels; every other panel is hung beneath its parent
    /// through SetChildPanel, so it is reachable only through that parent's Children.
    /// </summary>
    public static void DeserializePanels(string json, List<FormatPanel> panels)
    {
        if (!json.IsValidJson())
        {
            return;
        }

        var panelsJson = JArray.Parse(json);
        foreach (var panelJson in panelsJson)
        {
            Guid panelId = panelJson.GetValue(panelIdTag, Guid.NewGuid());
            string name = panelJson.GetValue(panelNameTag, string.Empty);
            bool enabled = panelJson.GetValue(panelEnabledTag, true);
            bool locked = panelJson.GetValue(panelLockedTag, false);
            PanelRotationType rotation = panelJson.GetEnum(panelRotationTag, PanelRotationType.Rot0);
            Padding padding = Padding.Parse(panelJson.GetValue(panelPaddingTag, "0, 0, 0, 0"));
            string materialName = panelJson.GetValue(panelMaterialNameTag, "Blank");
            int materialSelection = panelJson.GetValue(panelMaterialSelectionTag, 0);
            Color materialTint = panelJson.GetColor(panelMaterialTintTag, Color.white);
            PanelMaterialDefinition materialDefinition = new PanelMaterialDefinition(materialName, materialSelection, materialTint);
            Vector2 anchorMin = panelJson.GetVector2(panelAnchorMinTag, Vector2.zero);
            // The render anchors default to -Vector2.one, unlike the plain anchors, which default
            // to zero.
            Vector2 anchorMinRender = panelJson.GetVector2(panelAnchorMinRenderTag, -Vector2.one);
            Vector2 anchorMax = panelJson.GetVector2(panelAnchorMaxTag, Vector2.zero);
            Vector2 anchorMaxRender = panelJson.GetVector2(panelAnchorMaxRenderTag, -Vector2.one);
            PanelType panelType = panelJson.GetEnum(panelDataTypeTag, PanelType.None);
            // An absent "data" key is replaced by "{}" so the per-type reader still builds an
            // object with its own defaults.
            IPanelContentFormat content = DeserializePanelData(panelJson.HasValue(panelDataTag) ? panelJson[panelDataTag].ToString() : "{}", panelType);
            int sortOrder = panelJson.GetValue(panelSortModeTag, 0);
            SplitMode splitMode = panelJson.GetEnum(panelSplitModeTag, SplitMode.None);
            Guid panelParentId = panelJson.GetValue(panelParentIdTag, Guid.Empty);

            // Parent starts as null and Children as an empty list; both are filled when this panel
            // or later panels are linked through SetChildPanel.
            FormatPanel panel = new FormatPanel(panelId, null, name, sortOrder, enabled, locked, anchorMin, anchorMax, anchorMinRender, anchorMaxRender, padding, materialDefinition, splitMode, rotation, content, new List<FormatPanel>());
            
            // Guid.Empty marks a root, matching what SerializeLayers writes for RootPanels.
            if (panelParentId == Guid.Empty)
            {
                panels.Add(panel);
            }
            else if (!SetChildPanel(panel, panelParentId, panels))
            {
                // A panel whose parent is not in the tree loaded so far is dropped. Any of its own
                // descendants that come later then fail the same lookup and are dropped too, each
                // with its own warning.
                Debug.LogWarning(string.Format("Warning: Panel ({0}) didn't found parent panel ({1}), panel won't be loaded", panel.Id, panelParentId));
            }
        }
    }

    /// <summary>
    /// Recursive depth-first search over the loaded tree for parentPanelId. On the first match it
    /// sets both links, the child's Parent and the parent's Children, and stops. It returns false
    /// when no subtree contains the id, and each call can scan every panel loaded so far.
    /// </summary>
    static bool SetChildPanel(FormatPanel childPanel, Guid parentPanelId, List<FormatPanel> panels)
    {
        bool result = false;
        foreach (FormatPanel p in panels)
        {
            if (p.Id == parentPanelId)
            {
                childPanel.Parent = p;
                p.Children.Add(childPanel);
                result = true;
                break;
            }
            else if (SetChildPanel(childPanel, parentPanelId, p.Children))
            {
                result = true;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// There is no default case, so an unlisted type leaves data null. Each per-type reader also
    /// returns null when its text is not valid JSON, and that null becomes the panel's content.
    /// </summary>
    public static IPanelContentFormat DeserializePanelData(string json, PanelType type)
    {
        IPanelContentFormat data = null;
        switch (type)
        {
            case PanelType.None:
                data = new NonePanelContentFormat();
                break;
            case PanelType.Text:
                data = DeserializeTextPanelData(json);
                break;
            case PanelType.Image:
                data = DeserializeImagePanelData(json);
                break;
            case PanelType.Icon:
                data = DeserializeIconPanelData(json);
                break;
            case PanelType.ScanCode:
                data = DeserializeScanCodePanelData(json);
                break;
        }
        return data;
    }

    public static TextPanelContentFormat DeserializeTextPanelData(string json)
    {
        if (!json.IsValidJson())
        {
            return null;
        }
        JToken dataJson = JToken.Parse(json);
        TextPanelContentFormat data = new TextPanelContentFormat();
        data.FontName = dataJson.GetValue(textPanelFontFamilyTag, "");
        // The font family read here, or an empty string when it is absent, is passed to the
        // FontManager's AddFont and then to LoadFont, whose result becomes the Font.
        Core.Get<CardCreator.Logic.FontManager>().AddFont(data.FontName);
        data.Font = Core.Get<CardCreator.Logic.FontManager>().LoadFont(data.FontName);
        // Absent keys default to size 0, spacing 0, UpperLeft, empty text, white colors and zero
        // outline; image scaling defaults to 1 rather than 0.
        data.PreferredFontSize = dataJson.GetValue(textPanelFontPreferredSizeTag, 0);
        data.LineSpacing = dataJson.GetValue(textPanelLineSpacingTag, 0f);
        data.Anchor = dataJson.GetEnum(textPanelTextAnchorTag, RichTextAnchor.UpperLeft);
        data.DefaultValue = dataJson.GetValue(textPanelContentTag, "");
        data.Color = dataJson.GetColor(textPanelColorTag, Color.white);
        data.OutlineDistance = dataJson.GetValue(textPanelOutlineLengthTag, 0f);
        data.OutlineColor = dataJson.GetColor(textPanelOutlineColorTag, Color.white);
        data.ImageScaling = dataJson.GetValue(textPanelImageScalingTag, 1f);
        data.ImageOffset = dataJson.GetVector2(textPanelImageOffsetTag, Vector2.zero);

        return data;
    }

    /// <summary>
    /// Absent keys give empty image and mask strings, Fit mode, zoom 1, zero offset and a white
    /// tint.
    /// </summary>
    public static ImagePanelContentFormat DeserializeImagePanelData(string json)
    {
        if (!json.IsValidJson())
        {
            return null;
        }
        JToken dataJson = JToken.Parse(json);
        ImagePanelContentFormat data = new ImagePanelContentFormat();
        data.Image = dataJson.GetValue(imagePanelUriTag, "");
        data.Mask = dataJson.GetValue(imagePanelMaskUriTag, "");
        data.FitMode = dataJson.GetEnum(imagePanelFitModeTag, ImageFitMode.Fit);
        data.Zoom = dataJson.GetValue(imagePanelZoomTag, 1f);
        data.Offset = dataJson.GetVector2(imagePanelOffsetTag, Vector2.zero);
        data.Tint = dataJson.GetColor(imagePanelTintTag, Color.white);
        
        return data;
    }

    /// <summary>
    /// Rebuilds the icon by joining the three values with commas, "image,tintHex,backgroundHex",
    /// and handing that one string to Icon.Parse. A missing uri gives an empty first field, and
    /// missing colors use white's hex.
    /// </summary>
    public static IconPanelContentFormat DeserializeIconPanelData(string json)
    {
        if (!json.IsValidJson())
        {
            return null;
        }
        JToken dataJson = JToken.Parse(json);
        string image = dataJson.GetValue(iconPanelUriTag, "");
        Color color = dataJson.GetColor(iconPanelTintTag, Color.white);
        Color colorSecondary = dataJson.GetColor(iconPanelBackgroundColorTag, Color.white);
        Icon data = Icon.Parse(image + "," + color.ToHexadecimal() + "," + colorSecondary.ToHexadecimal ());
        
        return new IconPanelContentFormat(data);
    }

    /// <summary>
    /// Absent keys give the QR format, empty data and white.
    /// </summary>
    public static ScanCodePanelContentFormat DeserializeScanCodePanelData(string json)
    {
        if (!json.IsValidJson())
        {
            return null;
        }
        JToken dataJson = JToken.Parse(json);
        ScanCodePanelContentFormat data = new ScanCodePanelContentFormat();
        data.Format = dataJson.GetEnum(scanCodePanelFormatTag, ScanCodeFormat.QR);
        data.Data = dataJson.GetValue(scanCodePanelDataTag, "");
        data.Color = dataJson.GetColor(scanCodePanelColorTag, Color.white);

        return data;
    }
}
