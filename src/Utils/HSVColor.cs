using UnityEngine;

namespace CardCreator.Utils
{
    /// <summary>
    /// A colour as hue, saturation and value, each from 0 to 1, plus alpha.
    /// </summary>
    public struct HSVColor
    {
        public float H;
        public float S;
        public float V;
        public float A;

        public HSVColor(Color color)
        {
            Color.RGBToHSV(color, out H, out S, out V);
            A = color.a;
        }

        public Color ToRGB()
        {
            Color color = Color.HSVToRGB(H, S, V);
            color.a = A;
            return color;
        }
    }
}
