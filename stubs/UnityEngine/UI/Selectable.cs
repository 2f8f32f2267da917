// Stand-in for the Unity engine (UnityEngine.UI): Selectable, the base of the interactive
// controls. It keeps the list of enabled selectables, whether it is interactable, and selects
// itself through the EventSystem. Pointer enter/exit/down/up only change visual state in Unity,
// which has no meaning here, except that pressing selects the control.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler,
        ISelectHandler, IDeselectHandler
    {
        private static readonly List<Selectable> enabledSelectables = new List<Selectable>();

        [SerializeField]
        private bool m_Interactable = true;

        /// <summary>Every enabled Selectable, in the order they were enabled.</summary>
        public static Selectable[] allSelectablesArray
        {
            get { return enabledSelectables.ToArray(); }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                if (m_Interactable == value)
                {
                    return;
                }

                m_Interactable = value;
                if (!m_Interactable && EventSystem.current.currentSelectedGameObject == gameObject)
                {
                    EventSystem.current.SetSelectedGameObject(null);
                }
            }
        }

        /// <summary>Interactable, and no CanvasGroup above forbids interaction.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable)
            {
                return false;
            }

            for (Transform current = transform; current != null; current = current.parent)
            {
                CanvasGroup group = current.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.interactable)
                {
                    return false;
                }
            }

            return true;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!enabledSelectables.Contains(this))
            {
                enabledSelectables.Add(this);
            }
        }

        protected override void OnDisable()
        {
            enabledSelectables.Remove(this);
            base.OnDisable();
        }

        /// <summary>Makes this the EventSystem's selected object.</summary>
        public virtual void Select()
        {
            EventSystem system = EventSystem.current;
            if (system == null || system.alreadySelecting)
            {
                return;
            }

            system.SetSelectedGameObject(gameObject);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }

            if (IsInteractable() && EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            }
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
        }
    }
}
