/*
 * Event for a pointer click on a SplitHandle, recording the handle, the pointer position as a
 * Vector2 and which button was used. Unlike the split-handle drag events, it stores these values
 * directly instead of the whole PointerEventData.
 */
using CardCreator.UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CardCreator.Events
{
    public class PointerClickOnSplitHandleEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 1755622642u;

        public override uint EventType => EVENT_TYPE;
        public override string Name => "Pointer Click On Split Handle Event";

        public SplitHandle SplitHandle { get; private set; }
        public Vector2 PointerPosition { get; private set; }
        /// <summary>
        /// Uses Unity's PointerEventData.InputButton enum for left, right or middle.
        /// </summary>
        public PointerEventData.InputButton InputButton { get; private set; }

        public PointerClickOnSplitHandleEvent(
            SplitHandle splitHandle,
            Vector2 pointerPosition,
            PointerEventData.InputButton inputButton)
        {
            SplitHandle = splitHandle;
            PointerPosition = pointerPosition;
            InputButton = inputButton;
        }

        /// <summary>
        /// The Vector2 and the enum are value types, so the copy holds its own position and button
        /// values.
        /// </summary>
        protected override BaseEventData CopySpecificData()
        {
            return new PointerClickOnSplitHandleEvent(SplitHandle, PointerPosition, InputButton);
        }
    }
}
