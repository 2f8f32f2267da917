// Stand-in for the Unity engine (UnityEngine.EventSystems): the data passed with UI events
// (BaseEventData, PointerEventData) and a raycast hit (RaycastResult).
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }

        /// <summary>Set once a handler has taken the event.</summary>
        public bool used { get; private set; }

        public void Use()
        {
            used = true;
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
            eligibleForClick = false;
            pointerId = -1;
            button = InputButton.Left;
        }

        /// <summary>Screen position of the pointer.</summary>
        public Vector2 position { get; set; }

        /// <summary>Screen position where the press began.</summary>
        public Vector2 pressPosition { get; set; }

        public Vector2 scrollDelta { get; set; }

        public InputButton button { get; set; }

        /// <summary>-1, -2 and -3 are the left, right and middle mouse buttons; touches count from 0.</summary>
        public int pointerId { get; set; }

        /// <summary>The object the pointer is over.</summary>
        public GameObject pointerEnter { get; set; }

        public bool eligibleForClick { get; set; }

        /// <summary>The camera of the press; null for a screen-space overlay canvas.</summary>
        public Camera pressEventCamera { get; set; }

        /// <summary>The camera of the object the pointer entered; null for a screen-space overlay canvas.</summary>
        public Camera enterEventCamera { get; set; }
    }

    public struct RaycastResult
    {
        /// <summary>The object hit.</summary>
        public GameObject gameObject { get; set; }
    }
}
