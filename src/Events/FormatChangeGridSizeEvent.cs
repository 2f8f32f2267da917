using UnityEngine;
using CardCreator.Models;

namespace CardCreator.Events {
    public class FormatChangeGridSizeEvent : BaseEventData {

        /// <summary>
        /// This id differs from FormatChangeGridEvent's. The two classes must not be confused when
        /// matching on EventType.
        /// </summary>
        public static readonly uint EVENT_TYPE = 3264843462;
        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "Format Change Grid Size Event"; } }

        public float PreviousGridSizeH { get; private set; }
        public float PreviousGridSizeV { get; private set; }

        public float GridSizeH { get; private set; }
        public float GridSizeV { get; private set; }

        public Vector2 Offset { get; private set; }

        /// <summary>
        /// The four-argument form fixes Offset at Vector2.zero.
        /// </summary>
        public FormatChangeGridSizeEvent(float previousGridSizeH, float previousGridSizeV, float gridSizeH, float gridSizeV) :
            this(previousGridSizeH, previousGridSizeV, gridSizeH, gridSizeV, Vector2.zero) { }

        public FormatChangeGridSizeEvent(float previousGridSizeH, float previousGridSizeV, float gridSizeH, float gridSizeV, Vector2 offset) {
            PreviousGridSizeH = previousGridSizeH;
            PreviousGridSizeV = previousGridSizeV;
            GridSizeH = gridSizeH;
            GridSizeV = gridSizeV;
            Offset = offset;
        }

        protected override BaseEventData CopySpecificData() {
            // The five-argument constructor is used so that a non-zero Offset survives copying.
            return new FormatChangeGridSizeEvent(PreviousGridSizeH, PreviousGridSizeV, GridSizeH, GridSizeV, Offset);
        }
    }
}
