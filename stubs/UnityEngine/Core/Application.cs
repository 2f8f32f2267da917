// Stand-in for the Unity engine (UnityEngine): Application, the player's paths, version and quit.
using System;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        internal static string s_PersistentDataPathOverride;

        public static event LogCallback logMessageReceived;

        /// <summary>Asked by Quit; a handler returning false cancels the quit.</summary>
        public static event Func<bool> wantsToQuit;

        public static event Action quitting;

        public static string productName
        {
            // The name is fixed here; in Unity it comes from the project's player settings.
            get { return "CardCreator"; }
        }

        /// <summary>"&lt;program folder&gt;/CardCreator_Data", as in a built player.</summary>
        public static string dataPath
        {
            get { return AppContext.BaseDirectory.TrimEnd('/', '\\').Replace('\\', '/') + "/" + productName + "_Data"; }
        }

        public static string streamingAssetsPath
        {
            get { return dataPath + "/StreamingAssets"; }
        }

        /// <summary>~/.config/unity3d/CardCreator, unless EngineLoop.SetPersistentDataPath chose another folder.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = s_PersistentDataPathOverride;
                if (string.IsNullOrEmpty(path))
                {
                    string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                    // Unity on Linux also puts a company-name folder between unity3d and the
                    // product name; this stub leaves it out.
                    path = Path.Combine(home, ".config", "unity3d", productName);
                }
                Directory.CreateDirectory(path);
                return path.Replace('\\', '/');
            }
        }

        public static string temporaryCachePath
        {
            get
            {
                string path = Path.Combine(Path.GetTempPath(), productName);
                Directory.CreateDirectory(path);
                return path.Replace('\\', '/');
            }
        }

        /// <summary>The running program's version (its entry assembly's), e.g. "1.0".</summary>
        public static string version
        {
            get
            {
                // Unity returns the version string set in the player settings; this stub builds it
                // from the entry assembly's version instead, and gives "1.0" when there is none.
                Assembly entry = Assembly.GetEntryAssembly();
                Version v = entry != null ? entry.GetName().Version : null;
                if (v == null)
                {
                    return "1.0";
                }
                if (v.Revision > 0)
                {
                    return v.ToString(4);
                }
                return v.Build > 0 ? v.ToString(3) : v.ToString(2);
            }
        }

        public static bool isEditor
        {
            // This stub always reports a built player, unlike Unity, which gives true when running
            // inside the editor.
            get { return false; }
        }

        public static bool isPlaying
        {
            // This stub always reports true, unlike Unity, which gives false in the editor outside
            // play mode.
            get { return true; }
        }

        /// <summary>There is no browser to open here: the address is only logged.</summary>
        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
        }

        /// <summary>Asks wantsToQuit; unless refused, calls OnApplicationQuit, raises quitting and ends the frame loop.</summary>
        public static void Quit()
        {
            if (EngineLoop.HasQuit)
            {
                return;
            }
            Func<bool> ask = wantsToQuit;
            if (ask != null)
            {
                bool allowed = true;
                foreach (Func<bool> handler in ask.GetInvocationList())
                {
                    try
                    {
                        allowed &= handler();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
                if (!allowed)
                {
                    return;
                }
            }
            foreach (MonoBehaviour behaviour in SceneRegistry.Behaviours())
            {
                if (!behaviour.m_Destroyed && behaviour.m_Awoken)
                {
                    Lifecycle.Call(behaviour, "OnApplicationQuit");
                }
            }
            Action onQuitting = quitting;
            if (onQuitting != null)
            {
                foreach (Action handler in onQuitting.GetInvocationList())
                {
                    try
                    {
                        handler();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
            EngineLoop.SetQuit();
        }

        internal static void RaiseLogMessage(string condition, string stackTrace, LogType type)
        {
            LogCallback handler = logMessageReceived;
            if (handler != null)
            {
                handler(condition, stackTrace, type);
            }
        }
    }
}
