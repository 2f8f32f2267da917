/*
 * Resizes this rect so it keeps a 16:9 shape inside its parent, also in edit mode. The layout is
 * rechecked only when the screen size changes.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ScreenAspectController : MonoBehaviour
{
    private float aspect = 16f / 9f;

    private float lastCheckedHeight;
    private float lastCheckedWidth;

    private RectTransform parentRectTransform;
    private RectTransform rectTransform;

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        parentRectTransform = transform.parent.GetComponent<RectTransform>();
    }

    private void LateUpdate()
    {
        if (lastCheckedWidth != Screen.width || lastCheckedHeight != Screen.height)
        {
            lastCheckedWidth = Screen.width;
            lastCheckedHeight = Screen.height;

            CheckScreenRatio();
        }
    }

    private void CheckScreenRatio()
    {
        // Reset first so an earlier compensation does not survive; at exactly 16:9 neither branch
        // runs and the size delta stays zero.
        rectTransform.sizeDelta = Vector2.zero;

        // On a 2560 × 1080 screen with a parent of that size, the reference width is 1920, so the
        // rect is shrunk by 640 horizontally.
        if (Screen.width > Screen.height * aspect)
        {
            float refWidth = parentRectTransform.rect.height * aspect;
            float compensation = parentRectTransform.rect.width - refWidth;

            rectTransform.sizeDelta = new Vector2(-compensation, 0);
        }

        if (Screen.height > Screen.width / aspect)
        {
            float refHeight = parentRectTransform.rect.width / aspect;
            float compensation = parentRectTransform.rect.height - refHeight;

            rectTransform.sizeDelta = new Vector2(0, -compensation);
        }
    }
}
