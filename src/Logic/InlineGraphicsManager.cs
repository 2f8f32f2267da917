/*
 * Keeps a name-keyed set of user inline graphics next to a list of icon-gallery names, and reports
 * add, edit, rename, tint, remove and clear changes through one event system. Each change sets a
 * dirty flag, and GetAll and GetAvailableNames rebuild their cached lists only when it is set,
 * handing back the same list instances each time. Textures whose larger side exceeds the size
 * limit are resized asynchronously before a sprite is built, so adds and edits of large textures
 * finish after the call returns. Gallery icons never enter the dictionary: Get with a callback
 * builds a fresh graphic for them and caches its sprite under the full name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CardCreator.Events;
using CardCreator.Utils;
using UnityEngine;

namespace CardCreator.Logic
{
    [Serializable]
    public class InlineGraphic
    {
        public Guid Id;
        /// <summary>
        /// Name is the manager's dictionary key, so renames go through RenameInlineGraphic to keep
        /// the key and this field in step.
        /// </summary>
        public string Name;
        public string TextureUri;
        public Sprite Sprite;
        /// <summary>
        /// Gallery graphics built by the callback form of Get get Color.clear here.
        /// </summary>
        public Color Tint;
        public Vector2 Offset;
        public Vector2 Scale;
    }

    public class InlineGraphicsManager : Manager
    {
        /// <summary>
        /// Limit in pixels on the larger side: a 200x64 texture exceeds it and is resized, while a
        /// 128x40 texture is used as is.
        /// </summary>
        private static readonly int TextureMaxSize = 128;

        /// <summary>
        /// Every notification goes out through this one system, not just adds: edit, remove,
        /// rename, tint and clear events share it.
        /// </summary>
        public EventSystem Events => inlineGraphicsAddEvent;

        private EventSystem inlineGraphicsAddEvent;

        /// <summary>
        /// Keyed by InlineGraphic.Name; adding under an existing name replaces that entry.
        /// </summary>
        private Dictionary<string, InlineGraphic> graphics;
        private List<InlineGraphic> graphicListCache;
        /// <summary>
        /// Entries have the form "set/icon"; membership here makes the callback form of Get load
        /// from the gallery.
        /// </summary>
        private List<string> graphicIconGalleryNameListCache;
        private List<string> graphicNameListCache;

        /// <summary>
        /// Keyed by the full "set/icon" name and filled by LoadGalleryIcon; nothing in this class
        /// clears it.
        /// </summary>
        private Dictionary<string, Sprite> spriteIconGalleryCache;

        /// <summary>
        /// Set by every change and cleared only in RebuildCache.
        /// </summary>
        private bool dirty;

        public InlineGraphicsManager()
        {
            inlineGraphicsAddEvent = new EventSystem(false);
            graphics = new Dictionary<string, InlineGraphic>();
            graphicListCache = new List<InlineGraphic>();
            graphicIconGalleryNameListCache = new List<string>();
            graphicNameListCache = new List<string>();

            spriteIconGalleryCache = new Dictionary<string, Sprite>();

            // Starting dirty makes the first read build the caches.
            dirty = true;
        }

        /// <summary>
        /// For a set "A" holding icons "x" and "y" this yields "A/x" and "A/y"; the list is rebuilt
        /// from scratch and marked dirty so the name list picks it up.
        /// </summary>
        public void InitializeIconGalleryNameList()
        {
            graphicIconGalleryNameListCache.Clear();
            foreach (string iconSetName in IconImageManager.GetIconSetNames())
            {
                foreach (string iconName in IconImageManager.GetIconNames(iconSetName))
                {
                    graphicIconGalleryNameListCache.Add(iconSetName + "/" + iconName);
                }
            }

            dirty = true;
        }

        /// <summary>
        /// A null list leaves only gallery names; each entry goes through Add, so each one raises
        /// an add event.
        /// </summary>
        public void Initialize(List<InlineGraphic> inlineGraphicList)
        {
            RebuildCache();
            InitializeIconGalleryNameList();
            if (inlineGraphicList != null)
            {
                for (int i = 0; i < inlineGraphicList.Count; i++)
                {
                    Add(inlineGraphicList[i]);
                }
            }
        }

        /// <summary>
        /// Looks only at stored graphics, so a gallery name gives null here.
        /// </summary>
        public InlineGraphic Get(string name)
        {
            InlineGraphic result = null;
            graphics.TryGetValue(name, out result);
            return result;
        }

        /// <summary>
        /// A gallery name wins over a stored graphic of the same name, and the callback may run
        /// later when a resize is needed.
        /// </summary>
        public void Get(string name, Action<InlineGraphic> onComplete)
        {
            if (graphicIconGalleryNameListCache.Contains(name))
            {
                InlineGraphic result = null;
                result = new InlineGraphic
                {
                    Name = name,
                    Tint = Color.clear
                };

                // Gallery names were built as "set/icon", so parts 0 and 1 recover the set and the
                // icon.
                string[] splittedName = name.Split('/');
                LoadGalleryIcon(result, splittedName[0], splittedName[1], onComplete);

                return;
            }

            InlineGraphic normalResult = null;
            graphics.TryGetValue(name, out normalResult);
            onComplete.Invoke(normalResult);
        }

        void LoadGalleryIcon(InlineGraphic result, string iconSetName, string iconName, Action<InlineGraphic> onComplete)
        {
            // On a cache hit the callback runs at once with the stored sprite.
            if (spriteIconGalleryCache.ContainsKey(result.Name))
            {
                result.Sprite = spriteIconGalleryCache[result.Name];
                onComplete.Invoke(result);
                return;
            }

            IconImageManager.TryGetIconSprite(iconSetName, iconName, out result.Sprite, false);
            Texture2D texture = result.Sprite.texture;
            // Oversized icons are shrunk first and only the resized sprite is cached; on failure
            // the callback still receives the unresized sprite, which is not cached, so a later
            // call tries again.
            if (texture != null && Mathf.Max (texture.width, texture.height) > TextureMaxSize)
            {
                TextureUtils.Resize (texture, TextureMaxSize, true).Done (resizedTexture => {
                    result.Sprite = TextureUtils.GetSprite(resizedTexture);
                    spriteIconGalleryCache[result.Name] = result.Sprite;
                    onComplete.Invoke(result);
                }, exception => {
                    Debug.Log ("Error resizing InlineGraphics GalleryIcon texture");
                    Debug.LogException (exception);
                    onComplete.Invoke(result);
                });
            }
            else
            {
                spriteIconGalleryCache.Add(result.Name, result.Sprite);
                onComplete.Invoke(result);
            }
        }

        /// <summary>
        /// Gallery names come first, then stored names; the returned list is the shared cache,
        /// refilled on the next rebuild after a change.
        /// </summary>
        public List<string> GetAvailableNames()
        {
            RebuildCache();
            return graphicNameListCache;
        }

        public List<InlineGraphic> GetAll()
        {
            RebuildCache();
            return graphicListCache;
        }

        /// <summary>
        /// Does nothing unless a change has happened since the last rebuild.
        /// </summary>
        void RebuildCache()
        {
            if (dirty)
            {
                graphicListCache.Clear();
                graphicListCache.AddRange(graphics.Values);
                graphicNameListCache.Clear();
                graphicNameListCache.AddRange(graphicIconGalleryNameListCache);
                foreach (InlineGraphic graphic in graphicListCache)
                {
                    graphicNameListCache.Add(graphic.Name);
                }
                dirty = false;
            }
        }

        public void Add(InlineGraphic inlineGraphic)
        {
            // Replacing an existing name still raises an add event, not an edit event.
            graphics[inlineGraphic.Name] = inlineGraphic;
            
            dirty = true;
            inlineGraphicsAddEvent.TriggerEvent(new InlineGraphicsAddEvent(inlineGraphic));
        }

        /// <summary>
        /// Each call creates a new Id; if the resize fails, nothing is added and no event fires.
        /// </summary>
        public void Add(string name, string textureUri, Texture2D texture, Color tint, Vector2 scale, Vector2 offset)
        {
            if (Mathf.Max(texture.width, texture.height) > TextureMaxSize)
            {
                TextureUtils.Resize (texture, TextureMaxSize, false).Done (resizedTexture => {
                    Add(CreateInlineGraphic(name, textureUri, resizedTexture, tint, scale, offset));
                }, exception => {
                    Debug.Log ("Error resizing InlineGraphics texture");
                    Debug.LogException (exception);
                });
            }
            else
            {
                Add(CreateInlineGraphic(name, textureUri, texture, tint, scale, offset));
            }
        }

        public void Edit(string name, string textureUri, Texture2D texture, Color tint, Vector2 scale, Vector2 offset)
        {
            // An unknown name does nothing and raises no event.
            if (graphics.TryGetValue(name, out InlineGraphic graphic))
            {
                // The previous values are captured before any change so the edit event can carry
                // both old and new state, even when the update lands later after a resize.
                var lastSprite = graphic.Sprite;
                var lastTint = graphic.Tint;
                var lastScale = graphic.Scale;
                var lastOffset = graphic.Offset;
                if (texture != null && Mathf.Max(texture.width, texture.height) > TextureMaxSize)
                {
                    TextureUtils.Resize(texture, TextureMaxSize, false).Done(resizedTexture =>
                    {
                        EditInlineGraphic(graphic, textureUri, resizedTexture, tint, scale, offset);

                        dirty = true;
                        inlineGraphicsAddEvent.TriggerEvent(new InlineGraphicsEditEvent(graphic, lastSprite, lastTint, lastScale, lastOffset));
                    }, exception =>
                    {
                        Debug.Log("Error resizing InlineGraphics texture");
                        Debug.LogException(exception);
                    });
                }
                else
                {
                    EditInlineGraphic(graphic, textureUri, texture, tint, scale, offset);

                    dirty = true;
                    inlineGraphicsAddEvent.TriggerEvent(new InlineGraphicsEditEvent(graphic, lastSprite, lastTint, lastScale, lastOffset));
                }
            }
        }

        /// <summary>
        /// Returns false and raises no event for an unknown name.
        /// </summary>
        public bool Remove(string name)
        {
            bool hasRemoved = false;
            if (graphics.TryGetValue(name, out InlineGraphic graphic))
            {
                hasRemoved = graphics.Remove(name);

                dirty = true;
                inlineGraphicsAddEvent.TriggerEvent(new InlineGraphicsRemoveEvent(graphic));
            }

            return hasRemoved;
        }

        public bool RenameInlineGraphic(string lastName, string newName)
        {
            bool hasRenamed = false;
            // A name that another graphic already has is refused, and nothing changes.
            if (graphics.TryGetValue(lastName, out InlineGraphic graphic) && !graphics.ContainsKey(newName))
            {
                // The field is set before re-keying so the dictionary key and Name agree
                // afterwards.
                graphic.Name = newName;
                graphics.Remove(lastName);
                graphics.Add(newName, graphic);
                hasRenamed = true;

                dirty = true;
                inlineGraphicsAddEvent.TriggerEvent(new InlineGraphicsRenameEvent(graphic, lastName, newName));
            }

            return hasRenamed;
        }

        /// <summary>
        /// Returns false and raises no event for an unknown name; the event carries both the old
        /// and the new tint.
        /// </summary>
        public bool ChangeTint(string name, Color tint)
        {
            bool hasChanged = false;
            if (graphics.TryGetValue(name, out InlineGraphic graphic))
            {
                var lastTint = graphic.Tint;
                graphic.Tint = tint;
                hasChanged = true;

                dirty = true;
                inlineGraphicsAddEvent.TriggerEvent(new InlineGraphicsChangeTintEvent(graphic, lastTint, tint));
            }

            return hasChanged;
        }

        /// <summary>
        /// Removes only stored graphics; gallery names and cached gallery sprites stay.
        /// </summary>
        public void Clear()
        {
            graphics.Clear();

            dirty = true;
            inlineGraphicsAddEvent.TriggerEvent(new InlineGraphicsClearEvent());
        }

        static InlineGraphic CreateInlineGraphic(string name, string textureUri, Texture2D texture, Color tint, Vector2 scale, Vector2 offset)
        {
            return new InlineGraphic
            {
                Id = Guid.NewGuid(),
                Name = name,
                TextureUri = textureUri,
                Sprite = TextureUtils.GetSprite(texture),
                Tint = tint,
                Scale = scale,
                Offset = offset
            };
        }

        static void EditInlineGraphic(InlineGraphic graphic, string textureUri, Texture2D texture, Color tint, Vector2 scale, Vector2 offset)
        {
            graphic.Tint = tint;
            graphic.Scale = scale;
            graphic.Offset = offset;
            // A null texture keeps both the current sprite and TextureUri, even when a new URI is
            // passed.
            if (texture != null)
            {
                graphic.TextureUri = textureUri;
                graphic.Sprite = TextureUtils.GetSprite(texture);
            }
        }
    }
}
