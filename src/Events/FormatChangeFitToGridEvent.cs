using CardCreator.Models;

namespace CardCreator.Events {
	/// <summary>
	/// Holds only the new flag. The previous value is not recorded.
	/// </summary>
	public class FormatChangeFitToGridEvent : BaseEventData {

		public static readonly uint EVENT_TYPE = 853932234;

		public override uint EventType { get { return EVENT_TYPE; } }
		public override string Name { get { return "Format Change Fit To Grid Event"; } }

		public bool FitToGrid { get; private set; }

		public FormatChangeFitToGridEvent(bool fitToGrid) {
			FitToGrid = fitToGrid;
		}

		protected override BaseEventData CopySpecificData() {
			return new FormatChangeFitToGridEvent(FitToGrid);
		}
	}
}
