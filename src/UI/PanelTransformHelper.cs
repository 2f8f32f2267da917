using CardCreator.Models;
using UnityEngine;

namespace CardCreator.UI
{
    /// <summary>
    /// Contains useful methods to calculate the real transform data of <see cref="FormatPanel"/>.
    /// </summary>
    public static class PanelTransformHelper
    {
        #region PUBLIC_METHODS

        /// <summary>Returns the anchor min of the specified <see cref="FormatPanel"/>.</summary>
        public static Vector2 GetSplitModeAnchorMin(FormatPanel panel)
        {
            // Starts from the whole unit rect, so the result is in card-relative 0..1 space.
            Rect parentRect = new Rect(0, 0, 1, 1);
            return GetGlobalAnchorMin(panel, ref parentRect);
        }

        /// <summary>Returns the anchor max of the specified <see cref="FormatPanel"/>.</summary>
        public static Vector2 GetSplitModeAnchorMax(FormatPanel panel)
        {
            Rect parentRect = new Rect(0, 0, 1, 1);
            return GetGlobalAnchorMax(panel, ref parentRect);
        }

        /// <summary>Calculates 'recursively' the anchor min of the specified panel.</summary>
        /// <param name="currentRect">
        /// The position and dimensions of the panel relative to the <see cref="Parent"/> 
        /// <see cref="FormatPanel"/> instance.
        /// </param>
        public static Vector2 GetGlobalAnchorMin(FormatPanel panel, ref Rect currentRect)
        {
            // Ancestors are applied first, narrowing the rect from the root down to this panel.
            if (panel.Parent != null)
                GetGlobalAnchorMin(panel.Parent, ref currentRect);

            // The rect is passed by ref, so min and max calls each need their own fresh rect.
            UpdateRect(ref currentRect, panel);
            return currentRect.min;
        }

        /// <summary>Calculates 'recursively' the anchor max of the specified panel.</summary>
        /// <param name="currentRect">
        /// The position and dimensions of the panel relative to the <see cref="Parent"/> 
        /// <see cref="FormatPanel"/> instance.
        /// </param>
        public static Vector2 GetGlobalAnchorMax(FormatPanel panel, ref Rect currentRect)
        {
            if (panel.Parent != null)
                GetGlobalAnchorMax(panel.Parent, ref currentRect);

            UpdateRect(ref currentRect, panel);
            return currentRect.max;
        }

        #endregion

        #region PRIVATE_METHODS

        /// <summary>Modifies the specified rect with the new data from the panel.</summary>
        /// <param name="currentRect">
        /// The position and dimensions of the panel relative to the <see cref="Parent"/> 
        /// <see cref="FormatPanel"/> instance.
        /// </param>
        /// <param name="panel">The panel to read data from.</param>
        public static void UpdateRect(ref Rect currentRect, FormatPanel panel)
        {
            Vector2 anchorMin = new Vector2();
            // Maps the panel's local anchor into the parent's range: parent x 0.5..1 with anchor
            // 0.5 gives 0.75.
            anchorMin.x = Mathf.Lerp(currentRect.xMin, currentRect.xMax, panel.AnchorMin.x);
            anchorMin.y = Mathf.Lerp(currentRect.yMin, currentRect.yMax, panel.AnchorMin.y);


            Vector2 anchorMax = new Vector2();
            anchorMax.x = Mathf.Lerp(currentRect.xMin, currentRect.xMax, panel.AnchorMax.x);
            anchorMax.y = Mathf.Lerp(currentRect.yMin, currentRect.yMax, panel.AnchorMax.y);

            // min is set before max; both are computed first so the second lerp still uses the
            // parent rect.
            currentRect.min = anchorMin;
            currentRect.max = anchorMax;
        }

        #endregion
    }
}
