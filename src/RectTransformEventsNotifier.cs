/*
 * Forwards Unity's rect-transform dimension-change callback to a public UnityEvent for listeners.
 */
using UnityEngine;
using UnityEngine.Events;

public class RectTransformEventsNotifier : MonoBehaviour
{
    public UnityEvent OnDimensionsChange = new UnityEvent();

    private void OnRectTransformDimensionsChange()
    {
        OnDimensionsChange.Invoke();
    }
}
