/*
 * Event raised during a drag of a SplitHandle, holding the handle, the PointerEventData and a
 * float NewSplitPoint supplied by the caller.
 */
using CardCreator.UI;
using UnityEngine.EventSystems;

namespace CardCreator.Events
{
    public class SplitHandleDragEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 2000297449u;

        public override uint EventType => EVENT_TYPE;
        public override string Name => "Split Handle Drag Event";

        public SplitHandle SplitHandle { get; private set; }
        public PointerEventData PointerEventData { get; private set; }
        /// <summary>
        /// Stored exactly as passed in; this class neither clamps nor validates the split point.
        /// </summary>
        public float NewSplitPoint { get; private set; }

        public SplitHandleDragEvent(SplitHandle splitHandle, PointerEventData pointerEventData, float newSplitPoint)
        {
            SplitHandle = splitHandle;
            PointerEventData = pointerEventData;
            NewSplitPoint = newSplitPoint;
        }

        /// <summary>
        /// The copy repeats the constructor order (handle, pointer data, split point) and shares
        /// the PointerEventData object.
        /// </summary>
        protected override BaseEventData CopySpecificData()
        {
            return new SplitHandleDragEvent(SplitHandle, PointerEventData, NewSplitPoint);
        }
    }
}
