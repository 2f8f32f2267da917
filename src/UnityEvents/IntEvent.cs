/*
 * Serializable UnityEvent carrying an int, so listeners can be wired in the Inspector.
 */
using UnityEngine.Events;

namespace CardCreator.UnityEvents
{
	[System.Serializable]
	public class IntEvent : UnityEvent<int> {}
}
