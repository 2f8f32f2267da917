/*
 * Serializable UnityEvent carrying a PanelContentController, so listeners are Inspector-wireable.
 */
using UnityEngine.Events;
using CardCreator.UI;

namespace CardCreator.UnityEvents
{
	[System.Serializable]
	public class PanelContentControllerEvent : UnityEvent<PanelContentController> {}
}
