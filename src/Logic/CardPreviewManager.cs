/*
 * Thin pass-through that hands preview requests and cancellations to a ThumbnailGenerator taken
 * from Atto.Core at construction, passing every argument on unchanged, including the requestId
 * object later given to CancelRequest.
 */
using CardCreator.Models;
using CardCreator.UI;
using RSG;
using UnityEngine;

namespace CardCreator.Logic
{
    public class CardPreviewManager
    {
        private ThumbnailGenerator generator;

        public CardPreviewManager()
        {
            // Resolved once here, so the generator must already be registered with Atto.Core when
            // this manager is created.
            generator = Atto.Core.Get<ThumbnailGenerator>();
        }

        public IPromise<Texture2D> RequestPreview(object requestId, CardInfo card, CardSide side, float maxCardSize, bool showBleeding = false, bool rebuildCache = true)
        {
            return generator.RequestPreview(requestId, card, side, maxCardSize, showBleeding, rebuildCache);
        }

        public void CancelRequest(object requestId)
        {
            generator.CancelRequest(requestId);
        }
    }
}
