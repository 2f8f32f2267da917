/*
 * Plays the intro animation of a splash screen as one tween sequence and allows it to be skipped.
 * Start hides the logo, buttons and other canvas groups and drops the buttons 250 units below
 * their final spot. It then chains a fill of the top image, a recolour with a shadow, and a slide
 * of the top image together with the logo and buttons. Last, the remaining groups fade in, about
 * 5.25 s in total.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SplashAnimator : MonoBehaviour
{
    [Header("Settings")]
    public bool autoSkipOnEditor = true;

    [Header("References")]
    public Image topImage;
    public Image bottomImage;
    public Color topColor;
    public Shadow shadow;
    public RectTransform buttonsTransform;
    public CanvasGroup logoGroup;
    public CanvasGroup buttonsGroup;
    public CanvasGroup valmemexLogo;
    public CanvasGroup versionLabel;
    public CanvasGroup languageButton;

    private Sequence sequence;

    private void Start()
    {
        logoGroup.alpha = 0;
        buttonsGroup.alpha = 0;
        valmemexLogo.alpha = 0;
        versionLabel.alpha = 0;
        languageButton.alpha = 0;

        Vector2 finalAnchor = buttonsTransform.anchoredPosition;
        buttonsTransform.anchoredPosition += Vector2.down * 250;

        sequence = DOTween.Sequence();
        sequence.AppendInterval(0.25f);
        sequence.Append(DOTween.To(() => topImage.fillAmount, x => topImage.fillAmount = x, 1f, 2f).SetEase(Ease.InOutCubic));
        // Shadow and bottom image appear only once the fill has finished.
        sequence.AppendCallback(EnableShadowAndBottomImage);
        sequence.Append(DOTween.To(() => topImage.color, x => topImage.color = x, topColor, 1f));
        sequence.Join(DOTween.To(() => shadow.effectDistance, x => shadow.effectDistance = x, new Vector2(3, -3), 1f));
        sequence.Append(topImage.rectTransform.DOAnchorPos(new Vector2(-25, 20), 0.5f));
        sequence.Join(DOTween.To(() => logoGroup.alpha, x => logoGroup.alpha = x, 1f, 1f));
        sequence.Join(buttonsTransform.DOAnchorPos(finalAnchor, 0.5f).SetEase(Ease.OutCirc));
        sequence.Join(DOTween.To(() => buttonsGroup.alpha, x => buttonsGroup.alpha = x, 1f, 1f));
        sequence.Append(DOTween.To(() => valmemexLogo.alpha, x => valmemexLogo.alpha = x, 1f, 1f));
        sequence.Join(DOTween.To(() => versionLabel.alpha, x => versionLabel.alpha = x, 1f, 1f));
        sequence.Join(DOTween.To(() => languageButton.alpha, x => languageButton.alpha = x, 1f, 1f));
        // Completing the sequence early may jump past the appended callback, so the same method
        // also runs on completion.
        sequence.OnComplete(EnableShadowAndBottomImage);

        if (autoSkipOnEditor && Application.isEditor)
        {
            sequence.Complete();
        }
    }

    private void EnableShadowAndBottomImage()
    {
        shadow.enabled = true;
        bottomImage.enabled = true;
    }

    public void SkipAnimation()
    {
        // Skipping does nothing once the sequence has finished or before Start has built it.
        if (sequence != null && sequence.IsPlaying())
        {
            sequence.Complete();
        }
    }
}
