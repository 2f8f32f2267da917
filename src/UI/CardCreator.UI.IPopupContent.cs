/*
 * Popup content exposing Unity events raised when it loses and regains focus.
 */
using UnityEngine.Events;

namespace CardCreator.UI
{
    public interface IPopupContent
    {
        UnityEvent OnContentLosesFocus { get; }

        UnityEvent OnContentRegainsFocus { get; }
    }
}
