// Stand-in for the Unity engine (UnityEngine): Debug and LogType. Messages go to the console and to
// <persistentDataPath>/Player.log, and raise Application.logMessageReceived, as the player does.
using System;
using System.Diagnostics;
using System.IO;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4,
    }

    public static class Debug
    {
        private static readonly object s_Lock = new object();
        private static string s_StartedLogPath;
        [ThreadStatic]
        private static bool s_InHandler;

        public static void Log(object message)
        {
            // Log passes an empty stack trace, and so does LogWarning below, so logMessageReceived
            // handlers get none for these messages. Unity by default hands them the script call
            // stack for Log and Warning messages too.
            Write(LogType.Log, ToText(message), "");
        }

        public static void Log(object message, Object context)
        {
            Log(message);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, ToText(message), "");
        }

        public static void LogWarning(object message, Object context)
        {
            LogWarning(message);
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            LogWarning(string.Format(format, args));
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, ToText(message), new StackTrace(1, true).ToString());
        }

        public static void LogError(object message, Object context)
        {
            Write(LogType.Error, ToText(message), new StackTrace(1, true).ToString());
        }

        public static void LogException(Exception exception)
        {
            if (exception == null)
            {
                return;
            }
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
        }

        public static void LogException(Exception exception, Object context)
        {
            LogException(exception);
        }

        private static string ToText(object message)
        {
            return message == null ? "Null" : message.ToString();
        }

        private static void Write(LogType type, string condition, string stackTrace)
        {
            string text = condition;
            if ((type == LogType.Error || type == LogType.Exception || type == LogType.Assert) && stackTrace.Length > 0)
            {
                text += Environment.NewLine + stackTrace;
            }
            lock (s_Lock)
            {
                if (type == LogType.Log)
                {
                    Console.WriteLine(text);
                }
                else
                {
                    Console.Error.WriteLine(type + ": " + text);
                }
                AppendToPlayerLog(text);
            }
            // A handler that logs again would recurse forever; Unity drops such nested messages too.
            if (s_InHandler)
            {
                return;
            }
            s_InHandler = true;
            try
            {
                Application.RaiseLogMessage(condition, stackTrace, type);
            }
            finally
            {
                s_InHandler = false;
            }
        }

        private static void AppendToPlayerLog(string text)
        {
            try
            {
                string path = Path.Combine(Application.persistentDataPath, "Player.log");
                if (s_StartedLogPath != path)
                {
                    // The player starts a fresh log each run and keeps the previous one.
                    s_StartedLogPath = path;
                    if (File.Exists(path))
                    {
                        File.Copy(path, Path.Combine(Path.GetDirectoryName(path), "Player-prev.log"), true);
                        File.Delete(path);
                    }
                }
                File.AppendAllText(path, text + Environment.NewLine + Environment.NewLine);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
