// Stand-in for the Unity engine (UnityEngine): PlayerPrefs, kept in
// <persistentDataPath>/PlayerPrefs.json, read on first use and written on every change.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private class Store
        {
            public Dictionary<string, int> Ints = new Dictionary<string, int>();
            public Dictionary<string, float> Floats = new Dictionary<string, float>();
            public Dictionary<string, string> Strings = new Dictionary<string, string>();
        }

        /// <summary>
        /// Every call holds this lock, so calls from several threads run one at a time here,
        /// whereas Unity accepts PlayerPrefs calls only on the main thread and throws elsewhere.
        /// </summary>
        private static readonly object s_Lock = new object();
        // Own settings, so the program's JsonConvert.DefaultSettings don't change the file.
        private static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings { Formatting = Formatting.Indented };
        private static Store s_Store;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        /// <summary>Forgets what was read, so the next use reads the (possibly moved) file again.</summary>
        internal static void Unload()
        {
            lock (s_Lock)
            {
                s_Store = null;
            }
        }

        private static Store Load()
        {
            if (s_Store == null)
            {
                s_Store = new Store();
                string path = FilePath;
                if (File.Exists(path))
                {
                    try
                    {
                        s_Store = (Store)JsonSerializer.Create(s_Settings).Deserialize(new StringReader(File.ReadAllText(path)), typeof(Store)) ?? new Store();
                    }
                    catch (JsonException e)
                    {
                        Debug.LogWarning("PlayerPrefs: could not read " + path + ": " + e.Message);
                    }
                }
            }
            return s_Store;
        }

        private static void Write()
        {
            StringWriter writer = new StringWriter();
            JsonSerializer.Create(s_Settings).Serialize(writer, s_Store);
            // Each change reaches the file at once here, whereas Unity keeps changes in memory
            // until Save is called or the application quits.
            File.WriteAllText(FilePath, writer.ToString());
        }

        private static void Remove(Store store, string key)
        {
            store.Ints.Remove(key);
            store.Floats.Remove(key);
            store.Strings.Remove(key);
        }

        public static void SetInt(string key, int value)
        {
            lock (s_Lock)
            {
                Store store = Load();
                Remove(store, key);
                store.Ints[key] = value;
                Write();
            }
        }

        public static void SetFloat(string key, float value)
        {
            lock (s_Lock)
            {
                Store store = Load();
                Remove(store, key);
                store.Floats[key] = value;
                Write();
            }
        }

        public static void SetString(string key, string value)
        {
            lock (s_Lock)
            {
                Store store = Load();
                Remove(store, key);
                store.Strings[key] = value ?? "";
                Write();
            }
        }

        public static int GetInt(string key, int defaultValue)
        {
            lock (s_Lock)
            {
                int value;
                return Load().Ints.TryGetValue(key, out value) ? value : defaultValue;
            }
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            lock (s_Lock)
            {
                float value;
                return Load().Floats.TryGetValue(key, out value) ? value : defaultValue;
            }
        }

        public static float GetFloat(string key)
        {
            return GetFloat(key, 0f);
        }

        public static string GetString(string key, string defaultValue)
        {
            lock (s_Lock)
            {
                string value;
                return Load().Strings.TryGetValue(key, out value) ? value : defaultValue;
            }
        }

        public static string GetString(string key)
        {
            return GetString(key, "");
        }

        public static bool HasKey(string key)
        {
            lock (s_Lock)
            {
                Store store = Load();
                return store.Ints.ContainsKey(key) || store.Floats.ContainsKey(key) || store.Strings.ContainsKey(key);
            }
        }
    }
}
