/*
 * Sizes a card preview rectangle to the blueprint's proportions and fills it with a rendered
 * front-side texture. Initialize must be called with a format before RefreshPreview.
 * RefreshPreview fits the format into a square of maxSideSize, builds a throwaway card for that
 * format and asks the preview manager for a texture while a loading indicator is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using MaterialUI;
using CardCreator.Models;
using CardCreator.Utils;
using CardCreator.Logic;

public class CardSetBlueprintPreview : MonoBehaviour
{
    [SerializeField]
    private RectTransform cardPreview;
    [SerializeField]
    private RawImage imagePreview;
    [SerializeField]
    private CircularProgressIndicator loadingIndicator;
    [SerializeField]
    private float maxSideSize = 512f;

    private CardPreviewManager previewManager;

    private CardFormat format;

    private void Awake()
    {
        previewManager = Atto.Core.Get<CardPreviewManager>();
    }

    public void Initialize(CardFormat format)
    {
        this.format = format;
    }

    public void RefreshPreview(bool rebuildCache)
    {
        float ratio = format.LayoutSettings.Width / format.LayoutSettings.Height;
        Vector2 sizeDelta = new Vector2();

        // The longer side gets maxSideSize: a 63.5 × 88.9 format has ratio 0.714 and becomes about
        // 366 × 512, and a square one falls to the else branch as 512 × 512.
        if (ratio > 1)
        {
            sizeDelta.x = maxSideSize;
            sizeDelta.y = maxSideSize / ratio;
        }
        else
        {
            sizeDelta.x = maxSideSize * ratio;
            sizeDelta.y = maxSideSize;
        }

        cardPreview.sizeDelta = sizeDelta;

        CardInfo info = new CardInfo(System.Guid.NewGuid(), format.Id);

        CollectionManagerUtils.InitializeCard(info);

        loadingIndicator.Show();

        // The requested size is the larger side, which is always maxSideSize; the indicator is
        // hidden whether the request fails or succeeds.
        RSG.IPromise<Texture2D> frontTask = previewManager.RequestPreview(this, info, CardSide.Front, Mathf.Max(sizeDelta.x, sizeDelta.y), false, rebuildCache);
        frontTask.Catch((e) =>
        {
            loadingIndicator.Hide();
        })
        .Done((texture) =>
        {
            loadingIndicator.Hide();

            imagePreview.texture = texture;
        });
    }
}
