using Newtonsoft.Json.Linq;
using UnityEngine;
using CardCreator.Logic;

public class WorkspaceSettingsSerializerJSON : MonoBehaviour
{

    private static readonly string versionTag = "version";
    private static readonly string cardCollectionZoom = "card_collection_zoom";

    /// <summary>
    /// The version is written here, but Deserialize does not read it.
    /// </summary>
    public static string Serialize(float jsonVersion, WorkspaceSettings settings)
    {
        JObject json = new JObject
        {
            { versionTag, jsonVersion },
            { cardCollectionZoom, settings.CardCollectionZoom }
        };
        return json.ToString();
    }

    public static WorkspaceSettings Deserialize(string json)
    {
        // Invalid JSON or a missing zoom key gives a zoom of 170.
        WorkspaceSettings settings = new WorkspaceSettings();
        if (json.IsValidJson())
        {
            JToken parsedJson = JToken.Parse(json);
            settings.CardCollectionZoom = parsedJson.GetValue(cardCollectionZoom, 170f);
        }
        return settings;
    }
}
