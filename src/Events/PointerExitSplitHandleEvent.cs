/*
 * Event for a pointer leaving a SplitHandle, holding the same two values as the enter event under
 * a different id.
 */
using CardCreator.UI;
using UnityEngine;

namespace CardCreator.Events
{
    public class PointerExitSplitHandleEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 763800687u;

        public override uint EventType => EVENT_TYPE;
        public override string Name => "Pointer Exit Split Handle Event";

        public SplitHandle SplitHandle { get; private set; }
        public Vector2 PointerPosition { get; private set; }

        public PointerExitSplitHandleEvent(SplitHandle splitHandle, Vector2 pointerPosition)
        {
            SplitHandle = splitHandle;
            PointerPosition = pointerPosition;
        }

        /// <summary>
        /// The copy gets the same handle and its own copy of the Vector2 position.
        /// </summary>
        protected override BaseEventData CopySpecificData()
        {
            return new PointerExitSplitHandleEvent(SplitHandle, PointerPosition);
        }
    }
}
