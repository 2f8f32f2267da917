using CardCreator.Models;

namespace CardCreator.Events {
	/// <summary>
	/// The Name string reads "New Collection Event", which differs from the class name.
	/// </summary>
	public class NewCardCollectionEvent : BaseEventData {

		public static readonly uint EVENT_TYPE = 2678432896;

		public override uint EventType { get { return EVENT_TYPE; } }
		public override string Name { get { return "New Collection Event"; } }

		public CardCollection Collection { get; private set; }

		public NewCardCollectionEvent(CardCollection collection) {
			Collection = collection;
		}

		protected override BaseEventData CopySpecificData() {
			return new NewCardCollectionEvent(Collection);
		}
	}
}
