/*
 * Serializable UnityEvent carrying a float, so listeners can be wired in the Inspector.
 */
using UnityEngine.Events;

namespace CardCreator.UnityEvents
{
	[System.Serializable]
	public class FloatEvent : UnityEvent<float> {}
}
