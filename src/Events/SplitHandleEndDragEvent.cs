/*
 * Event for the end of a drag on a SplitHandle, with the same three values as SplitHandleDragEvent
 * under its own id.
 */
using CardCreator.UI;
using UnityEngine.EventSystems;

namespace CardCreator.Events
{
    public class SplitHandleEndDragEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 4121956553u;

        public override uint EventType => EVENT_TYPE;
        public override string Name => "Split Handle End Drag Event";

        public SplitHandle SplitHandle { get; private set; }
        public PointerEventData PointerEventData { get; private set; }
        /// <summary>
        /// Stored as passed in with no range check, so it reflects whatever value the caller
        /// computed at drag end.
        /// </summary>
        public float NewSplitPoint { get; private set; }

        public SplitHandleEndDragEvent(SplitHandle splitHandle, PointerEventData pointerEventData, float newSplitPoint)
        {
            SplitHandle = splitHandle;
            PointerEventData = pointerEventData;
            NewSplitPoint = newSplitPoint;
        }

        /// <summary>
        /// The copy shares the PointerEventData object and copies the float split point by value.
        /// </summary>
        protected override BaseEventData CopySpecificData()
        {
            return new SplitHandleEndDragEvent(SplitHandle, PointerEventData, NewSplitPoint);
        }
    }
}
