/*
 * Serializable UnityEvent carrying a CardFormat, so listeners can be wired in the Inspector.
 */
using UnityEngine.Events;
using CardCreator.Models;

namespace CardCreator.UnityEvents
{
	[System.Serializable]
	public class CardFormatEvent : UnityEvent<CardFormat> {}
}
