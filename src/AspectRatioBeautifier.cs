/*
 * Shows a named aspect ratio for a slider value and snaps the slider onto known ratios. Awake
 * caches the Text on this object and the Slider above it, subscribes to the slider's value changes
 * and fills a fixed table of eight ratios. Each change is then matched against that table in both
 * orientations, and the label is rewritten.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AspectRatioBeautifier : MonoBehaviour
{
    /// <summary>
    /// Filled once in Awake; GetRatioText walks it in this order, so a later match overrides an
    /// earlier one.
    /// </summary>
    private List<BeautyfulAspectRatio> aspectRatioList;
    private Text ratioText;
    private Slider parentSlider;

    private void Awake()
    {
        ratioText = GetComponent<Text>();
        parentSlider = GetComponentInParent<Slider>();

        parentSlider.onValueChanged.AddListener(OnSliderValueChange);

        aspectRatioList = new List<BeautyfulAspectRatio>();

        aspectRatioList.Add(new BeautyfulAspectRatio
        {
            name = "Squared",
            ratio = "1:1",
            aspect = 1f
        });

        aspectRatioList.Add(new BeautyfulAspectRatio
        {
            name = "Poker",
            ratio = "7:5",
            aspect = 1.4f
        });

        aspectRatioList.Add(new BeautyfulAspectRatio
        {
            name = "Catan",
            ratio = "3:2",
            aspect = 1.5f
        });

        aspectRatioList.Add(new BeautyfulAspectRatio
        {
            name = "Timeline",
            ratio = "17:9",
            aspect = 1.53f
        });

        aspectRatioList.Add(new BeautyfulAspectRatio
        {
            name = "Bridge",
            ratio = "14:9",
            aspect = 1.55f
        });

        aspectRatioList.Add(new BeautyfulAspectRatio
        {
            name = "Tarot",
            ratio = "11:7",
            aspect = 1.57f
        });

        aspectRatioList.Add(new BeautyfulAspectRatio
        {
            name = "Golden",
            ratio = "16:10",
            aspect = 1.618f
        });

        aspectRatioList.Add(new BeautyfulAspectRatio
        {
            name = "Screen",
            ratio = "16:9",
            aspect = 1.777f
        });
    }

    public void OnSliderValueChange(float newAspect)
    {
        ratioText.text = GetRatioText(newAspect);
    }

    private string GetRatioText(float newAspect)
    {
        // "-" is shown when no entry lies within 0.005 of the value; -1 marks that nothing
        // matched.
        string ratio = "-";
        float foundAspect = -1f;

        foreach(BeautyfulAspectRatio aspectRatio in aspectRatioList)
        {
            if(Mathf.Abs(aspectRatio.aspect - newAspect) < 0.005f)
            {
                ratio = aspectRatio.ratio;
                foundAspect = aspectRatio.aspect;
            }

            // The reciprocal covers the portrait form: a value of 0.714 is within 0.005 of 1 / 1.4
            // and yields the reversed Poker ratio, "5:7".
            if(Mathf.Abs((1f / aspectRatio.aspect) - newAspect) < 0.005f)
            {
                ratio = aspectRatio.reversedRatio;
                foundAspect = 1f / aspectRatio.aspect;
            }
        }

        if(foundAspect != -1f)
        {
            // Snaps the slider onto the exact table value, so 1.62 becomes 1.618.
            parentSlider.value = foundAspect;
        }

        return ratio;
    }
}
