/*
 * Serializable UnityEvent carrying a VerticalAlignment, so listeners are Inspector-wireable.
 */
using UnityEngine.Events;
using CardCreator.UI;

namespace CardCreator.UnityEvents
{
	[System.Serializable]
	public class VerticalAlignmentEvent : UnityEvent<VerticalAlignment> {}
}
