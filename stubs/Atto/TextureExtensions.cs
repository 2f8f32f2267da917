// Stand-in for the Atto library (Atto.TextureExtensions): textures as sprites.
using UnityEngine;

namespace Atto
{
    public static class TextureExtensions
    {
        /// <summary>A sprite covering the whole texture, pivot at its centre; null for no texture.</summary>
        public static Sprite GetSprite(this Texture2D texture)
        {
            if (texture == null)
            {
                return null;
            }
            return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }
    }
}
