// Stand-in for the Unity engine (UnityEngine): Screen, Input, Cursor, SystemInfo, Random, Caching,
// KeyCode, CursorMode and UnityException. There is no device here: no key is ever down.
using System;
using System.IO;

namespace UnityEngine
{
    public class UnityException : Exception
    {
        public UnityException()
            : base("A Unity Runtime error occurred!")
        {
        }

        public UnityException(string message)
            : base(message)
        {
        }

        public UnityException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    public enum KeyCode
    {
        None = 0,
        Tab = 9,
        Return = 13,
        Y = 121,
        Z = 122,
        KeypadEnter = 271,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        F11 = 292,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        RightAlt = 307,
        LeftAlt = 308,
        RightCommand = 309,
        LeftCommand = 310,
        LeftWindows = 311,
        RightWindows = 312,
        AltGr = 313,
    }

    public enum CursorMode
    {
        Auto = 0,
        ForceSoftware = 1,
    }

    /// <summary>A window of 1920 x 1080 unless SetResolution says otherwise.</summary>
    public static class Screen
    {
        private static int s_Width = 1920;
        private static int s_Height = 1080;

        public static int width
        {
            get { return s_Width; }
        }

        public static int height
        {
            get { return s_Height; }
        }

        public static bool fullScreen { get; set; }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            s_Width = width;
            s_Height = height;
            // Screen.width and height change at once here, whereas Unity applies a resolution
            // switch only after the current frame has finished.
            fullScreen = fullscreen;
            Canvas.FitRootCanvasesToScreen();
        }
    }

    public static class Input
    {
        public static bool GetKey(KeyCode key)
        {
            return false;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return false;
        }

        public static bool anyKeyDown
        {
            get { return false; }
        }

        public static Vector3 mousePosition
        {
            // Always the origin here, whereas Unity reports the pointer's position in screen
            // pixels.
            get { return Vector3.zero; }
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;

        internal static Texture2D s_Texture;

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            // Only the texture is kept: hotspot and cursorMode are ignored and no real pointer
            // changes, unlike Unity, where the hotspot sets the cursor's click point.
            s_Texture = texture;
        }
    }

    public static class SystemInfo
    {
        public static int processorCount
        {
            get { return Environment.ProcessorCount; }
        }

        /// <summary>The machine's memory in megabytes (MemTotal of /proc/meminfo, else what .NET sees).</summary>
        public static int systemMemorySize
        {
            get
            {
                try
                {
                    foreach (string line in File.ReadLines("/proc/meminfo"))
                    {
                        if (line.StartsWith("MemTotal:"))
                        {
                            string[] parts = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                            return (int)(long.Parse(parts[1]) / 1024);
                        }
                    }
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
                return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
            }
        }
    }

    public static class Random
    {
        private static readonly System.Random s_Random = new System.Random();

        /// <summary>A float in [min, max].</summary>
        public static float Range(float min, float max)
        {
            // NextDouble stays below 1, so max comes out only through float rounding, while
            // Unity's float Range can return max itself.
            return min + (float)s_Random.NextDouble() * (max - min);
        }

        /// <summary>An int in [min, max), or min when max &lt;= min.</summary>
        public static int Range(int min, int max)
        {
            return max > min ? s_Random.Next(min, max) : min;
        }
    }

    public static class Caching
    {
        /// <summary>Nothing is downloaded or cached here.</summary>
        public static bool ClearCache()
        {
            return true;
        }
    }
}
