/*
 * Event for the start of a drag on a SplitHandle, carrying the handle and Unity's
 * PointerEventData. Unlike the drag and end-drag events, it has no split point.
 */
using CardCreator.UI;
using UnityEngine.EventSystems;

namespace CardCreator.Events
{
    public class SplitHandleBeginDragEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 3808973694u;

        public override uint EventType => EVENT_TYPE;
        public override string Name => "Split Handle Begin Drag Event";

        public SplitHandle SplitHandle { get; private set; }
        public PointerEventData PointerEventData { get; private set; }

        public SplitHandleBeginDragEvent(SplitHandle splitHandle, PointerEventData pointerEventData)
        {
            SplitHandle = splitHandle;
            PointerEventData = pointerEventData;
        }

        /// <summary>
        /// The copy shares the same PointerEventData object, so later changes to it appear in both
        /// events.
        /// </summary>
        protected override BaseEventData CopySpecificData()
        {
            return new SplitHandleBeginDragEvent(SplitHandle, PointerEventData);
        }
    }
}
