/*
 * Serializable UnityEvent carrying a string, so listeners can be wired in the Inspector.
 */
using UnityEngine.Events;

namespace CardCreator.UnityEvents
{
	[System.Serializable]
	public class StringEvent : UnityEvent<string> {}
}
