/*
 * Wraps one card's info with four thumbnails, in the fixed order front, back, front with bleed and
 * back with bleed, and exposes each one's texture and waiting state. RequestUpdate and
 * ClearThumbnail turn their four flags into calls on the matching thumbnail through GetThumbnail,
 * and RequestUpdate combines the selected requests into one promise. Each thumbnail's change event
 * is forwarded as onCardThumbnailChanged, so listeners hear about a change to any of the four.
 */
using System;
using System.Collections.Generic;
using Atto;
using CardCreator.Logic;
using RSG;
using UnityEngine;

namespace CardCreator.Models
{
    /// <summary>
    /// This holds the Card Info, Formats, Settings, Textures,
    /// and also has a method for Requesting the thumbnails.
    /// </summary>
    [Serializable]
    public class ExportManagerCardData
    {
        /// <summary>
        /// Default limit passed to each thumbnail request when RequestUpdate is called without a
        /// maxSize.
        /// </summary>
        private const int THUMBNAIL_MAX_SIZE = 512;

        /// <summary>
        /// Holds exactly four entries after construction; the private getters below read them by
        /// fixed index.
        /// </summary>
        private CardThumbnail[] thumbnails;

        #region Properties
        public CardInfo CardInfo { get; private set; }
        public CardFormat CardFormat
        {
            get
            {
                // Looked up in the project's formats on every access and never cached, so a change
                // to the card's format takes effect at once; List.Find gives null when no format
                // has the card's FormatId.
                return Core.Get<ProjectManager>().Formats.Find(
                    (x) => { return x.Id == CardInfo.FormatId; });
            }
        }

        public LayoutSettings Settings { get { return CardFormat.LayoutSettings; } }

        public Texture2D FrontTexture { get { return frontThumbnail.Texture; } }
        public Texture2D BackTexture { get { return backThumbnail.Texture; } }
        public Texture2D FrontBleedTexture { get { return frontBleedThumbnail.Texture; } }
        public Texture2D BackBleedTexture { get { return backBleedThumbnail.Texture; } }

        public bool WaitingForThumbnail
        {
            get
            {
                // True while any one of the four thumbnails is still being generated.
                return
                    frontThumbnail.WaitingForThumbnail ||
                    backThumbnail.WaitingForThumbnail ||
                    frontBleedThumbnail.WaitingForThumbnail ||
                    backBleedThumbnail.WaitingForThumbnail;
            }
        } 
        #endregion /Properties

        #region Quick Getters
        private CardThumbnail frontThumbnail { get { return thumbnails[0]; } }
        private CardThumbnail backThumbnail { get { return thumbnails[1]; } }
        private CardThumbnail frontBleedThumbnail { get { return thumbnails[2]; } }
        private CardThumbnail backBleedThumbnail { get { return thumbnails[3]; } }
        #endregion /Quick Getters


        public event Action onCardThumbnailChanged;
        

        public ExportManagerCardData(
            CardInfo cardInfo,
            Texture2D front = null,
            Texture2D back = null)
        {
            CardInfo = cardInfo;
            thumbnails = new CardThumbnail[4];
            thumbnails[0] = new CardThumbnail(front);
            thumbnails[1] = new CardThumbnail(back);
            // The bleed thumbnails start from the same textures as the plain ones until a bleed
            // request replaces them.
            thumbnails[2] = new CardThumbnail(front);
            thumbnails[3] = new CardThumbnail(back);

            foreach (var thumbnail in thumbnails)
            {
                // A change to any of the four thumbnails raises this object's own event.
                thumbnail.onThumbnailChanged += OnThumbnailChanged;
            }
        }

        /// <summary>
        /// Attempts to generate a card and sets it's Front and Back texture property.
        /// </summary>
        public IPromise RequestUpdate(bool front, bool back, bool frontBleed, bool backBleed, float maxSize = THUMBNAIL_MAX_SIZE)
        {
            List<IPromise> promises = new List<IPromise>();
            if (front)
                promises.Add(RequestUpdateTexture(maxSize, CardSide.Front, false));
            if (back)
                promises.Add(RequestUpdateTexture(maxSize, CardSide.Back, false));
            if (frontBleed)
                promises.Add(RequestUpdateTexture(maxSize, CardSide.Front, true));
            if (backBleed)
                promises.Add(RequestUpdateTexture(maxSize, CardSide.Back, true));

            // Each flag adds one request; with all flags false the combined promise waits on
            // nothing.
            return Promise.All(promises.ToArray());
        }

        public void ClearThumbnail(bool front, bool back ,bool frontBleed, bool backBleed)
        {
            if (front)
                ClearTexture(CardSide.Front, false);
            if (back)
                ClearTexture(CardSide.Back, false);
            if (frontBleed)
                ClearTexture(CardSide.Front, true);
            if (backBleed)
                ClearTexture(CardSide.Back, true);
        }         

        private IPromise RequestUpdateTexture(float maxSize, CardSide side, bool bleed)
        {
            // The produced texture is dropped here, and callers read it afterwards through
            // FrontTexture and the other texture properties; a rejected request still rejects the
            // returned promise.
            return GetThumbnail(side, bleed).RequestThumbnail(CardInfo, maxSize, side, bleed)
                .Then((texture) =>
                {
                    return Promise.Resolved();
                });
        }

        private void ClearTexture(CardSide side, bool bleed)
        {
            GetThumbnail(side, bleed).Clear();
        }

        private CardThumbnail GetThumbnail(CardSide side, bool bleed)
        {
            CardThumbnail thumbnail = null;

            if(side == CardSide.Front)
            {
                thumbnail = bleed ? frontBleedThumbnail : frontThumbnail;
            }
            else if(side == CardSide.Back)
            {
                thumbnail = bleed ? backBleedThumbnail : backThumbnail;
            }

            // Null for a side that is neither Front nor Back.
            return thumbnail;
        }

        private void OnThumbnailChanged()
        {
            // The null check is needed because invoking an event with no subscribers would throw.
            if(onCardThumbnailChanged != null)
            {
                onCardThumbnailChanged();
            }
        }
    }
}
