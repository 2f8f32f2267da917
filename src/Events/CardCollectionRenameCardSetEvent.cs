using CardCreator.Models;

namespace CardCreator.Events {
    /// <summary>
    /// Keeps the old and the new name strings. Either may be empty or null, since nothing here
    /// checks them.
    /// </summary>
    public class CardCollectionRenameCardSetEvent : BaseEventData {
        public static readonly uint EVENT_TYPE = 2048472053;

        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "Card Collection Rename CardSet Event"; } }

        public CardSet CardSet { get; private set; }
        public string LastName { get; private set; }
        public string NewName { get; private set; }

        public CardCollectionRenameCardSetEvent(CardSet cardSet, string lastName, string newName) {
            CardSet = cardSet;
            LastName = lastName;
            NewName = newName;
        }

        protected override BaseEventData CopySpecificData() {
            return new CardCollectionRenameCardSetEvent(CardSet, LastName, NewName);
        }
    }
}
