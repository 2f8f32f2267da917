using UnityEngine;
using UnityEngine.Events;

namespace CardCreator.UI
{
    /// <summary>
    /// Subclasses raise these events so a popup does not hide while its content is busy.
    /// </summary>
    public abstract class BasePopupContent : MonoBehaviour, IPopupContent
    {
        // Not broadcasting these with a static event because editor hovering has to be handled separately.
        protected UnityEvent onContentLosesFocus = new UnityEvent();
        protected UnityEvent onContentRegainsFocus = new UnityEvent();
        public UnityEvent OnContentLosesFocus { get { return onContentLosesFocus; } }
        public UnityEvent OnContentRegainsFocus { get { return onContentRegainsFocus; } }
    }
}
