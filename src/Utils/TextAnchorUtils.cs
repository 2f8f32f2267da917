/*
 * Moves a UnityEngine TextAnchor along one axis while keeping the other. TextAnchor names nine
 * cells of a three-by-three grid, each with a row (Upper, Middle, Lower) and a column (Left,
 * Center, Right). The two public GetAnchor overloads choose one of six private helpers from the
 * requested alignment, and each helper maps the current anchor onto the target column or row with
 * a switch. Calls share no state, so a horizontal and then a vertical call set both axes:
 * UpperRight with Center gives UpperCenter, and that with Bottom gives LowerCenter.
 */
using UnityEngine;
using CardCreator.UI;

namespace CardCreator.Utils
{
    public static class TextAnchorUtils
    {
        /// <summary>
        /// Replaces the column of currentAnchor and keeps its row. Left, Center and Right route to
        /// GetLeftAnchor, GetCenterAnchor and GetRightAnchor, so MiddleLeft with Right becomes
        /// MiddleRight.
        /// </summary>
        public static TextAnchor GetAnchor(TextAnchor currentAnchor, HorizontalAlignment horizontalAlignment)
        {
            // Starting from the input means an alignment value outside the three handled cases
            // returns the anchor unchanged, not a default anchor.
            TextAnchor resultAnchor = currentAnchor;

            switch (horizontalAlignment)
            {
                case HorizontalAlignment.Left:
                {
                    resultAnchor = GetLeftAnchor(currentAnchor);
                    break;
                }
                case HorizontalAlignment.Center:
                {
                    resultAnchor = GetCenterAnchor(currentAnchor);
                    break;
                }
                case HorizontalAlignment.Right:
                {
                    resultAnchor = GetRightAnchor(currentAnchor);
                    break;
                }
            }

            return resultAnchor;
        }

        /// <summary>
        /// Replaces the row of currentAnchor and keeps its column, so LowerCenter with Top becomes
        /// UpperCenter. Top, Middle and Bottom route to GetTopAnchor, GetMiddleAnchor and
        /// GetBottomAnchor.
        /// </summary>
        public static TextAnchor GetAnchor(TextAnchor currentAnchor, VerticalAlignment verticalAlignment)
        {
            // As in the horizontal overload, an unhandled alignment value falls through and the
            // input anchor comes back as is.
            TextAnchor resultAnchor = currentAnchor;

            switch (verticalAlignment)
            {
                case VerticalAlignment.Top:
                {
                    resultAnchor = GetTopAnchor(currentAnchor);
                    break;
                }
                case VerticalAlignment.Middle:
                {
                    resultAnchor = GetMiddleAnchor(currentAnchor);
                    break;
                }
                case VerticalAlignment.Bottom:
                {
                    resultAnchor = GetBottomAnchor(currentAnchor);
                    break;
                }
            }

            return resultAnchor;
        }

        /// <summary>
        /// Groups the nine anchors by row and returns that row's left cell, so UpperCenter and
        /// UpperRight both give UpperLeft.
        /// </summary>
        private static TextAnchor GetLeftAnchor(TextAnchor currentAnchor)
        {
            // This starting value survives only for a value outside the nine named anchors, such
            // as an integer cast to TextAnchor.
            TextAnchor resultAnchor = currentAnchor;

            // An anchor already in the left column maps to itself, so repeated calls give the same
            // result.
            switch (currentAnchor)
            {
                case TextAnchor.LowerLeft:
                case TextAnchor.LowerCenter:
                case TextAnchor.LowerRight:
                {
                    resultAnchor = TextAnchor.LowerLeft;
                    break;
                }
                case TextAnchor.MiddleLeft:
                case TextAnchor.MiddleCenter:
                case TextAnchor.MiddleRight:
                {
                    resultAnchor = TextAnchor.MiddleLeft;
                    break;
                }
                case TextAnchor.UpperLeft:
                case TextAnchor.UpperCenter:
                case TextAnchor.UpperRight:
                {
                    resultAnchor = TextAnchor.UpperLeft;
                    break;
                }
            }

            return resultAnchor;
        }

        /// <summary>
        /// Uses the same row grouping as GetLeftAnchor but returns the row's center cell, so
        /// LowerLeft and LowerRight both become LowerCenter.
        /// </summary>
        private static TextAnchor GetCenterAnchor(TextAnchor currentAnchor)
        {
            TextAnchor resultAnchor = currentAnchor;

            switch (currentAnchor)
            {
                case TextAnchor.LowerLeft:
                case TextAnchor.LowerCenter:
                case TextAnchor.LowerRight:
                {
                    resultAnchor = TextAnchor.LowerCenter;
                    break;
                }
                case TextAnchor.MiddleLeft:
                case TextAnchor.MiddleCenter:
                case TextAnchor.MiddleRight:
                {
                    resultAnchor = TextAnchor.MiddleCenter;
                    break;
                }
                case TextAnchor.UpperLeft:
                case TextAnchor.UpperCenter:
                case TextAnchor.UpperRight:
                {
                    resultAnchor = TextAnchor.UpperCenter;
                    break;
                }
            }

            return resultAnchor;
        }

