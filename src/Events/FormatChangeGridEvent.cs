using UnityEngine;
using CardCreator.Models;

namespace CardCreator.Events {
    /// <summary>
    /// Holds only the new grid settings. There are no previous values to revert to.
    /// </summary>
    public class FormatChangeGridEvent : BaseEventData {

        public static readonly uint EVENT_TYPE = 3264843463;

        public override uint EventType { get { return EVENT_TYPE; }}
        public override string Name { get { return "Format Change Grid Event"; }}

        public Vector2 GridSize { get; private set; }
        public Vector2 Offset { get; private set; }

        public bool SquareGrid { get; private set; }
        public bool CenterIntersection { get; private set; }

        public FormatChangeGridEvent(Vector2 gridSize, Vector2 offset, bool squareGrid, bool centerIntersection) {
            GridSize = gridSize;
            Offset = offset;
            SquareGrid = squareGrid;
            CenterIntersection = centerIntersection;
        }

        protected override BaseEventData CopySpecificData() {
            return new FormatChangeGridEvent(GridSize, Offset, SquareGrid, CenterIntersection);
        }
    }
}
