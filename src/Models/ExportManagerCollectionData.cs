using System;
using System.Collections.Generic;
using System.Linq;
using CardCreator.Logic;
using RSG;
using UnityEngine;

namespace CardCreator.Models
{
    /// <summary>
    /// Exports a given CardCollection as CardForGenerator and allows for requesting thumbnails.
    /// Most public properties used to support the CollectionExportManager GUI.
    /// </summary>
    public class ExportManagerCollectionData
    {
        private const string UNIQUE_CARDS_INDEX_EXCEPTION_MESSAGE = "cardNumber index is out of bounds of UniqueCards collection";


        #region Properties
        public ExportManagerOutput ExportOutput { get; private set; }
        public int UniqueCardCount { get { return ExportOutput.UniqueCards.Count; } }
        public int CardCount { get { return ExportOutput.AllCards.Count; } }
        #endregion /Properties

        /// <summary>
        /// Creates an empty ExportManagerCollectionData.
        /// </summary>
        public ExportManagerCollectionData()
        {
            ExportOutput = new ExportManagerOutput();
        }

        /// <summary>
        /// Build ExportManagerCollectionData based on the CardCollection and ExportManagerRequest supplied.
        /// </summary>
        public ExportManagerCollectionData(
            CardCollection cardCollection,
            ExportManagerRequest exportRequest) : this()
        {
            Update(cardCollection, exportRequest);
        }

        #region Public methods

        /// <summary>
        /// Counts only unique cards, because copies in AllCards share the same data object.
        /// </summary>
        public int WaitingForThumbnailCount
        {
            get
            {             
                return ExportOutput.UniqueCards.Sum(x => x.WaitingForThumbnail ? 1 : 0);
            }
        }

        public float WaitingForThumbnailPercent
        {
            get {
                // An empty collection reports 0% waiting instead of dividing by zero.
                return UniqueCardCount != 0 ?
                    (float)WaitingForThumbnailCount / UniqueCardCount : 0;
            }
        }

        public float ThumbnailIsReadyPercent
        {
            get { return 1f - WaitingForThumbnailPercent; }
        }

        public float GetCardWidth(int page)
        {
            // Out-of-range pages fall back to fixed default dimensions.
            if (page < 0 || ExportOutput.OutputPages.Count < page + 1)
                return 45;
            else
                return ExportOutput.OutputPages[page].CardWidth;
        }

        public float GetCardHeight(int page)
        {
            if (page < 0 || ExportOutput.OutputPages.Count < page + 1)
                return 85;
            else
                return ExportOutput.OutputPages[page].CardHeight;
        }

        public int GetMaxBleeding(int page)
        {
            if (page < 0 || ExportOutput.OutputPages.Count < page + 1)
                return 0;
            else
                return ExportOutput.OutputPages[page].MaxBleeding;
        }

        /// <summary>
        /// Update the ExportManagerCollectionData with a new CardCollection.
        /// </summary>
        /// <param name="collection">The CardCollection.</param>
        /// <param name="request">The settings to use.</param>
        public void Update(CardCollection collection, ExportManagerRequest request)
        {
            if (IsInvalidRequest(collection, request))
                request.ClearRequest();
            ExportOutput.Setup(collection, request);
        }

        /// <summary>
        /// Request to generates all card's thumbnail in it's Unique set list. Returns a Promise that will resolve
        /// once ALL thumbnail are generated.
        /// </summary>
        /// <param name="front">Generate front?</param>
        /// <param name="back">Generate back?</param>
        /// <param name="frontBleed">Generate front with bleed?</param>
        /// <param name="backBleed">Generate back with bleed?</param>
        /// <param name="maxSize">Max size of the thumbnail including bleed.</param>
        /// <returns>Promise that will resolve once all thumbnails are generated.</returns>
        public IPromise RequestGenerateThumbnails(bool front, bool back, bool frontBleed, bool backBleed, int maxSize = 1024, bool unique = true)
        {
            return RequestGenerateThumbnailRange(0, unique ? UniqueCardCount : CardCount, front, back, frontBleed, backBleed, maxSize, unique);
        }

        /// <summary>
        /// The end index is clamped to the card count, e.g. start 8, length 5 and 10 cards gives
        /// cards 8 and 9. A start past the end gives a negative array size and throws.
        /// </summary>
        public IPromise RequestGenerateThumbnailRange(int startCard, int length, bool front, bool back, bool frontBleed, bool backBleed, int maxSize = 1024, bool unique = true)
        {
            Promise promise = new Promise();
            if (ExportOutput.UniqueCards.Count == 0)
                promise.Resolve();
            else
            {
                // Indexes AllCards when unique is false, so repeated copies are requested once per
                // copy.
                int requestThumbs = Mathf.Min(startCard + length, unique ? UniqueCardCount : CardCount);
                IPromise[] promises = new IPromise[requestThumbs - startCard];
                for (int i = startCard; i < requestThumbs; i++)
                {
                    promises[i - startCard] = RequestGenerateThumbnails(i, front, back, frontBleed, backBleed, maxSize, unique);
                }
                // A rejection from any card is passed to the returned promise.
                Promise.All(promises).Done(promise.Resolve, promise.Reject);
            }

            return promise;
        }

