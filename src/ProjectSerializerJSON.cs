/*
 * Writes and reads project metadata (ProjectInfo) as a JSON object using Newtonsoft. Serialize
 * stamps the last-modification fields with the current time. Deserialize restores only the id,
 * name, creation app version and creation date.
 */
using Atto;
using CardCreator.Serialization;
using I2.Loc;
using Newtonsoft.Json.Linq;
using System;
using UnityEngine;

public class ProjectSerializerJSON : MonoBehaviour
{
    static readonly string versionTag = "version";
    static readonly string idTag = "project_id";
    static readonly string nameTag = "name";
    static readonly string creationAppVersionTag = "creation_app_version";
    static readonly string creationDateTag = "creation_date";
    static readonly string creationDateUnixTag = "creation_date_unix";
    static readonly string lastModificationAppVersionTag = "last_modification_app_version";
    static readonly string lastModificationDateTag = "last_modification_date";
    static readonly string lastModificationDateUnixTag = "last_modification_date_unix";

    /// <summary>
    /// The creation date is stored twice, readable and as a Unix timestamp. Both last-modification
    /// dates come from DateTime.Now at call time, so every save refreshes them.
    /// </summary>
    public static string Serialize(float jsonVersion, ProjectInfo project)
    {
        return new JObject
        {
            { versionTag, jsonVersion },
            { idTag, project.Id },
            { nameTag, project.Name },
            { creationAppVersionTag, project.CreationVersion },
            { creationDateTag, project.CreationDate.ToCompactReadableFormat() },
            { creationDateUnixTag, project.CreationDate.ToUnixTimeStamp() },
            { lastModificationAppVersionTag, project.CurrentAppVersion },
            { lastModificationDateTag, DateTime.Now.ToCompactReadableFormat() },
            { lastModificationDateUnixTag, DateTime.Now.ToUnixTimeStamp() },
        }.ToString();
    }

    /// <summary>
    /// Returns null for invalid JSON. The version and last-modification keys are not read, and the
    /// creation date comes from the Unix key, not the readable one. A missing id yields a new Guid.
    /// </summary>
    public static ProjectInfo Deserialize(string json)
    {
        ProjectInfo projectInfo = null;
        if (json.IsValidJson())
        {
            JToken projectInfoJson = JToken.Parse(json);

            Guid id = projectInfoJson.GetValue(idTag, Guid.NewGuid());
            string name = projectInfoJson.GetValue(nameTag, ScriptLocalization.Common.Unnamed);
            string creationAppVersion = projectInfoJson.GetValue(creationAppVersionTag, "Unknown");
            DateTime creationDate = projectInfoJson.GetDate(creationDateUnixTag);

            projectInfo = new ProjectInfo(id);
            projectInfo.Name = name;
            projectInfo.CreationVersion = creationAppVersion;
            projectInfo.CreationDate = creationDate;
        }
        return projectInfo;
    }
}
