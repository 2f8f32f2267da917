// Stand-in for the MaterialUI asset: MaterialColor, the Material Design text and icon colours
// (black at the guideline opacities for dark text on a light background).
using UnityEngine;

namespace MaterialUI
{
    public static class MaterialColor
    {
        public static Color textDark
        {
            get { return new Color(0f, 0f, 0f, 0.87f); }
        }

        public static Color textHintDark
        {
            get { return new Color(0f, 0f, 0f, 0.38f); }
        }

        public static Color iconDark
        {
            get { return new Color(0f, 0f, 0f, 0.54f); }
        }
    }
}
