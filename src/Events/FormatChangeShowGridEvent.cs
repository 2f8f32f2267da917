using CardCreator.Models;

namespace CardCreator.Events {
	/// <summary>
	/// Holds only the new flag. The previous value is not recorded.
	/// </summary>
	public class FormatChangeShowGridEvent : BaseEventData {
		public static readonly uint EVENT_TYPE = 4220746669;

		public override uint EventType { get { return EVENT_TYPE; } }
		public override string Name { get { return "Format Change Show Grid Event"; } }

		public bool ShowGrid { get; private set; }

		public FormatChangeShowGridEvent(bool showGrid) {
			ShowGrid = showGrid;
		}

		protected override BaseEventData CopySpecificData() {
			return new FormatChangeShowGridEvent(ShowGrid);
		}
	}
}
