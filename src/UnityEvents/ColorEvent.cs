/*
 * Serializable UnityEvent carrying a Color, so listeners can be wired in the Inspector.
 */
using UnityEngine.Events;

namespace CardCreator.UnityEvents
{
	[System.Serializable]
	public class ColorEvent : UnityEvent<UnityEngine.Color> {}
}
