/*
 * An anchor combines a row (Upper, Middle, Lower) with a column (Left, Center, Right, Justify).
 * Each GetAnchor overload replaces one part and keeps the other, routing through one helper per
 * target value. Each helper maps all anchors of a row or column to the same result, and an anchor
 * value not listed in a helper is returned unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using CardCreator.Models;
using CardCreator.UI;

namespace CardCreator.Utils
{
    public static class RichTextAnchorUtils
    {
        /// <summary>
        /// Changes only the horizontal part. For example, MiddleRight with Left gives MiddleLeft,
        /// and LowerCenter with Justify gives LowerJustify. An alignment value not covered by the
        /// switch returns the current anchor untouched.
        /// </summary>
        public static RichTextAnchor GetAnchor(RichTextAnchor currentAnchor, RichTextAlignment TextAlignment)
        {
            RichTextAnchor anchor = currentAnchor;
            switch (TextAlignment)
            {
                case RichTextAlignment.Left:
                    anchor = GetLeftAnchor(currentAnchor);
                    break;
                case RichTextAlignment.Center:
                    anchor = GetCenterAnchor(currentAnchor);
                    break;
                case RichTextAlignment.Right:
                    anchor = GetRightAnchor(currentAnchor);
                    break;
                case RichTextAlignment.Justify:
                    anchor = GetJustifyAnchor(currentAnchor);
                    break;
            }
            return anchor;
        }
        /// <summary>
        /// Changes only the vertical part. For example, UpperJustify with Bottom gives
        /// LowerJustify, and MiddleLeft with Top gives UpperLeft. A vertical alignment value
        /// outside Top, Middle and Bottom leaves the anchor as it is.
        /// </summary>
        public static RichTextAnchor GetAnchor(RichTextAnchor currentAnchor, VerticalAlignment verticalAlignment)
        {
            RichTextAnchor anchor = currentAnchor;
            switch (verticalAlignment)
            {
                case VerticalAlignment.Top:
                    anchor = GetTopAnchor(currentAnchor);
                    break;
                case VerticalAlignment.Middle:
                    anchor = GetMiddleAnchor(currentAnchor);
                    break;
                case VerticalAlignment.Bottom:
                    anchor = GetBottomAnchor(currentAnchor);
                    break;
            }
            return anchor;
        }

        /// <summary>
        /// Keeps the row and sets the column to Left, so all four Upper anchors become UpperLeft,
        /// all four Middle anchors MiddleLeft and all four Lower anchors LowerLeft. An anchor
        /// outside these twelve is returned unchanged.
        /// </summary>
        static RichTextAnchor GetLeftAnchor(RichTextAnchor currentAnchor)
        {
            RichTextAnchor anchor = currentAnchor;
            switch (currentAnchor)
            {
                case RichTextAnchor.UpperLeft:
                case RichTextAnchor.UpperCenter:
                case RichTextAnchor.UpperRight:
                case RichTextAnchor.UpperJustify:
                    anchor = RichTextAnchor.UpperLeft;
                    break;
                case RichTextAnchor.MiddleLeft:
                case RichTextAnchor.MiddleCenter:
                case RichTextAnchor.MiddleRight:
                case RichTextAnchor.MiddleJustify:
                    anchor = RichTextAnchor.MiddleLeft;
                    break;
                case RichTextAnchor.LowerLeft:
                case RichTextAnchor.LowerCenter:
                case RichTextAnchor.LowerRight:
                case RichTextAnchor.LowerJustify:
                    anchor = RichTextAnchor.LowerLeft;
                    break;
            }
            return anchor;
        }
        /// <summary>
        /// Keeps the row and sets the column to Center. For example, UpperJustify becomes
        /// UpperCenter and LowerLeft becomes LowerCenter; an already-centred anchor stays as it is.
        /// </summary>
        static RichTextAnchor GetCenterAnchor(RichTextAnchor currentAnchor)
        {
            RichTextAnchor anchor = currentAnchor;
            switch (currentAnchor)
            {
                case RichTextAnchor.UpperLeft:
                case RichTextAnchor.UpperCenter:
                case RichTextAnchor.UpperRight:
                case RichTextAnchor.UpperJustify:
                    anchor = RichTextAnchor.UpperCenter;
                    break;
                case RichTextAnchor.MiddleLeft:
                case RichTextAnchor.MiddleCenter:
                case RichTextAnchor.MiddleRight:
                case RichTextAnchor.MiddleJustify:
                    anchor = RichTextAnchor.MiddleCenter;
                    break;
                case RichTextAnchor.LowerLeft:
                case RichTextAnchor.LowerCenter:
                case RichTextAnchor.LowerRight:
                case RichTextAnchor.LowerJustify:
                    anchor = RichTextAnchor.LowerCenter;
                    break;
            }
            return anchor;
        }
        /// <summary>
        /// Keeps the row and sets the column to Right. For example, MiddleLeft becomes MiddleRight,
        /// and an anchor already in the Right column maps to itself.
        /// </summary>
        static RichTextAnchor GetRightAnchor(RichTextAnchor currentAnchor)
        {
            RichTextAnchor anchor = currentAnchor;
            switch (currentAnchor)
            {
                case RichTextAnchor.UpperLeft:
                case RichTextAnchor.UpperCenter:
                case RichTextAnchor.UpperRight:
                case RichTextAnchor.UpperJustify:
                    anchor = RichTextAnchor.UpperRight;
                    break;
                case RichTextAnchor.MiddleLeft:
                case RichTextAnchor.MiddleCenter:
                case RichTextAnchor.MiddleRight:
                case RichTextAnchor.MiddleJustify:
                    anchor = RichTextAnchor.MiddleRight;
                    break;
                case RichTextAnchor.LowerLeft:
                case RichTextAnchor.LowerCenter:
                case RichTextAnchor.LowerRight:
                case RichTextAnchor.LowerJustify:
                    anchor = RichTextAnchor.LowerRight;
                    break;
            }
            return anchor;
        }
        /// <summary>
        /// Keeps the row and sets the column to Justify. For example, UpperRight becomes
        /// UpperJustify and LowerCenter becomes LowerJustify.
        /// </summary>
        static RichTextAnchor GetJustifyAnchor(RichTextAnchor currentAnchor)
        {
            RichTextAnchor anchor = currentAnchor;
            switch (currentAnchor)
            {
                case RichTextAnchor.UpperLeft:
                case RichTextAnchor.UpperCenter:
                case RichTextAnchor.UpperRight:
                case RichTextAnchor.UpperJustify:
                    anchor = RichTextAnchor.UpperJustify;
                    break;
                case RichTextAnchor.MiddleLeft:
                case RichTextAnchor.MiddleCenter:
                case RichTextAnchor.MiddleRight:
                case RichTextAnchor.MiddleJustify:
                    anchor = RichTextAnchor.MiddleJustify;
                    break;
                case RichTextAnchor.LowerLeft:
                case RichTextAnchor.LowerCenter:
                case RichTextAnchor.LowerRight:
                case RichTextAnchor.LowerJustify:
                    anchor = RichTextAnchor.LowerJustify;
                    break;
            }
            return anchor;
        }
        /// <summary>
        /// Keeps the column and sets the row to Upper. The Justify column is handled like the other
        /// three, so MiddleJustify becomes UpperJustify, and LowerCenter becomes UpperCenter.
        /// </summary>
        static RichTextAnchor GetTopAnchor(RichTextAnchor currentAnchor)
        {
            RichTextAnchor anchor = currentAnchor;
            switch (currentAnchor)
            {
                case RichTextAnchor.UpperLeft:
                case RichTextAnchor.MiddleLeft:
                case RichTextAnchor.LowerLeft:
                    anchor = RichTextAnchor.UpperLeft;
                    break;
                case RichTextAnchor.UpperCenter:
                case RichTextAnchor.MiddleCenter:
                case RichTextAnchor.LowerCenter:
                    anchor = RichTextAnchor.UpperCenter;
                    break;
                case RichTextAnchor.UpperRight:
                case RichTextAnchor.MiddleRight:
                case RichTextAnchor.LowerRight:
                    anchor = RichTextAnchor.UpperRight;
                    break;
                case RichTextAnchor.UpperJustify:
                case RichTextAnchor.MiddleJustify:
                case RichTextAnchor.LowerJustify:
                    anchor = RichTextAnchor.UpperJustify;
                    break;
            }
            return anchor;
        }
        /// <summary>
        /// Keeps the column and sets the row to Middle. For example, UpperLeft becomes MiddleLeft
        /// and LowerJustify becomes MiddleJustify.
        /// </summary>
        static RichTextAnchor GetMiddleAnchor(RichTextAnchor currentAnchor)
        {
            RichTextAnchor anchor = currentAnchor;
            switch (currentAnchor)
            {
                case RichTextAnchor.UpperLeft:
                case RichTextAnchor.MiddleLeft:
                case RichTextAnchor.LowerLeft:
                    anchor = RichTextAnchor.MiddleLeft;
                    break;
                case RichTextAnchor.UpperCenter:
                case RichTextAnchor.MiddleCenter:
                case RichTextAnchor.LowerCenter:
                    anchor = RichTextAnchor.MiddleCenter;
                    break;
                case RichTextAnchor.UpperRight:
                case RichTextAnchor.MiddleRight:
                case RichTextAnchor.LowerRight:
                    anchor = RichTextAnchor.MiddleRight;
                    break;
                case RichTextAnchor.UpperJustify:
                case RichTextAnchor.MiddleJustify:
                case RichTextAnchor.LowerJustify:
                    anchor = RichTextAnchor.MiddleJustify;
                    break;
            }
            return anchor;
        }
        /// <summary>
        /// Keeps the column and sets the row to Lower. For example, UpperRight becomes LowerRight
        /// and MiddleCenter becomes LowerCenter.
        /// </summary>
        static RichTextAnchor GetBottomAnchor(RichTextAnchor currentAnchor)
        {
            RichTextAnchor anchor = currentAnchor;
            switch (currentAnchor)
            {
                case RichTextAnchor.UpperLeft:
                case RichTextAnchor.MiddleLeft:
                case RichTextAnchor.LowerLeft:
                    anchor = RichTextAnchor.LowerLeft;
                    break;
                case RichTextAnchor.UpperCenter:
                case RichTextAnchor.MiddleCenter:
                case RichTextAnchor.LowerCenter:
                    anchor = RichTextAnchor.LowerCenter;
                    break;
                case RichTextAnchor.UpperRight:
                case RichTextAnchor.MiddleRight:
                case RichTextAnchor.LowerRight:
                    anchor = RichTextAnchor.LowerRight;
                    break;
                case RichTextAnchor.UpperJustify:
                case RichTextAnchor.MiddleJustify:
                case RichTextAnchor.LowerJustify:
                    anchor = RichTextAnchor.LowerJustify;
                    break;
            }
            return anchor;
        }
    }
}
