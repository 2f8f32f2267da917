/*
 * Creates one EventSlot per event, in list order, under the events container and hands each its
 * event data. Initialize only adds slots and does not remove existing ones.
 */
using System.Collections.Generic;
using Atto;
using CardCreator.Logic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace CardCreator.UI
{
    public class EventListController : MonoBehaviour
    {
        [Header("Prefabs")]
        [SerializeField] private EventSlot eventSlotPrefab;

        [Header("References")]
        [SerializeField] private RectTransform eventsContainer;

        public void Initialize(List<EventData> events)
        {
            events.ForEach(AddEvent);
        }

        private void AddEvent(EventData eventData)
        {
            EventSlot entry = Instantiate(eventSlotPrefab);
            // worldPositionStays false keeps the slot's local layout values so it fits the
            // container.
            entry.transform.SetParent(eventsContainer, false);
            entry.Initialize(eventData);
        }
    }
}
