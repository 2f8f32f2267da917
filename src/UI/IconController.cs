using CardCreator.Logic;
using UnityEngine;
using UnityEngine.UI;

namespace CardCreator.UI
{
    /// <summary>
    /// A simple controller to change the icon (image).
    /// </summary>
    public class IconController : MonoBehaviour
    {
        private const int MISSING_TEXTURE_SIZE = 32;

        /// <summary>
        /// Reference to the image element of the Icon Controller.
        /// </summary>
        [SerializeField]
        private RawImage image;

        /// <summary>
        /// Reference to the background image element of the Icon Controller.
        /// </summary>
        [SerializeField]
        private Image background;

        /// <summary>
        /// The icon reference for this icon controller.
        /// </summary>
        public Icon Icon { get; private set; }

        /// <summary>
        /// Refreshes the Icon Controller with the new values (color and visual).
        /// </summary>
        /// <param name="icon">The Icon struct with the reference data.</param>
        public void Refresh(Icon icon)
        {
            Icon = icon;

            // Load the visual icon image and show it.
            Texture2D texture = null;
            // When lookup fails, texture keeps whatever the out parameter returned, which is then
            // tiled as the missing-texture image in white.
            if (IconImageManager.TryGetIconTexture(icon.Image, out texture))
            {
                image.color = icon.PrimaryColor;
                image.texture = texture;
                SetUV(1, 1);
            }
            else
            {
                image.color = Color.white;
                SetMissingTexture(texture);
            }
            image.gameObject.SetActive(true);

            // Set the background color.
            background.color = icon.SecondaryColor;
            // The background shows only when the icon has image data, even if the texture was not
            // found.
            background.gameObject.SetActive(icon.Image.ContainsData());
        }

        /// <summary>
        /// Replaces the content of the icon with a missing texture icon.
        /// </summary>
        private void SetMissingTexture(Texture texture, float pixelSize = MISSING_TEXTURE_SIZE)
        {

            // Original Texture information.
            var pixelTextureSize = new Vector2(pixelSize, pixelSize);
            var totalSize = image.rectTransform.rect.size;
            // The UV is scaled so the 32-pixel missing texture tiles at native size. For example,
            // a 96 by 64 rect gives UV 3 by 2. The casts truncate, so a rect smaller than 32 gives
            // a scale of 0.
            var ratio = totalSize / pixelTextureSize;

            image.texture = texture;
            SetUV((int)ratio.x, (int)ratio.y);
        }

        /// <summary>
        /// Sets the Scale of the UV in the texture.
        /// </summary>
        /// <param name="x">The width scale factor.</param>
        /// <param name="y">The height scale factor.</param>
        private void SetUV(float x, float y)
        {
            Rect uv = image.uvRect;
            uv.Set(0, 0, x, y);
            image.uvRect = uv;
        }
    }

}
