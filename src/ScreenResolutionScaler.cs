/*
 * Sets the CanvasScaler scale factor from the screen height whenever this rect transform's
 * dimensions change.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenResolutionScaler : MonoBehaviour
{
    [SerializeField]
    private int refereceResolution = 1080;

    private CanvasScaler canvasScaler;

    private float CanvasScaleFactor
    {
        set
        {
            if(canvasScaler == null)
            {
                canvasScaler = GetComponent<CanvasScaler>();
            }

            canvasScaler.scaleFactor = value;
        }
    }

    private void OnRectTransformDimensionsChange()
    {
        ScaleCanvas();
    }

    private void ScaleCanvas()
    {
        // Integer division floors the ratio: 2160 / 1080 gives 2, 1600 gives 1, and 720 gives 0,
        // which is raised to 1.
        CanvasScaleFactor = Mathf.Max(1, Screen.height / refereceResolution);
    }
}
