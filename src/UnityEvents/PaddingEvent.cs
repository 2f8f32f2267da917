/*
 * Serializable UnityEvent carrying a Padding, so listeners can be wired in the Inspector.
 */
using UnityEngine.Events;

namespace CardCreator.UnityEvents
{
	[System.Serializable]
	public class PaddingEvent : UnityEvent<Models.Padding> {}
}
