using UnityEngine;
using UnityEngine.UI;
using CardCreator.Utils;
using CardCreator.UI;

namespace CardCreator.Logic
{
    /// <summary>
    /// This class handles a pool of popup balloons instances in a shared canvas area where all popups are drawn
    /// </summary>
    public class PopupManager : Manager
    {
        static readonly string prefabPath = "UI/Popups/Popup Balloon";
        PopupBalloon popupPrefab;
        RectTransform rectTransform;

        public PopupManager() : base(true, false)
        {
            rectTransform = GenerateTransform();

            popupPrefab = Resources.Load<PopupBalloon>(prefabPath);
            // Two balloons are pooled up front. ShowPopup spawns from this pool and
            // OnPopupBalloonHidden recycles back into it.
            popupPrefab.CreatePool(2);
        }

        /// <summary>
        /// Open a popup balloon anchored to target element
        /// </summary>
        /// <param name="target">Rect trasnform of the target component</param>
        /// <param name="targetAnchor">The anchor of the target component to be used as position reference</param>
        /// <param name="content">The content to show as message or as a custom UI element</param>
        public PopupBalloon ShowPopup(RectTransform target, TextAnchor targetAnchor, BasePopupContent content)
        {
            PopupBalloon balloon = popupPrefab.Spawn(rectTransform);
            // Scale is reset on every spawn so a reused instance renders at 1:1 inside the popup
            // canvas.
            balloon.GetComponent<RectTransform>().localScale = Vector3.one;
            balloon.Initialize(target, targetAnchor, content);
            // The listener is added on every show and removed on hide, so a recycled balloon never
            // stacks handlers across reuses.
            balloon.OnPopupHidden.AddListener(OnPopupBalloonHidden);
            balloon.Show(true);
            return balloon;
        }

        private void OnPopupBalloonHidden(PopupBalloon balloon)
        {
            balloon.OnPopupHidden.RemoveListener(OnPopupBalloonHidden);
            // Content is disposed before the balloon returns to the pool, where it can be spawned
            // again at once.
            balloon.Dispose();
            balloon.Recycle();
        }
      
        /// <summary>
        /// Generate a rect transform element to be used by popup balloons as container
        /// </summary>
        private RectTransform GenerateTransform()
        {
            // Only an active object carrying the tag is found. Without one, the manager has no
            // container.
            GameObject mainCanvasObj = GameObject.FindGameObjectWithTag("MainCanvas");
            if (mainCanvasObj == null)
            {
                Debug.Log("There must be an active Canvas element in the scene with \"MainCanvas\" tag");
                return null;
            }

            Canvas mainCanvas = mainCanvasObj.GetComponent<Canvas>();
            if (mainCanvas == null)
            {
                Debug.Log("There must be an active Canvas element in the scene with \"MainCanvas\" tag");
                return null;
            }

            // Create new game object with canvas and adjust parent rect dimensions to main canvas
            GameObject popupCanvasObj = new GameObject("Popups Canvas");
            popupCanvasObj.AddComponent<Canvas>();
            popupCanvasObj.AddComponent<GraphicRaycaster>();
            // Adding a Canvas replaces the Transform with a RectTransform, so this lookup finds
            // one.
            RectTransform popupCanvasTransform = popupCanvasObj.GetComponent<RectTransform>();
            popupCanvasTransform.SetParent(mainCanvas.transform);
            // Popups draw above the main canvas children that exist at this point. Children added
            // later are drawn over them.
            popupCanvasTransform.SetAsLastSibling();
            popupCanvasTransform.localScale = Vector3.one;
            popupCanvasTransform.anchoredPosition = Vector2.zero;
            // Full-stretch anchors with a zero sizeDelta make the popup area match the main canvas
            // exactly.
            popupCanvasTransform.anchorMin = new Vector2(0, 0);
            popupCanvasTransform.anchorMax = new Vector2(1, 1);
            popupCanvasTransform.sizeDelta = new Vector2(0, 0);
            return popupCanvasTransform;
        }
    }
}
