/*
 * Re-publishes Unity's pointer enter and exit callbacks for this GameObject as two public events,
 * so other objects can subscribe to them without adding their own handler components.
 */
using CardCreator.Utils;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CardCreator.UI
{
    public class InteractionNotifier : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        private EventX<PointerEventData> onPointerEnterTransform = new EventX<PointerEventData>("event");
        private EventX<PointerEventData> onPointerExitTransform = new EventX<PointerEventData>("event");


        public EventX<PointerEventData> OnPointerEnterTransform { get { return onPointerEnterTransform; } }

        public EventX<PointerEventData> OnPointerExitTransform { get { return onPointerExitTransform; } }

        /// <summary>
        /// The EventSystem calls this only when a raycast hits this object or a child, for example
        /// through an Image.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData)
        {
            onPointerEnterTransform.Invoke(eventData);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            onPointerExitTransform.Invoke(eventData);
        }
    }
}
