/*
 * Caches the Text on this object in Awake and lets callers replace its string.
 */
using UnityEngine;
using UnityEngine.UI;

public class RadialMenuLabel : MonoBehaviour {
    private Text label;

    private void Awake()
    {
        label = GetComponent<Text>();
    }

    public void SetText(string text)
    {
        label.text = text;
    }
}
