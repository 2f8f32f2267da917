/*
 * Serializable UnityEvent carrying a FormatPanelContentController, wireable from the Inspector.
 */
using UnityEngine.Events;
using CardCreator.UI;

namespace CardCreator.UnityEvents
{
	[System.Serializable]
	public class FormatPanelContentControllerEvent : UnityEvent<FormatPanelContentController> {}
}
