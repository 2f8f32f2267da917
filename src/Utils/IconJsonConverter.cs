using System;
using Newtonsoft.Json;

namespace CardCreator.Utils
{
    /// <summary>
    /// Writes an Icon as the one string of Icon.Serialize and reads it back with Icon.Parse.
    /// </summary>
    public class IconJsonConverter : JsonConverter<Icon>
    {
        public override void WriteJson(JsonWriter writer, Icon value, JsonSerializer serializer)
        {
            writer.WriteValue(value.Serialize());
        }

        public override Icon ReadJson(JsonReader reader, Type objectType, Icon existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            return reader.TokenType == JsonToken.Null ? null : Icon.Parse((string)reader.Value);
        }
    }
}
