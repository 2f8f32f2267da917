using System;
using Newtonsoft.Json.Linq;
using UnityEngine;
using System.Collections.Generic;
using CardCreator.Logic;
using CardCreator.Utils;
using Atto;
using System.IO;

public class VariablesSerializerJSON : MonoBehaviour
{

    private static readonly string versionTag = "version";
    private static readonly string variablesTag = "variables";

    private static readonly string variableCodeTag = "code";
    private static readonly string variableDataTypeTag = "type";
    private static readonly string variableDataTag = "data";

    private static readonly string textVariableValueTag = "value";

    private static readonly string imageVariableImageUriTag = "uri";
    private static readonly string imageVariableTintTag = "tint";
    private static readonly string imageVariableOffsetTag = "offset";
    private static readonly string imageVariableScaleTag = "scale";

    public static string Serialize(float jsonVersion, List<VariableEntry> variables,
        List<CodeReplacementEntry> replacements, List<InlineGraphic> graphics)
    {
        JObject json = new JObject
        {
            { versionTag, jsonVersion },
            { variablesTag, SerializeVariables(variables, replacements, graphics) }
        };
        return json.ToString();
    }

    private static JArray SerializeVariables(List<VariableEntry> variables,
        List<CodeReplacementEntry> replacements, List<InlineGraphic> graphics)
    {
        JArray json = new JArray();
        foreach (VariableEntry variable in variables)
        {
            JObject data = new JObject();
            data[variableCodeTag] = variable.Code;
            // Type is stored lowercase, e.g. "text" or "image"; Deserialize reads it back through
            // GetEnum.
            data[variableDataTypeTag] = variable.Type.ToString().ToLower();
            switch (variable.Type)
            {
                case VariableType.Text:
                    data[variableDataTag] = SerializeTextVariable(variable.Code, replacements);
                    break;
                case VariableType.Image:
                    data[variableDataTag] = SerializeImageVariable(variable.Code, graphics);
                    break;
                default:
                    throw new Exception("Unsupported variable type");
            }
            json.Add(data);
        }
        return json;
    }

    /// <summary>
    /// Takes the first replacement whose code matches. With no match the data is an empty object,
    /// which loads back as an empty value.
    /// </summary>
    private static JObject SerializeTextVariable(string code, List<CodeReplacementEntry> replacements)
    {
        JObject json = new JObject();
        foreach (CodeReplacementEntry replacement in replacements)
        {
            if (code == replacement.Code)
            {
                json[textVariableValueTag] = replacement.GetCustomReplacement();
                break;
            }
        }
        return json;
    }

    /// <summary>
    /// The first graphic with a matching name wins. With no match the object stays empty, and
    /// loading falls back to an empty uri, white tint, zero offset and unit scale.
    /// </summary>
    private static JObject SerializeImageVariable(string code, List<InlineGraphic> graphics)
    {
        JObject json = new JObject();
        foreach (InlineGraphic graphic in graphics)
        {
            if (code == graphic.Name)
            {
                json[imageVariableImageUriTag] = graphic.TextureUri;
                json[imageVariableTintTag] = graphic.Tint.ToHexadecimal();
                json[imageVariableOffsetTag] = graphic.Offset.Serialize();
                json[imageVariableScaleTag] = graphic.Scale.Serialize();
                break;
            }
        }
        return json;
    }

    /// <summary>
    /// Appends to the given lists without clearing them, so loading twice into the same lists
    /// duplicates entries. Invalid JSON or a missing variables array leaves the lists untouched.
    /// </summary>
    public static void Deserialize(string json, List<VariableEntry> variables,
        List<CodeReplacementEntry> replacements, List<InlineGraphic> graphics)
    {
        if (!json.IsValidJson())
        {
            return;
        }
        JToken parsedJson = JToken.Parse(json);
        IEnumerable<JToken> jsonVariables = parsedJson[variablesTag];
        if (jsonVariables == null)
        {
            return; // No variable tag found
        }
        foreach (JToken variableData in jsonVariables)
        {
            string code = variableData.GetValue(variableCodeTag, "");
            // Entries without a code or data are skipped rather than failing the whole load.
            if (string.IsNullOrEmpty(code) || !variableData.HasValue(variableDataTag))
            {
                continue;
            }
            // A missing type is read as text.
            VariableType type = variableData.GetEnum(variableDataTypeTag, VariableType.Text);
            var data = variableData[variableDataTag];
            // Types other than text and image are ignored without error.
            switch (type)
            {
                case VariableType.Text:
                    // The per-type methods take JSON text, so the data token is turned back into a
                    // string and parsed again there.
                    DeserializeTextVariable(code, data.ToString(), variables, replacements);
                    break;
                case VariableType.Image:
                    DeserializeImageVariable(code, data.ToString(), variables, graphics);
                    break;
            }
        }
    }

    public static void DeserializeTextVariable(string code, string json, List<VariableEntry> variables,
        List<CodeReplacementEntry> replacements)
    {
        if (!json.IsValidJson())
        {
            return;
        }
        JToken parsedJson = JToken.Parse(json);
        string value = parsedJson.GetValue(textVariableValueTag, "");
        replacements.Add(new CodeReplacementEntry(code, value));
        variables.Add(new VariableEntry(VariableType.Text, code));
    }

    public static void DeserializeImageVariable(string code, string json, List<VariableEntry> variables,
        List<InlineGraphic> graphics)
    {
        if (!json.IsValidJson())
        {
            return;
        }
        JToken parsedJson = JToken.Parse(json);
        InlineGraphic graphic = new InlineGraphic();
        // A fresh Id is generated on every load, so Ids do not survive a save and load round trip.
        graphic.Id = Guid.NewGuid();
        graphic.Name = code;
        graphic.TextureUri = parsedJson.GetValue(imageVariableImageUriTag, "");
        graphic.Tint = parsedJson.GetColor(imageVariableTintTag, Color.white);
        graphic.Offset = parsedJson.GetVector2(imageVariableOffsetTag, Vector2.zero);
        graphic.Scale = parsedJson.GetVector2(imageVariableScaleTag, Vector2.one);
        // Sprite stays null when the image file does not exist.
        graphic.Sprite = LoadInlineSprite(graphic.TextureUri);
        graphics.Add(graphic);
        variables.Add(new VariableEntry(VariableType.Image, code));
    }

    /// <summary>
    /// Loads an inline asset and makes it available as a sprite
    /// </summary>
    /// <param name="imagePath">The path of the image</param>
    private static UnityEngine.Sprite LoadInlineSprite(string imagePath)
    {
        Sprite sprite = null;
        string projectDir = Core.Get<ProjectManager>().LatestOpenedProject.Directory.FullName;
        // "%PROJECT%" expands to the inline images folder, e.g. "%PROJECT%/logo.png" becomes
        // "<project dir>/assets/images_inline/logo.png". A project must have been opened before
        // this runs.
        imagePath = imagePath.Replace("%PROJECT%", projectDir + "/assets/images_inline");
        if (File.Exists(imagePath))
        {
            // The 0x0 size is only a starting size; LoadImage resizes the texture to the decoded
            // image.
            Texture2D texture = new Texture2D(0, 0);
            texture.LoadImage(File.ReadAllBytes(imagePath));
            sprite = texture.GetSprite();
        }
        return sprite;
    }
}
