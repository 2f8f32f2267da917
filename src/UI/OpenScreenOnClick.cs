using CardCreator.Logic;
using CardCreator.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace CardCreator.UI {
	/// <summary>
	/// Simple component that allows the editing of what screen should be opened on button click.
	/// </summary>
	[RequireComponent(typeof(Button))]
	public class OpenScreenOnClick : MonoBehaviour {

		[SerializeField]
		private ScreenType screen;
		
		private HistoryManager historyManager;

		void Start() {
			this.historyManager = Atto.Core.Get<HistoryManager>();
			// Clicking uses the screen set in the inspector.
			this.GetComponent<Button>().onClick.AddListener(this.OpenScreen);
		}

		public void OpenScreen(ScreenType type) {
			// Export does not go through the history queue; it starts output directly.
			if (type == ScreenType.Export) {
				OutputUtils.RequestPrintAndShow();
			} else {
				// Queued as a history action; the false flag is passed through to EnqueueAction
				// unchanged.
				historyManager.EnqueueAction(CommandCatalog.ShowScreen(type), false);
			}

		}

		public void OpenScreen() {
			this.OpenScreen(this.screen);
		}
	}
}
