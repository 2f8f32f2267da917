using System;
using System.Collections;
using CardCreator.UI.Helpers;
using RSG;
using UnityEngine;
using UnityEngine.Networking;

namespace CardCreator.Utils
{
    /// <summary>
    /// Loads images from URLs (file:// included) with UnityWebRequest. Each request runs as a
    /// coroutine on a hidden helper object and settles its promise when it ends.
    /// </summary>
    public class TinyBrowser
    {
        private MonoBehaviour coroutineRunner;

        /// <summary>
        /// The promise is rejected when the request fails or the data is not an image.
        /// </summary>
        public IPromise<Texture2D> GetTexture(string url, bool nonReadable)
        {
            if (coroutineRunner == null)
            {
                coroutineRunner = new GameObject("TinyBrowser").AddComponent<DummyMonoBehaviour>();
            }
            Promise<Texture2D> promise = new Promise<Texture2D>();
            coroutineRunner.StartCoroutine(DownloadTexture(url, nonReadable, promise));
            return promise;
        }

        private IEnumerator DownloadTexture(string url, bool nonReadable, Promise<Texture2D> promise)
        {
            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();

                if (request.error != null)
                {
                    promise.Reject(new Exception(request.error));
                }
                else
                {
                    Texture2D texture = new Texture2D(2, 2);
                    if (texture.LoadImage(request.downloadHandler.data, nonReadable))
                    {
                        promise.Resolve(texture);
                    }
                    else
                    {
                        promise.Reject(new Exception("The data is not a PNG or JPG image: " + url));
                    }
                }
            }
        }
    }
}