        /// <summary>
        /// Request to generates a thumbnail by UniqueCard index.
        /// </summary>
        /// <param name="cardNumber">Index of the Unique Card stack.</param>
        /// <param name="front">Generate front?</param>
        /// <param name="back">Generate back?</param>
        /// <param name="frontBleed">Generate front with bleed?</param>
        /// <param name="backBleed">Generate back with bleed?</param>
        /// <param name="maxSize">Max size of the thumbnail including bleed.</param>
        public IPromise RequestGenerateThumbnails(int cardNumber,
            bool front, bool back, bool frontBleed, bool backBleed, float maxSize = 1024, bool unique = true)
        {
            return GenerateCardThumbnail(cardNumber, front, back, frontBleed, backBleed, maxSize, unique);
        }

        /// <summary>
        /// Payload is ExportManagerCardData. Request to generate thumbnails by list. 
        /// Returns a Promise that will resolve once ALL thumbnail are generated.
        /// </summary>
        /// <param name="batch">List of ExportManagerCardData, the cards to generate.</param>
        /// <param name="front">Generate front?</param>
        /// <param name="back">Generate back?</param>
        /// <param name="frontBleed">Generate front with bleed?</param>
        /// <param name="backBleed">Generate back with bleed?</param>
        /// <param name="maxSize">Max size of the thumbnail including bleed.</param>
        /// <returns>Promise that will resolve once all thumbnails are generated, payload is the batch.</returns>
        public IPromise RequestGenerateThumbnailsBatch(List<ExportManagerCardData> batch,
            bool front, bool back, bool frontBleed, bool backBleed, float maxSize = 1024)
        {
            // Payload-free. Each card updates its own textures.
            List<IPromise> promises = new List<IPromise>(batch.Count);

            batch.ForEach(card => { promises.Add(card.RequestUpdate(front, back, frontBleed, backBleed, maxSize)); });

            return Promise.All(promises);
        }

        public void ClearAllthumbnails(bool unique = true)
        {
            ClearThumbnailRange(0, unique ? UniqueCardCount : CardCount, true, true, true, true, unique);
        }

        /// <summary>
        /// Same range clamping as RequestGenerateThumbnailRange.
        /// </summary>
        public void ClearThumbnailRange(int startCard, int lenght, bool front, bool back, bool frontBleed, bool backBleed, bool unique = true)
        {
            int cardRange = Mathf.Min(startCard + lenght, unique ? UniqueCardCount : CardCount);
            for (int i = startCard; i < cardRange; i++)
                ClearThumbnail(i, front, back, frontBleed, backBleed, unique);
        }

        public void ClearThumbnail(int cardNumber,
            bool front, bool back, bool frontBleed, bool backBleed, bool unique = true)
        {
            var cards = unique ? ExportOutput.UniqueCards : ExportOutput.AllCards;
            if (IsInBounds(cardNumber, unique))
            {
                cards[cardNumber].ClearThumbnail(front, back, frontBleed, backBleed);
            }
            else
            {
                // Out-of-range indexes throw here, whereas generation rejects its promise instead.
                throw (new IndexOutOfRangeException(UNIQUE_CARDS_INDEX_EXCEPTION_MESSAGE));
            }
        }
        #endregion /Public Methods

        #region Private methods
        private IPromise GenerateCardThumbnail(int cardNumber, bool front, bool back, bool frontBleed, bool backBleed, float maxSize, bool unique = true)
        {
            Promise promise = new Promise();

            var cards = unique ? ExportOutput.UniqueCards : ExportOutput.AllCards;
            if (IsInBounds(cardNumber, unique))
            {
                // Failures from the card are forwarded to the returned promise as a rejection.
                cards[cardNumber].RequestUpdate(front, back, frontBleed, backBleed, maxSize)
                    .Catch(promise.Reject)
                    .Done(promise.Resolve);
            }
            else
            {
                promise.Reject(new IndexOutOfRangeException(UNIQUE_CARDS_INDEX_EXCEPTION_MESSAGE));
            }

            return promise;
        }

        private bool IsInBounds(int cardNumber, bool unique)
        {
            return cardNumber >= 0 && cardNumber < (unique ? UniqueCardCount : CardCount);
        }

        private bool IsInvalidRequest(CardCollection collection, ExportManagerRequest request)
        {
            // A Set request is invalid if its set is not in this collection. A Card request is
            // invalid if its card cannot be found by reference.
            if (request.RequestType == ExportRequestType.Set &&
                !collection.CardSetList.Contains(request.CardSet))
                return true;
            if (
                request.RequestType == ExportRequestType.Card &&
            collection.FindCard((x) => { return x == request.CardInfo; }) == null
                )
                return true;

            return false;
        }
        #endregion /Private methods
    }
}
