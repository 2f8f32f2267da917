/*
 * Describes what an export covers: everything, one card set or one card. The constructor used
 * picks the request type and stores the matching target.
 */
namespace CardCreator.Models {

    public class ExportManagerRequest {
        public CardSet CardSet { get; private set; }
        public CardInfo CardInfo { get; private  set; }
        public ExportRequestType RequestType { get; private set; }

        public ExportManagerRequest() {
            RequestType = ExportRequestType.All;
        }

        public ExportManagerRequest(CardSet cardSet) {
            RequestType = ExportRequestType.Set;
            CardSet     = cardSet;
        }

        public ExportManagerRequest(CardInfo cardInfo) {
            RequestType = ExportRequestType.Card;
            CardInfo    = cardInfo;
        }

        /// <summary>
        /// Clears the request parameters getting back to default ALL type
        /// </summary>
        public void ClearRequest() {
            // Only the type is reset; a CardSet or CardInfo given earlier stays set.
            RequestType = ExportRequestType.All;
        }
    }
}
