// Stand-in for the Unity engine (UnityEngine): Resources, reading the shipped data under
// <dataPath>/Resources: ScriptableObjects from "<path>.json", textures from "<path>.png",
// fonts from "<path>", "<path>.ttf" or "<path>.otf". Prefabs are scene data and aren't shipped.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
        {
            ContractResolver = new SerializedFieldsResolver(),
            Converters = { new AssetReferenceConverter() },
            MissingMemberHandling = MissingMemberHandling.Ignore,
        };

        // Unity hands out the same asset object for the same path, so loaded assets are kept.
        private static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

        private static string Resolve(string path)
        {
            return Path.Combine(Application.dataPath, "Resources", (path ?? "").TrimStart('/', '\\'));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path)
        {
            // Unlike Unity, whose Resources.Load(path) returns whatever asset lies at the path,
            // this asks for the type Object. LoadFromFile tries a ScriptableObject's .json only
            // when the requested type is a ScriptableObject type, so this overload can return a
            // texture or a font but never a ScriptableObject.
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            // The cache key holds the requested type as well as the resolved path. A texture
            // loaded once as Texture2D and once as Object therefore becomes two separate objects
            // here, whereas Unity returns the one asset object for the same path.
            string key = systemTypeInstance.FullName + "|" + Resolve(path);
            Object loaded;
            if (s_Loaded.TryGetValue(key, out loaded) && loaded != null)
            {
                return loaded;
            }
            loaded = LoadFromFile(Resolve(path), systemTypeInstance);
            if (loaded != null)
            {
                s_Loaded[key] = loaded;
            }
            return loaded;
        }

        private static Object LoadFromFile(string file, Type systemTypeInstance)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance) && !systemTypeInstance.IsAbstract)
            {
                return File.Exists(file + ".json") ? LoadScriptableObject(file + ".json", systemTypeInstance) : null;
            }
            if (systemTypeInstance.IsAssignableFrom(typeof(Texture2D)) && File.Exists(file + ".png"))
            {
                Texture2D texture = new Texture2D(2, 2);
                if (!texture.LoadImage(File.ReadAllBytes(file + ".png")))
                {
                    return null;
                }
                texture.name = Path.GetFileName(file);
                return texture;
            }
            if (systemTypeInstance.IsAssignableFrom(typeof(Font)))
            {
                foreach (string candidate in new[] { file, file + ".ttf", file + ".otf" })
                {
                    if (File.Exists(candidate))
                    {
                        return new Font(Path.GetFileNameWithoutExtension(file), candidate);
                    }
                }
            }
            return null;
        }

        private static ScriptableObject LoadScriptableObject(string file, Type type)
        {
            ScriptableObject asset = ScriptableObject.Construct(type);
            try
            {
                JsonSerializer.Create(s_Settings).Populate(new StringReader(File.ReadAllText(file)), asset);
            }
            catch (JsonException e)
            {
                Debug.LogError("Resources.Load: could not read " + file + ": " + e.Message);
                return null;
            }
            asset.name = Path.GetFileNameWithoutExtension(file);
            asset.AwakeAndEnable();
            return asset;
        }

        /// <summary>Nothing is cached here, so there is nothing to unload.</summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            // The operation comes back already marked done, while Unity's UnloadUnusedAssets runs
            // asynchronously and finishes on a later frame. The loaded assets in s_Loaded stay
            // where they are.
            AsyncOperation operation = new AsyncOperation();
            operation.SetDone();
            return operation;
        }

        /// <summary>Every live object of type T, inactive ones included.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return new List<T>(SceneRegistry.FindAll<T>(true)).ToArray();
        }

        /// <summary>Reads and writes the fields Unity serializes: public ones and those marked [SerializeField].</summary>
        private class SerializedFieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                List<MemberInfo> members = new List<MemberInfo>();
                for (Type t = objectType; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                {
                    foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.IsDefined(typeof(NonSerializedAttribute), false))
                        {
                            continue;
                        }
                        if (field.IsPublic || field.IsDefined(typeof(SerializeField), false))
                        {
                            members.Add(field);
                        }
                    }
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                return property;
            }
        }

        /// <summary>A field that refers to another asset holds that asset's Resources path as a string.</summary>
        private class AssetReferenceConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return typeof(Object).IsAssignableFrom(objectType);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.String)
                {
                    return Load((string)reader.Value, objectType);
                }
                serializer.Deserialize(reader);
                return null;
            }

            public override bool CanWrite
            {
                get { return false; }
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }
        }
    }
}
