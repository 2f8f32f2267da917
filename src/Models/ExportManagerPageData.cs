/*
 * Groups the cards placed on one export page and derives page-wide values from them. The distinct
 * card formats and card sets are cached and rebuilt lazily when a read finds the dirty flag set.
 * Only AddCard sets that flag; adding straight to the public Cards list leaves the caches as they
 * were until the next AddCard. Card size, bleeding and capacity all come from the layout settings
 * of the first cached format.
 */
using System.Collections.Generic;
using Atto;
using CardCreator.Logic;
using UnityEngine;
using CardCreator.Utils;

namespace CardCreator.Models {
    public class ExportManagerPageData {

        public List<ExportManagerCardData>  Cards         = new List<ExportManagerCardData>();
        public List<CardFormat>             CardFormats {
            get {
                if(dirty) {
                    RefreshCaches();
                }
                return cardFormatsCache;
            }
        }
        public List<CardSet>                CardSets {
            get {
                if(dirty) {
                    RefreshCaches();
                }
                return cardSetsCache;
            }
        }

        /// <summary>
        /// With no format on the page there is no size to fit, so capacity is int.MaxValue and
        /// HasSpace is true. Otherwise the count comes from the export manager's print settings,
        /// with the card size truncated to whole units and no gap between cards.
        /// </summary>
        public int                          MaxCards {
            get {
                if(Settings != null) {
                    int             grid_gap = 0;
                    return ExportManagerUtils.GetMaxCardPerSheet(exportManager.PrintSettings, (int)Settings.Width, (int)Settings.Height, grid_gap);
                }
                return int.MaxValue;
            }
        }
        public LayoutSettings               Settings {
            get {
                if(dirty) {
                    RefreshCaches();
                }
                return (CardFormats.Count > 0)? CardFormats[0].LayoutSettings : null;
            }
        }
        /// <summary>
        /// Turns the first format's bleeding ratio into whole units of the shorter card side. With
        /// a 45 by 85 card and a ratio of 0.1, 45 / 1.1 * 0.1 is about 4.09, returned as 4; a ratio
        /// of 0 gives 0.
        /// </summary>
        public int                          MaxBleeding    {
            get {
                if(dirty) {
                    RefreshCaches();
                }
                if(CardFormats.Count > 0) {
                    float max_bleeding = CardFormats[0].GetMaxBleeding();
                    return (int)(Mathf.Min(CardWidth, CardHeight) / (1.0f + max_bleeding) * max_bleeding);
                }
                return 0;
            }
        }
        
        /// <summary>
        /// 45 and 85 are the fallback sizes used while the page has no card format.
        /// </summary>
        public float                        CardWidth {
            get {
                return (Settings != null)? Settings.Width : 45f;
            }
        }
        public float                        CardHeight {
            get {
                return (Settings != null)? Settings.Height : 85f;
            }
        }
        public bool                         HasSpace {
            get {
                return Cards.Count < MaxCards;
            }
        }

        //////////////////////////////////////////////////////////////////////
        private bool                        dirty;
        private List<CardFormat>            cardFormatsCache;
        private List<CardSet>               cardSetsCache;
        //////////////////////////////////////////////////////////////////////
        private ExportManager               exportManager;

        public ExportManagerPageData() {
            exportManager   = Core.Get<ExportManager>();
            Cards           = new List<ExportManagerCardData>();
            cardFormatsCache= new List<CardFormat>();
            cardSetsCache   = new List<CardSet>();
        }

        /// <summary>
        /// Create a page object with the list of cards provided
        /// </summary>
        /// <param name="cards">Cards to be added to the page</param>
        public ExportManagerPageData(IEnumerable<ExportManagerCardData> cards) : this() {
            Cards.AddRange(cards);
            RefreshCaches();
        }

        /// <summary>
        /// Adds one card to the page
        /// </summary>
        /// <param name="card"></param>
        public void AddCard(ExportManagerCardData card) {
            Cards.Add(card);
            dirty = true;
        }

        /// <summary>
        /// Update cache state
        /// </summary>
        private void RefreshCaches() {
            // Formats and sets are each listed once, in the order their first card appears in
            // Cards.
            cardFormatsCache.Clear();
            foreach(var card in Cards) {
                if(!cardFormatsCache.Contains(card.CardFormat)) {
                    cardFormatsCache.Add(card.CardFormat);
                }
            }

            cardSetsCache.Clear();
            foreach(var card in Cards) {
                // Each card's set is looked up again through the collection manager by the card's
                // CardSetId on every refresh.
                var cardSet = Core.Get<CollectionManager>().CardCollection.FindCardSet(x => x.Id == card.CardInfo.CardSetId);
                if(!cardSetsCache.Contains(cardSet)) {
                    cardSetsCache.Add(cardSet);
                }
            }
            dirty = false;
        }
    }
}
