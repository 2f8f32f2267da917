/*
 * Event holding a SplitHandle and the PointerEventData, both set once. It has the same shape as
 * SplitHandleBeginDragEvent but a separate id, so handlers can tell the two apart.
 */
using CardCreator.UI;
using UnityEngine.EventSystems;

namespace CardCreator.Events
{
    public class SplitHandleInitializePotentialDragEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 38278524u;

        public override uint EventType => EVENT_TYPE;
        public override string Name => "Split Handle Initialize Potential Drag Event";

        public SplitHandle SplitHandle { get; private set; }
        public PointerEventData PointerEventData { get; private set; }

        public SplitHandleInitializePotentialDragEvent(
            SplitHandle splitHandle,
            PointerEventData pointerEventData)
        {
            SplitHandle = splitHandle;
            PointerEventData = pointerEventData;
        }

        /// <summary>
        /// The copy keeps the same handle and shares the same PointerEventData instance.
        /// </summary>
        protected override BaseEventData CopySpecificData()
        {
            return new SplitHandleInitializePotentialDragEvent(SplitHandle, PointerEventData);
        }
    }
}
