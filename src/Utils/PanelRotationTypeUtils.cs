/*
 * Converts PanelRotationType to and from an integer index, with -1 for None and 0 to 3 for the
 * quarter turns, and steps through the four quarter turns in either direction, wrapping around.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using CardCreator.Models;

namespace CardCreator.Utils
{
    public static class PanelRotationTypeUtils
    {
        /// <summary>
        /// Any value not listed here keeps the initial index 0, so it reads as Rot0 rather than
        /// None.
        /// </summary>
        public static int GetRotationIndex(PanelRotationType rotation)
        {
            var index = 0;
            switch (rotation)
            {
                case PanelRotationType.None:
                    index = -1;
                    break;
                case PanelRotationType.Rot0:
                    index = 0;
                    break;
                case PanelRotationType.Rot90:
                    index = 1;
                    break;
                case PanelRotationType.Rot180:
                    index = 2;
                    break;
                case PanelRotationType.Rot270:
                    index = 3;
                    break;
            }
            return index;
        }
        /// <summary>
        /// Inverse of GetRotationIndex. Any integer outside -1..3 gives None.
        /// </summary>
        public static PanelRotationType GetRotationByIndex(int option)
        {
            PanelRotationType rotation = PanelRotationType.None;
            switch (option)
            {
                case -1:
                    rotation = PanelRotationType.None;
                    break;
                case 0:
                    rotation = PanelRotationType.Rot0;
                    break;
                case 1:
                    rotation = PanelRotationType.Rot90;
                    break;
                case 2:
                    rotation = PanelRotationType.Rot180;
                    break;
                case 3:
                    rotation = PanelRotationType.Rot270;
                    break;
            }
            return rotation;
        }
        /// <summary>
        /// Cycles Rot0, Rot90, Rot180, Rot270 and back to Rot0. None and any other value are
        /// returned unchanged, so stepping never moves a panel out of None.
        /// </summary>
        public static PanelRotationType GetNextRotationType(PanelRotationType rotation)
        {
            PanelRotationType result;
            switch (rotation)
            {
                case PanelRotationType.Rot0:
                    result = PanelRotationType.Rot90;
                    break;
                case PanelRotationType.Rot90:
                    result = PanelRotationType.Rot180;
                    break;
                case PanelRotationType.Rot180:
                    result = PanelRotationType.Rot270;
                    break;
                case PanelRotationType.Rot270:
                    result = PanelRotationType.Rot0;
                    break;
                default:
                    result = rotation;
                    break;
            }
            return result;
        }
        /// <summary>
        /// Steps the same cycle backwards: Rot0 goes to Rot270, Rot90 to Rot0, and so on. None and
        /// other values come back unchanged.
        /// </summary>
        public static PanelRotationType GetPreviousRotationType(PanelRotationType rotation)
        {
            PanelRotationType result;
            switch (rotation)
            {
                case PanelRotationType.Rot0:
                    result = PanelRotationType.Rot270;
                    break;
                case PanelRotationType.Rot90:
                    result = PanelRotationType.Rot0;
                    break;
                case PanelRotationType.Rot180:
                    result = PanelRotationType.Rot90;
                    break;
                case PanelRotationType.Rot270:
                    result = PanelRotationType.Rot180;
                    break;
                default:
                    result = rotation;
                    break;
            }
            return result;
        }
    }
}