        /// <summary>
        /// Uses the row grouping to return the right cell, so MiddleLeft and MiddleCenter both
        /// become MiddleRight.
        /// </summary>
        private static TextAnchor GetRightAnchor(TextAnchor currentAnchor)
        {
            TextAnchor resultAnchor = currentAnchor;

            switch (currentAnchor)
            {
                case TextAnchor.LowerLeft:
                case TextAnchor.LowerCenter:
                case TextAnchor.LowerRight:
                {
                    resultAnchor = TextAnchor.LowerRight;
                    break;
                }
                case TextAnchor.MiddleLeft:
                case TextAnchor.MiddleCenter:
                case TextAnchor.MiddleRight:
                {
                    resultAnchor = TextAnchor.MiddleRight;
                    break;
                }
                case TextAnchor.UpperLeft:
                case TextAnchor.UpperCenter:
                case TextAnchor.UpperRight:
                {
                    resultAnchor = TextAnchor.UpperRight;
                    break;
                }
            }

            return resultAnchor;
        }

        /// <summary>
        /// Groups the anchors by column instead of by row and returns that column's upper cell, so
        /// LowerRight becomes UpperRight.
        /// </summary>
        private static TextAnchor GetTopAnchor(TextAnchor currentAnchor)
        {
            TextAnchor resultAnchor = currentAnchor;

            switch (currentAnchor)
            {
                case TextAnchor.LowerLeft:
                case TextAnchor.MiddleLeft:
                case TextAnchor.UpperLeft:
                {
                    resultAnchor = TextAnchor.UpperLeft;
                    break;
                }
                case TextAnchor.LowerCenter:
                case TextAnchor.MiddleCenter:
                case TextAnchor.UpperCenter:
                {
                    resultAnchor = TextAnchor.UpperCenter;
                    break;
                }
                case TextAnchor.LowerRight:
                case TextAnchor.MiddleRight:
                case TextAnchor.UpperRight:
                {
                    resultAnchor = TextAnchor.UpperRight;
                    break;
                }
            }

            return resultAnchor;
        }

        /// <summary>
        /// Uses the column grouping to return the middle cell, so UpperLeft and LowerLeft both
        /// become MiddleLeft, and a middle anchor maps to itself.
        /// </summary>
        private static TextAnchor GetMiddleAnchor(TextAnchor currentAnchor)
        {
            TextAnchor resultAnchor = currentAnchor;

            switch (currentAnchor)
            {
                case TextAnchor.LowerLeft:
                case TextAnchor.MiddleLeft:
                case TextAnchor.UpperLeft:
                {
                    resultAnchor = TextAnchor.MiddleLeft;
                    break;
                }
                case TextAnchor.LowerCenter:
                case TextAnchor.MiddleCenter:
                case TextAnchor.UpperCenter:
                {
                    resultAnchor = TextAnchor.MiddleCenter;
                    break;
                }
                case TextAnchor.LowerRight:
                case TextAnchor.MiddleRight:
                case TextAnchor.UpperRight:
                {
                    resultAnchor = TextAnchor.MiddleRight;
                    break;
                }
            }

            return resultAnchor;
        }

        /// <summary>
        /// Uses the column grouping to return the lower cell, so UpperCenter and MiddleCenter both
        /// become LowerCenter.
        /// </summary>
        private static TextAnchor GetBottomAnchor(TextAnchor currentAnchor)
        {
            TextAnchor resultAnchor = currentAnchor;

            switch (currentAnchor)
            {
                case TextAnchor.LowerLeft:
                case TextAnchor.MiddleLeft:
                case TextAnchor.UpperLeft:
                {
                    resultAnchor = TextAnchor.LowerLeft;
                    break;
                }
                case TextAnchor.LowerCenter:
                case TextAnchor.MiddleCenter:
                case TextAnchor.UpperCenter:
                {
                    resultAnchor = TextAnchor.LowerCenter;
                    break;
                }
                case TextAnchor.LowerRight:
                case TextAnchor.MiddleRight:
                case TextAnchor.UpperRight:
                {
                    resultAnchor = TextAnchor.LowerRight;
                    break;
                }
            }

            return resultAnchor;
        }
    }
}
