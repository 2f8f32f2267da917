// Stand-in for the Unity engine (UnityEngine.Networking): UnityWebRequest. There is no network
// here: a file:// address is read at once; any other address fails with an error.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] m_Data;

        public byte[] data
        {
            get { return m_Data; }
        }

        public string text
        {
            get { return m_Data != null ? Encoding.UTF8.GetString(m_Data) : null; }
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public class UnityWebRequest : IDisposable
    {
        private UnityWebRequest(string url)
        {
            m_Url = url;
            downloadHandler = new DownloadHandler();
        }

        private readonly string m_Url;

        public bool isDone { get; private set; }

        /// <summary>Null on success.</summary>
        public string error { get; private set; }

        public DownloadHandler downloadHandler { get; private set; }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri);
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            UnityWebRequestAsyncOperation operation = new UnityWebRequestAsyncOperation();
            Uri uri;
            if (!Uri.TryCreate(m_Url, UriKind.Absolute, out uri))
            {
                error = "Cannot resolve destination host";
            }
            else if (!uri.IsFile)
            {
                error = "Cannot connect to destination host";
            }
            else
            {
                try
                {
                    // Off Windows, file:////tmp/x (an absolute path after "file:///") names the
                    // path //tmp/x, as the player reads it, not a network share.
                    string path = uri.IsUnc && Path.DirectorySeparatorChar == '/' ? uri.LocalPath.Replace('\\', '/') : uri.LocalPath;
                    downloadHandler.m_Data = File.ReadAllBytes(path);
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    error = "Cannot open file: " + e.Message;
                }
            }
            isDone = true;
            operation.SetDone();
            return operation;
        }

        public void Dispose()
        {
        }
    }
}
