/*
 * Maps each cursor type to a texture loaded once from the Resources folder and applies it with
 * Unity's Cursor.SetCursor. The hotspot is worked out on each call from the texture's size and an
 * alignment chosen for that cursor type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CardCreator.Logic
{
    public class CursorManager
    {
        private static readonly string CursorsPath = "Cursors/";

        private Dictionary<CursorType, Texture2D> cursors;

        public CursorManager()
        {
            cursors = new Dictionary<CursorType, Texture2D>();
            // A null texture makes Cursor.SetCursor go back to the system cursor, so Default needs
            // no asset.
            cursors[CursorType.Default] = null;
            // Paths are relative to a Resources folder, here its Cursors subfolder.
            cursors[CursorType.HorizontalResize] = Resources.Load<Texture2D>($"{CursorsPath}HorizontalResize");
            cursors[CursorType.VerticalResize] = Resources.Load<Texture2D>($"{CursorsPath}VerticalResize");
            cursors[CursorType.Hand] = Resources.Load<Texture2D>($"{CursorsPath}Hand");
        }

        public void SetCursor(CursorType cursor)
        {
            var cursorAsset = cursors[cursor];
            Vector2 hotspot;
            // Resize cursors click at their centre and the hand at its top middle; Default uses
            // the origin because it has no texture to measure.
            switch (cursor)
            {
                case CursorType.Default:
                    hotspot = Vector2.zero;
                    break;
                case CursorType.HorizontalResize:
                case CursorType.VerticalResize:
                    hotspot = GetHotspot(SpriteAlignment.Center, cursorAsset);
                    break;
                case CursorType.Hand:
                    hotspot = GetHotspot(SpriteAlignment.TopCenter, cursorAsset);
                    break;
                default:
                    hotspot = GetHotspot(SpriteAlignment.TopLeft, cursorAsset);
                    break;
            }

            Cursor.SetCursor(cursorAsset, hotspot, CursorMode.Auto);
        }

        /// <summary>
        /// Hotspots are pixel offsets from the texture's top-left corner: for a 32 by 32 texture,
        /// Center gives (16, 16) and TopRight gives (32, 0). Alignments not listed fall back to the
        /// top-left.
        /// </summary>
        private Vector2 GetHotspot(SpriteAlignment alignment, Texture cursor)
        {
            switch (alignment)
            {
                case SpriteAlignment.Center:
                    return new Vector2(cursor.width / 2f, cursor.height / 2f);
                case SpriteAlignment.TopCenter:
                    return new Vector2(cursor.width / 2f, 0);
                case SpriteAlignment.TopLeft:
                    return Vector2.zero;
                case SpriteAlignment.TopRight:
                    return new Vector2(cursor.width, 0);
                case SpriteAlignment.LeftCenter:
                    return new Vector2(0, cursor.height / 2f);
                case SpriteAlignment.RightCenter:
                    return new Vector2(cursor.width, cursor.height / 2f);
                case SpriteAlignment.BottomLeft:
                    return new Vector2(0, cursor.height);
                case SpriteAlignment.BottomCenter:
                    return new Vector2(cursor.width / 2f, cursor.height);
                case SpriteAlignment.BottomRight:
                    return new Vector2(cursor.width, cursor.height);
            }

            return Vector2.zero;
        }
    }
}
