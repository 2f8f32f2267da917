/*
 * Gives static access to a single shared tooltip. The first instance registers itself, and any
 * later one destroys its own GameObject. Hide fades the tooltip out over 0.2 seconds and then
 * deactivates it. Show and Hide both add a CanvasGroup to the tooltip if it has none, and both
 * need a registered instance.
 */
using Atto;
using DG.Tweening;
using UnityEngine;

namespace CardCreator.UI
{
    public class TooltipManager : MonoBehaviour
    {
        [SerializeField] private Canvas canvas;
        [SerializeField] private Tooltip tooltip;

        private static TooltipManager instance;

        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            else
            {
                Destroy(gameObject);
            }
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        private void OnApplicationQuit()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        public static void Show(string text)
        {
            // Fades in only when hidden; while fully shown only the text changes, so moving between
            // targets does not flicker.
            var canvasGroup = instance.tooltip.GetOrAddComponent<CanvasGroup>();
            if (!instance.tooltip.gameObject.activeSelf)
            {
                canvasGroup.alpha = 0.0f;
                // The tooltip is positioned before it is activated, so its first visible frame is
                // already at the cursor.
                instance.tooltip.SetPosition(UnityEngine.EventSystems.EventSystem.current.currentInputModule.input.mousePosition);
                instance.tooltip.gameObject.SetActive(true);
                canvasGroup.DOFade(1.0f, 0.2f);
            }
            else if (DOTween.IsTweening(canvasGroup))
            {
                // A running fade-out is replaced so it cannot deactivate the tooltip.
                DOTween.Kill(canvasGroup);
                canvasGroup.DOFade(1.0f, 0.2f);
            }

            instance.tooltip.SetText(text);
        }

        public static void Hide()
        {
            var canvasGroup = instance.tooltip.GetOrAddComponent<CanvasGroup>();
            // Any running fade-in is killed first so it cannot override the fade-out.
            DOTween.Kill(canvasGroup);
            canvasGroup.DOFade(0.0f, 0.2f).OnComplete(() =>
            {
                instance.tooltip.gameObject.SetActive(false);
            });
        }
    }
}
