/*
 * Mutable card width, height, grid sizes, grid offset and two grid flags, with no logic.
 */
using UnityEngine;

namespace CardCreator.Models
{
    public class LayoutSettings
    {
        public float Width { get; set; }
        public float Height { get; set; }
        public float GridSizeH { get; set; }
        public float GridSizeV { get; set; }
        public Vector2 Offset { get; set; }
        public bool SquareGrid { get; set; }
        public bool CenterIntersection { get; set; }
    }
}
