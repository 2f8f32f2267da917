// Stand-in for the Unity engine (UnityEngine.EventSystems): the EventSystem, which keeps the
// selected object and sends it selection events. There is no pointer device and no raycaster
// here, so RaycastAll finds nothing. A Unity scene always holds an EventSystem; as no scene is
// loaded here, `current` makes one on first use when none is enabled.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> systems = new List<EventSystem>();

        [System.NonSerialized]
        private GameObject selectedObject;

        [System.NonSerialized]
        private BaseInputModule inputModule;

        public static EventSystem current
        {
            get
            {
                systems.RemoveAll(each => each == null);
                if (systems.Count == 0)
                {
                    var gameObject = new GameObject("EventSystem");
                    EventSystem created = gameObject.AddComponent<EventSystem>();
                    if (!systems.Contains(created))
                    {
                        systems.Add(created);
                    }
                }

                return systems[0];
            }
            set
            {
                int index = systems.IndexOf(value);
                if (index > 0)
                {
                    systems.RemoveAt(index);
                    systems.Insert(0, value);
                }
            }
        }

        public GameObject currentSelectedGameObject
        {
            get { return selectedObject; }
        }

        /// <summary>True while a selection change is being sent.</summary>
        internal bool alreadySelecting { get; private set; }

        public BaseInputModule currentInputModule
        {
            get
            {
                if (inputModule == null)
                {
                    inputModule = GetComponent<BaseInputModule>();
                    if (inputModule == null)
                    {
                        inputModule = gameObject.AddComponent<BaseInputModule>();
                    }
                }

                return inputModule;
            }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, new BaseEventData(this));
        }

        /// <summary>Deselects the previous object and selects the new one, sending both their events.</summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (alreadySelecting)
            {
                Debug.LogError("Attempting to select " + (selected != null ? selected.name : "null") + " while already selecting an object.");
                return;
            }

            alreadySelecting = true;
            try
            {
                if (selected == selectedObject)
                {
                    return;
                }

                ExecuteEvents.Execute(selectedObject, pointer, ExecuteEvents.deselectHandler);
                selectedObject = selected;
                ExecuteEvents.Execute(selectedObject, pointer, ExecuteEvents.selectHandler);
            }
            finally
            {
                alreadySelecting = false;
            }
        }

        /// <summary>Collects what lies under the pointer: there are no raycasters here, so nothing.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!systems.Contains(this))
            {
                systems.Add(this);
            }
        }

        protected override void OnDisable()
        {
            systems.Remove(this);
            base.OnDisable();
        }

        /// <summary>Each frame the selected object gets an update event, as the input module sends it.</summary>
        protected virtual void Update()
        {
            if (current != this || selectedObject == null)
            {
                return;
            }

            ExecuteEvents.Execute(selectedObject, new BaseEventData(this), ExecuteEvents.updateSelectedHandler);
        }
    }

    /// <summary>The input module of an EventSystem; here it only gives access to the input state.</summary>
    public class BaseInputModule : UIBehaviour
    {
        [System.NonSerialized]
        private BaseInput inputSource;

        public BaseInput input
        {
            get
            {
                if (inputSource == null)
                {
                    inputSource = GetComponent<BaseInput>();
                    if (inputSource == null)
                    {
                        inputSource = gameObject.AddComponent<BaseInput>();
                    }
                }

                return inputSource;
            }
        }
    }

    /// <summary>Reads the input state for the input module (here: the stand-in Input's state).</summary>
    public class BaseInput : UIBehaviour
    {
        public virtual Vector2 mousePosition
        {
            get { return Input.mousePosition; }
        }
    }
}
