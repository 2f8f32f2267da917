/*
 * Holds one named aspect ratio, its "w:h" label and numeric value, plus the label with both sides
 * swapped.
 */
using UnityEngine;

public class BeautyfulAspectRatio
{
    public string name;
    public string ratio;
    public float aspect;

    public string reversedRatio
    {
        get
        {
            string[] ratio = this.ratio.Split(new char[] { ':' });
            return ratio[1] + ":" + ratio[0];
        }
    } 
}
