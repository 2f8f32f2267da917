/*
 * Turns a card collection and an export request into three lists: the distinct cards chosen by the
 * request, every printed copy, and pages that group copies of cards with compatible formats. Setup
 * rebuilds all three in order, because the copy list is built from the distinct list and the pages
 * from the copy list. Each copy is the same ExportManagerCardData object as its distinct card, so
 * a thumbnail generated or cleared once shows on every copy.
 */
using System;
using System.Collections.Generic;
using Atto;
using CardCreator.Logic;
using UnityEngine;

namespace CardCreator.Models
{
    /// <summary>
    /// Export Output. This class will process a given CardCollection and work
    /// based on the ExportManagerRequest. Exporting from "All" will include
    /// all unique card sets in the CL. Exporting from "Set" will only use the
    /// current CS selected. Exporting by "Card" will only add 1 card to the collection.
    /// </summary>
    public class ExportManagerOutput
    {
        /// <summary>
        /// Source for RegenerateAllCards; replaced on each Setup.
        /// </summary>
        private List<CardInfo> uniqueCardsInfo;

        public List<ExportManagerCardData> UniqueCards { get; private set; }
        /// <summary>
        /// Holds each distinct card once per unit of its Amount, repeating the same object rather
        /// than creating new ones.
        /// </summary>
        public List<ExportManagerCardData> AllCards { get; private set; }
        public List<ExportManagerPageData> OutputPages { get; private set; }

        public int TotalPages { get { return OutputPages.Count; } }

        public ExportManagerOutput()
        {
            uniqueCardsInfo = new List<CardInfo>();
            UniqueCards = new List<ExportManagerCardData>();
            AllCards = new List<ExportManagerCardData>();
            OutputPages = new List<ExportManagerPageData>();
        }

        public void Setup(CardCollection collection, ExportManagerRequest request)
        {
            uniqueCardsInfo = GetUniqueCards(collection, request);
            RegenerateAllCards();
            GeneratePages();
        }


        #region Private Methods
        #region Getters
        /// <summary>
        /// List of unique cards in the prefound order given request.
        /// </summary>
        private List<CardInfo> GetUniqueCards(CardCollection collection, ExportManagerRequest request)
        {
            var _uniqueCardsInfo = new List<CardInfo>();
            // A request type with no case here leaves the list empty.
            switch (request.RequestType)
            {
                case ExportRequestType.All:
                    _uniqueCardsInfo = GetUniqueCardsAll(collection);
                    break;
                case ExportRequestType.Set:
                    _uniqueCardsInfo = GetUniqueCardsCardSet(collection, request.CardSet);
                    break;
                case ExportRequestType.Card:
                    _uniqueCardsInfo = GetUniqueCardsOnlyCard(collection, request.CardInfo);
                    break;
            }
            return _uniqueCardsInfo;
        }

        private List<CardInfo> GetUniqueCardsAll(CardCollection collection)
        {
            var _uniqueCardsInfo = new List<CardInfo>();
            // No duplicate check here, unlike the set case, so a card object listed in two sets
            // appears twice.
            foreach (var set in collection.CardSetList)
            {
                foreach (var card in set.CardList)
                {
                    _uniqueCardsInfo.Add(card);
                }
            }
            return _uniqueCardsInfo;
        }

        private List<CardInfo> GetUniqueCardsCardSet(
            CardCollection collection,
            CardSet selectedSet)
        {
            var _uniqueCardsInfo = new List<CardInfo>();
            // A set not in the collection gives an empty list; repeats inside the set are skipped
            // by the Contains check.
            if (collection.CardSetList.Contains(selectedSet))
            {
                foreach (var card in selectedSet.CardList)
                {
                    if (!_uniqueCardsInfo.Contains(card))
                    {
                        _uniqueCardsInfo.Add(card);
                    }
                }
            }
            return _uniqueCardsInfo;
        }

        private List<CardInfo> GetUniqueCardsOnlyCard(
            CardCollection collection, CardInfo cardInfo)
        {
            var _uniqueCardsInfo = new List<CardInfo>();

            // The card is exported only if the collection still holds it.
            if(collection.FindCard((x) => { return x == cardInfo; }) != null)
            {
                _uniqueCardsInfo.Add(cardInfo);
            }

            return _uniqueCardsInfo;
        }
        #endregion /Getters

        #region Generate output support
        private void RegenerateAllCards()
        {
            UniqueCards.Clear();
            AllCards.Clear();
            foreach (var cardInfo in uniqueCardsInfo)
            {
                var newUniqueCard = new ExportManagerCardData(cardInfo);
                UniqueCards.Add(newUniqueCard);
                // An Amount of 3 adds the same object three times; an Amount of zero or less keeps
                // the card in UniqueCards but gives it no copy, so it reaches no page.
                for (var i = 0; i < cardInfo.Amount; i++)
                {
                    AllCards.Add(newUniqueCard);
                }
            }
        }

        private void GeneratePages()
        {
            OutputPages.Clear();
            foreach (var cardData in AllCards)
            {
                // Copies are placed in AllCards order, each on the first suitable page that still
                // has space.
                GetPage(cardData.CardInfo.FormatId, cardData.CardInfo.CardSetId).AddCard(cardData);
            }
        }

        private ExportManagerPageData GetPage(Guid formatId, Guid cardSetId)
        {
            ExportManagerPageData selectedPage = null;

            var format = Core.Get<ProjectManager>().Formats.Find((x)=> { return x.Id == formatId; });
            // A page fits if it already holds this format, or if its first format has the same
            // bleed, height and width, and in both cases it still has space; the first such page
            // wins.
            selectedPage = OutputPages.Find((x) => {
                return
                    (x.CardFormats.Find((y) => { return y.Id == formatId; }) != null 
                    || (
                        x.CardFormats.Count > 0 && format != null && HasSameDimensions(x.CardFormats[0], format) ))
                        && x.HasSpace;
            });
            if (selectedPage == null)
            {
                selectedPage = new ExportManagerPageData();
                // A new page goes right after the last page holding this format, keeping pages of
                // one format together: with pages [A1, B1] and A1 full, the new A page is inserted
                // at index 1, giving [A1, A2, B1]; with no such page it is appended.
                var index = OutputPages.FindLastIndex((x) => { return x.CardFormats.Contains(format); });

                if (index < 0)
                    index = OutputPages.Count;
                else
                    index += 1;
                OutputPages.Insert(index, selectedPage);
            }

            return selectedPage;
        }

        private bool HasSameDimensions(CardFormat format, CardFormat otherFormat)
        {
            // Uses exact float equality, so sizes that differ only by rounding count as different.
            return
                format.GetMaxBleeding() == otherFormat.GetMaxBleeding() &&
                format.LayoutSettings.Height == otherFormat.LayoutSettings.Height &&
                format.LayoutSettings.Width == otherFormat.LayoutSettings.Width;
        }
        #endregion /Generate output support
        #endregion /Private methods
    }
}
