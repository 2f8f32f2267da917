/*
 * Serializable UnityEvent carrying a Vector2, so listeners can be wired in the Inspector.
 */
using UnityEngine.Events;

namespace CardCreator.UnityEvents
{
	[System.Serializable]
	public class Vector2Event : UnityEvent<UnityEngine.Vector2> {}
}
