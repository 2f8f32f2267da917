/*
 * Serializable UnityEvent carrying a SplitHandle, so listeners can be wired in the Inspector.
 */
using UnityEngine.Events;
using CardCreator.UI;

namespace CardCreator.UnityEvents
{
	[System.Serializable]
	public class SplitHandleEvent : UnityEvent<SplitHandle> {}
}
