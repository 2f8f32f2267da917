// Stand-in for the Unity engine (UnityEngine): Sprite, made from a texture (its rect, pivot and borders
// aren't used here).
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        private Sprite()
        {
        }

        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f, 0, SpriteMeshType.Tight, default(Vector4));
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return Create(texture, rect, pivot, pixelsPerUnit, 0, SpriteMeshType.Tight, default(Vector4));
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
        {
            if (texture == null)
            {
                Debug.LogError("Sprite.Create: the texture is null");
                return null;
            }
            // The pixelsPerUnit, extrude and meshType arguments are also ignored; Unity uses
            // pixelsPerUnit to size a sprite in world units.
            Sprite sprite = new Sprite();
            sprite.texture = texture;
            sprite.name = texture.name;
            return sprite;
        }
    }
}
