/*
 * Raises OnEndSliding when the pointer that pressed this object is released. Listeners can then
 * act once at the end of a slider drag instead of on every value change.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace CardCreator.UI
{
    public class SliderEventNotifier : MonoBehaviour, IPointerUpHandler
    {
        public UnityEvent OnEndSliding = new UnityEvent();

        public void OnPointerUp(PointerEventData eventData)
        {
            if (OnEndSliding != null)
            {
                OnEndSliding.Invoke();
            }
        }
    }
}
