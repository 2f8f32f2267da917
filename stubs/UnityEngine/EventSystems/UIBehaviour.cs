// Stand-in for the Unity engine (UnityEngine.EventSystems): UIBehaviour, the base of the UI
// components. Its lifecycle methods are protected virtual so that subclasses can override them;
// the engine calls them by name like any MonoBehaviour's.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnRectTransformDimensionsChange()
        {
        }

        /// <summary>True while the component is enabled and its GameObject is active in the hierarchy.</summary>
        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }
}
