/*
 * Pairs a URL with a Texture2D and a TextureDetails size summary, rebuilt whenever the texture is
 * replaced, so MemSizeKb follows the current texture.
 */
using UnityEngine;

namespace CardCreator.Models
{
    public class TextureEntry
    {
        #region Public properties
        
        public string Url { get; private set; }
        public Texture2D Texture { get; private set; }

        public TextureDetails TextureDetails { get; private set; }

        public int MemSizeKb
        {
            get
            {
                return TextureDetails.MemSizeKB;
            }
        }
        
        #endregion

        #region Constructors
        
        public TextureEntry(string url, Texture2D texture)
        {
            this.Url = url;
            // A null texture here leaves Texture and TextureDetails unset.
            this.RefreshTexture(texture);
        }

        #endregion

        #region Public methods

        public void DropTexture()
        {
            // Destroys the Unity texture and resets the details to those of no texture, so
            // MemSizeKb reads 0; the Texture property still refers to the destroyed object.
            UnityEngine.Object.Destroy(this.Texture);
            this.TextureDetails = new TextureDetails(null);
        }

        public void RefreshTexture(Texture2D texture)
        {
            // Null is ignored, and the previous texture and details stay.
            if (texture != null)
            {
                this.Texture = texture;
                this.TextureDetails = new TextureDetails(texture);
            }
        }

        #endregion
    }
}
