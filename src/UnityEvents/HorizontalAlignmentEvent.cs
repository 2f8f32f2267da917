/*
 * Serializable UnityEvent carrying a HorizontalAlignment, so listeners are Inspector-wireable.
 */
using UnityEngine.Events;
using CardCreator.UI;

namespace CardCreator.UnityEvents
{
	[System.Serializable]
	public class HorizontalAlignmentEvent : UnityEvent<HorizontalAlignment> {}
}
