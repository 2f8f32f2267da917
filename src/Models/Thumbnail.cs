/*
 * Holds a card preview texture and asks the preview manager to render new ones. The base class
 * falls back to a shared default texture while none is set, and raises onThumbnailChanged whenever
 * the texture is replaced or cleared. The card subclass sends requests to a shared
 * CardPreviewManager and stores each returned texture through the same SetTexture path.
 */
using System;

using Atto;
using CardCreator.Logic;

using UnityEngine;

using Resources = UnityEngine.Resources;
using RSG;

namespace CardCreator.Models {

    /// <summary>
    /// Holds thumbnail data (ex: texture)
    /// </summary>
    public class Thumbnail {

        public event Action onThumbnailChanged;

        protected static CardPreviewManager thumbnailGenerator;
        /// <summary>
        /// Resolved from Core on first use and shared by all thumbnails through the static field.
        /// </summary>
        protected static CardPreviewManager ThumbnailGenerator {
            get {
                if(thumbnailGenerator == null) {
                    thumbnailGenerator = Core.Get<CardPreviewManager>();
                }
                return thumbnailGenerator;
            }
        }

        private static Texture2D defaultTexture;
        private static Texture2D DefaultTexture {
            get {
                if(defaultTexture == null) {
                    defaultTexture = Resources.Load("Export View/FrontCard") as Texture2D;
                }
                return defaultTexture;
            }
        }
        

        /// <summary>
        /// Falls back to the default texture while no texture is stored.
        /// </summary>
        public Texture2D Texture {
            get {
                return (texture != null)? texture : DefaultTexture;
            }
        }

        protected Texture2D texture;
        protected DateTime lastUpdate;
        public bool WaitingForThumbnail { get; protected set; }

        public Thumbnail(Texture2D texture = null) {
            this.texture    = texture;
            lastUpdate      = DateTime.Now;
        }

        
        /// <summary>
        /// Set the texture for this resource
        /// </summary>
        /// <param name="newTexture"></param>
        public void SetTexture(Texture2D newTexture) {
            // Setting the texture already held does nothing, so listeners are not notified and
            // lastUpdate keeps its value.
            if(newTexture == texture) {
                return;
            }
            texture     = newTexture;
            UpdateTextureState();
        }

        /// <summary>
        /// Unlike SetTexture, this notifies listeners even when no texture was held.
        /// </summary>
        public void Clear() {
            texture = null;
            UpdateTextureState();
        }

        private void UpdateTextureState()
        {
            lastUpdate = DateTime.Now;
            if(onThumbnailChanged != null) {
                onThumbnailChanged();
            }
        }
    }


    public class CardThumbnail : Thumbnail {

        /// <summary>
        /// Fixed per instance, so every request for the same side of this thumbnail reuses one
        /// preview id.
        /// </summary>
        private Guid                    frontThumbnailId;
        private Guid                    backThumbnailId;

        public CardThumbnail(Texture2D texture = null) : base(texture) {
            frontThumbnailId    = Guid.NewGuid();
            backThumbnailId     = Guid.NewGuid();
        }

        public IPromise<Texture2D> RequestThumbnail(CardInfo card, float maxSize = 512f, CardSide side = CardSide.Front, bool showBleeding = false) {
            WaitingForThumbnail     = true;
            Guid thumbnailId        = Guid.NewGuid();
            // A side other than Front or Back keeps the fresh Guid made above.
            switch(side) {
                case CardSide.Front:
                    thumbnailId     = frontThumbnailId;
                    break;
                case CardSide.Back:
                    thumbnailId     = backThumbnailId;
                    break;
            }

            var request             = ThumbnailGenerator.RequestPreview(thumbnailId, card, side, maxSize, showBleeding, true);
            // The response handler stores the texture and clears WaitingForThumbnail. The same
            // promise is returned so callers can chain on it too.
            request.Done(OnRequestThumbnailResponse);
            return request;
        }

        private void OnRequestThumbnailResponse(Texture2D textureResponse) {
            SetTexture(textureResponse);
            WaitingForThumbnail = false;
        }
    }
}
