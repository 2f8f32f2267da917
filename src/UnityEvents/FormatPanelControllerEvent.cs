/*
 * Serializable UnityEvent carrying a FormatPanelController, so listeners are Inspector-wireable.
 */
using UnityEngine.Events;
using CardCreator.UI;

namespace CardCreator.UnityEvents
{
	[System.Serializable]
	public class FormatPanelControllerEvent : UnityEvent<FormatPanelController> {}
}
