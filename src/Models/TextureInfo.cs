/*
 * Mutable public-field description of a picture source: a mode, an icon, a URL, an offset and a
 * zoom. Clone builds a new Icon instead of reusing the current one.
 */
using System;
using UnityEngine;

namespace CardCreator.Models
{
    public class TextureInfo : ICloneable
    {        
        public ImageMode mode;
        public Icon icon;
        public string url;
        public Vector2 offset;
        public float zoom;

        #region Constructors
        
        /// <summary>
        /// Defaults: Illustration mode, icon over empty image data, empty URL, no offset, zoom 1.
        /// </summary>
        public TextureInfo()
        {
            this.mode = ImageMode.Illustration;
            this.icon = new Icon(new IconImageData());
            this.url = string.Empty;
            this.offset = Vector2.zero;
            this.zoom = 1f;
        }
        
        public TextureInfo(ImageMode mode, Icon icon, string url, Vector2 offset, float zoom)
        {
            this.mode = mode;
            this.icon = icon;
            this.url = url;
            this.offset = offset;
            this.zoom = zoom;
        }

        #endregion
        
        #region Public methods
        
        public object Clone()
        {
            // The icon image is rebuilt from its set and icon names only when it exists and
            // ContainsData reports data; otherwise empty image data is used. Both colors, the URL,
            // the offset and the zoom carry over.
            var imageData = (icon.Image != null && icon.Image.ContainsData())
                            ? new IconImageData(icon.Image.IconSetName, icon.Image.IconName)
                            : new IconImageData();
            return new TextureInfo(mode,
                                   new Icon(imageData, icon.PrimaryColor, icon.SecondaryColor),
                                   url,
                                   offset,
                                   zoom);
        }
        
        #endregion
    }
}
