/*
 * Sets the target image to the other side's color: backColor while the front side is selected,
 * frontColor otherwise.
 */
using CardCreator.Logic;
using CardCreator.Models;
using UnityEngine;
using UnityEngine.UI;

public class PaddingBackColor : MonoBehaviour
{
    public Color frontColor;
    public Color backColor;
    public Image targetImage;

    public void SwitchColor()
    {
        var formatManager = Atto.Core.Get<FormatManager>();
        var currentSide = formatManager.SelectedSide == CardSide.Front;

        targetImage.color = currentSide ? backColor : frontColor;
    }
}
