/*
 * Copies, resizes and crops Texture2D images and wraps them as sprites. Resize and
 * CropToSmallerDimension both return RSG promises. Resize hands real scaling to
 * TextureScale.Bilinear, while the crop and the no-op resize resolve at once.
 */
using RSG;
using UnityEngine;

namespace CardCreator.Utils
{
    public static class TextureUtils
    {
        /// <summary>
        /// GetPixels32 throws UnityException when the texture is not CPU-readable. The catch then
        /// draws it into a temporary RenderTexture with point filtering and reads that back into a
        /// new readable texture. The source's filterMode is changed as a side effect.
        /// </summary>
        public static Texture2D GetClone(Texture2D myImage)
        {
            Color32[] tempPixels;
            RenderTexture renderTexture = null;

            try
            {
                tempPixels = myImage.GetPixels32();
            }
            catch (UnityException)
            {
                myImage.filterMode = FilterMode.Point;

                renderTexture = RenderTexture.GetTemporary(myImage.width, myImage.height);
                renderTexture.filterMode = FilterMode.Point;

                RenderTexture.active = renderTexture;
                Graphics.Blit(myImage, renderTexture);

                Texture2D myImageCopy = new Texture2D(myImage.width, myImage.height);
                myImageCopy.ReadPixels(new Rect(0, 0, myImage.width, myImage.height), 0, 0);
                myImageCopy.Apply();

                RenderTexture.active = null;
                myImage = myImageCopy;
                tempPixels = myImage.GetPixels32();
            }
            finally
            {
                if (renderTexture != null)
                {
                    RenderTexture.ReleaseTemporary(renderTexture);
                }
            }

            Texture2D clone = new Texture2D(myImage.width, myImage.height);
            clone.SetPixels32(tempPixels);

            return clone;
        }

        public static IPromise<Texture2D> Resize(Texture2D texture, int newMaxSize, bool synchronous = false)
        {
            // Scales so that the longer side equals newMaxSize, keeps the aspect ratio and floors
            // both sides: 400x200 with 100 gives ratio 0.25 and 100x50. If the longer side already
            // matches, the same texture object resolves, with no copy made.
            if (Mathf.Max(texture.width, texture.height) != newMaxSize)
            {
                float ratioToScale = texture.width > texture.height ? ((float)newMaxSize / (float)texture.width) : ((float)newMaxSize / (float)texture.height);

                int newWidth = Mathf.FloorToInt(texture.width * ratioToScale);
                int newHeight = Mathf.FloorToInt(texture.height * ratioToScale);

                return TextureScale.Bilinear(texture, newWidth, newHeight, synchronous);
            }
            else
            {
                var promise = new Promise<Texture2D>();
                promise.Resolve(texture);
                return promise;
            }
        }

        public static IPromise<Texture2D> CropToSmallerDimension(Texture2D texture, bool destroyInputTexture = true)
        {
            // halfSmallerDimension holds the full smaller side, which is the square's size. For
            // 300x200 the square is 200 and the start is (150-100, 100-100) = (50, 0), a centred
            // block.
            int halfSmallerDimension = Mathf.Min(texture.width, texture.height);

            int newWidth = halfSmallerDimension;
            int newHeight = halfSmallerDimension;

            int halfHeight = Mathf.FloorToInt(halfSmallerDimension / 2.0f);

            int startPositionX = Mathf.FloorToInt(texture.width / 2.0f) - halfHeight;
            int startPositionY = Mathf.FloorToInt(texture.height / 2.0f) - halfHeight;

            Color[] pixels = texture.GetPixels(startPositionX, startPositionY, newWidth, newHeight);

            // Destroying is safe only at this point, after GetPixels has copied the pixels out.
            if (destroyInputTexture)
            {
                Object.Destroy(texture);
            }

            Texture2D resultTexture = new Texture2D(newWidth, newHeight, TextureFormat.RGBA32, false);
            resultTexture.SetPixels(pixels);
            // Builds no mipmaps and marks the result no longer readable, so GetPixels cannot read
            // it back later.
            resultTexture.Apply(false, true);

            Promise<Texture2D> promise = new Promise<Texture2D>();
            promise.Resolve(resultTexture);
            return promise;
        }

        public static Sprite GetSprite(Texture2D input)
        {
            // Uses a centred pivot; a null texture gives a null sprite.
            if (input != null)
            {
                return Sprite.Create(input, new Rect(0, 0, input.width, input.height), Vector2.one * 0.5f);
            }

            return null;
        }
    }
}
