/*
 * Serializable UnityEvent carrying a bool, so listeners can be wired in the Inspector.
 */
using UnityEngine.Events;

namespace CardCreator.UnityEvents
{
	[System.Serializable]
	public class BoolEvent : UnityEvent<bool> {}
}
