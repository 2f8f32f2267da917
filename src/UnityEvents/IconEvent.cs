/*
 * Serializable UnityEvent carrying an Icon, so listeners can be wired in the Inspector.
 */
using UnityEngine.Events;

namespace CardCreator.UnityEvents
{
	[System.Serializable]
	public class IconEvent : UnityEvent<Icon> {}
}
