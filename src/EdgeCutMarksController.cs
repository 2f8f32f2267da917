/*
 * Fades a cut-marks overlay in when any layer of the current card format has negative padding, and
 * out otherwise. Awake starts the overlay transparent. Start subscribes to the format manager's
 * initialization and padding-change events and evaluates the current format once; every later
 * check runs from those two events.
 */
using CardCreator.Events;
using CardCreator.Logic;
using CardCreator.Models;
using DG.Tweening;
using UnityEngine;

public class EdgeCutMarksController : MonoBehaviour
{
    /// <summary>
    /// Whatever is assigned here is replaced by the manager from Atto.Core in Awake.
    /// </summary>
    [SerializeField]
    private FormatManager formatManager;

    private CanvasGroup canvasGroup;

    private void Awake()
    {
        formatManager = Atto.Core.Get<FormatManager>();
        canvasGroup = GetComponent<CanvasGroup>();

        canvasGroup.alpha = 0f;
    }

    private void Start()
    {
        SuscribeListeners();
        RefreshCutmarks(formatManager.CardFormat);
    }

    private void SuscribeListeners()
    {
        formatManager.Events.AddListener(OnFormatChangePadding, FormatLayerChangePaddingEvent.EVENT_TYPE);
        formatManager.Events.AddListener(OnFormatInit, InitializeFormatEvent.EVENT_TYPE);
    }

    private void OnFormatInit(IEventData eventData)
    {
        InitializeFormatEvent initEvent = eventData as InitializeFormatEvent;
        RefreshCutmarks(initEvent.Format);
    }

    private void OnFormatChangePadding(IEventData eventData)
    {
        FormatLayerChangePaddingEvent changePaddingEvent = eventData as FormatLayerChangePaddingEvent;
        RefreshCutmarks(changePaddingEvent.Format);
    }

    private void RefreshCutmarks(CardFormat cardFormat)
    {
        if (FormatHasBleeding(cardFormat))
        {
            ShowCutmarks();
        }
        else
        {
            HideCutmarks();
        }
    }

    /// <summary>
    /// Checks front layers, then back layers; the first negative padding found ends the search with
    /// true.
    /// </summary>
    private bool FormatHasBleeding(CardFormat cardFormat)
    {
        foreach (FormatLayer layer in cardFormat.FrontLayers)
        {
            if (layer.Padding < 0)
            {
                return true;
            }
        }

        foreach (FormatLayer layer in cardFormat.BackLayers)
        {
            if (layer.Padding < 0)
            {
                return true;
            }
        }

        return false;
    }

    private void HideCutmarks()
    {
        // Both fades tween the CanvasGroup alpha over 0.3 s.
        canvasGroup.DOFade(0, 0.3f);
    }

    private void ShowCutmarks()
    {
        canvasGroup.DOFade(1, 0.3f);
    }
}
