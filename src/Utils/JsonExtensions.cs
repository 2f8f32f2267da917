using System;
using Atto;
using CardCreator.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Reading helpers for the JSON files of a project. Each getter gives the default value when the
/// key is missing or null, and reads back the form the serializers write.
/// </summary>
public static class JsonExtensions
{
    /// <summary>
    /// True when the text parses as a JSON object or array.
    /// </summary>
    public static bool IsValidJson(this string text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return false;
        }
        text = text.Trim();
        if (!(text.StartsWith("{") && text.EndsWith("}")) && !(text.StartsWith("[") && text.EndsWith("]")))
        {
            return false;
        }
        try
        {
            JToken.Parse(text);
            return true;
        }
        catch (JsonReaderException)
        {
            return false;
        }
    }

    public static bool HasValue(this JToken token, string key)
    {
        JToken value = token[key];
        return value != null && value.Type != JTokenType.Null;
    }

    public static T GetValue<T>(this JToken token, string key, T defaultValue)
    {
        return token.HasValue(key) ? token[key].ToObject<T>() : defaultValue;
    }

    /// <summary>
    /// Colours are written as hexadecimal text.
    /// </summary>
    public static Color GetColor(this JToken token, string key, Color defaultValue)
    {
        return token.HasValue(key) ? ((string)token[key]).HexadecimalToColor() : defaultValue;
    }

    /// <summary>
    /// Enums are written by name, in any case, or as their number. An unknown name gives the
    /// default value.
    /// </summary>
    public static T GetEnum<T>(this JToken token, string key, T defaultValue) where T : struct, Enum
    {
        if (!token.HasValue(key))
        {
            return defaultValue;
        }
        JToken value = token[key];
        if (value.Type == JTokenType.Integer)
        {
            return (T)Enum.ToObject(typeof(T), (int)value);
        }
        T result;
        return Enum.TryParse((string)value, true, out result) ? result : defaultValue;
    }

    /// <summary>
    /// Vectors are written as "(x,y)".
    /// </summary>
    public static Vector2 GetVector2(this JToken token, string key, Vector2 defaultValue)
    {
        Vector2 result;
        return token.HasValue(key) && VectorUtils.TryParse((string)token[key], out result) ? result : defaultValue;
    }

    public static Vector2Int GetVector2Int(this JToken token, string key, Vector2Int defaultValue)
    {
        Vector2 result;
        return token.HasValue(key) && VectorUtils.TryParse((string)token[key], out result)
            ? new Vector2Int(Mathf.RoundToInt(result.x), Mathf.RoundToInt(result.y))
            : defaultValue;
    }

    /// <summary>
    /// Dates are written as Unix time stamps in seconds, and read back as local time. A missing
    /// date throws, as there is no default for it.
    /// </summary>
    public static DateTime GetDate(this JToken token, string key)
    {
        return DateTimeOffset.FromUnixTimeSeconds((long)token[key]).LocalDateTime;
    }
}
