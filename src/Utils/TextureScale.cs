using RSG;
using UnityEngine;

namespace CardCreator.Utils
{
    /// <summary>
    /// Texture resizing on the CPU.
    /// </summary>
    public static class TextureScale
    {
        /// <summary>
        /// A new texture of the given size whose pixels are bilinearly sampled from the source.
        /// The work is done at once on the calling thread, so the promise is resolved whether or
        /// not synchronous is asked for.
        /// </summary>
        public static IPromise<Texture2D> Bilinear(Texture2D texture, int newWidth, int newHeight, bool synchronous)
        {
            Color32[] source = texture.GetPixels32();
            int width = texture.width;
            int height = texture.height;
            Color32[] result = new Color32[newWidth * newHeight];
            float ratioX = newWidth > 1 ? (width - 1f) / (newWidth - 1f) : 0f;
            float ratioY = newHeight > 1 ? (height - 1f) / (newHeight - 1f) : 0f;

            for (int y = 0; y < newHeight; y++)
            {
                float sourceY = y * ratioY;
                int y0 = Mathf.FloorToInt(sourceY);
                int y1 = Mathf.Min(y0 + 1, height - 1);
                float ty = sourceY - y0;
                for (int x = 0; x < newWidth; x++)
                {
                    float sourceX = x * ratioX;
                    int x0 = Mathf.FloorToInt(sourceX);
                    int x1 = Mathf.Min(x0 + 1, width - 1);
                    float tx = sourceX - x0;
                    Color bottom = Color.Lerp(source[y0 * width + x0], source[y0 * width + x1], tx);
                    Color top = Color.Lerp(source[y1 * width + x0], source[y1 * width + x1], tx);
                    result[y * newWidth + x] = Color.Lerp(bottom, top, ty);
                }
            }

            Texture2D scaled = new Texture2D(newWidth, newHeight);
            scaled.SetPixels32(result);
            scaled.Apply();

            Promise<Texture2D> promise = new Promise<Texture2D>();
            promise.Resolve(scaled);
            return promise;
        }
    }
}
