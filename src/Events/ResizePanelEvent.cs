/*
 * Event payload for resizing a panel, carrying the format, the layer and the panel together with
 * its minimum and maximum anchors as Vector2 values before and after the resize.
 */
using CardCreator.Models;
using UnityEngine;

namespace CardCreator.Events
{
    public class ResizePanelEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 3216715749u;
        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "Resize Panel Event"; } }

        public CardFormat Format { get; private set; }
        public FormatLayer Layer { get; private set; }
        public FormatPanel Panel { get; private set; }

        public Vector2 PreviousAnchorMin { get; private set; }
        public Vector2 PreviousAnchorMax { get; private set; }
        /// <summary>
        /// These are declared max before min, but the constructor takes and assigns anchorMin
        /// before anchorMax, so follow the constructor's order.
        /// </summary>
        public Vector2 AnchorMax { get; private set; }
        public Vector2 AnchorMin { get; private set; }

        /// <summary>
        /// Argument order is previous min, previous max, new min, new max; all four are Vector2, so
        /// a swap compiles silently and the anchors are copied by value.
        /// </summary>
        public ResizePanelEvent(CardFormat format, FormatLayer layer, FormatPanel panel, Vector2 previousAnchorMin, Vector2 previousAnchorMax, Vector2 anchorMin, Vector2 anchorMax)
        {
            Format = format;
            Layer = layer;
            Panel = panel;

            PreviousAnchorMin = previousAnchorMin;
            PreviousAnchorMax = previousAnchorMax;
            AnchorMin = anchorMin;
            AnchorMax = anchorMax;
        }

        protected override BaseEventData CopySpecificData()
        {
            return new ResizePanelEvent(Format, Layer, Panel, PreviousAnchorMin, PreviousAnchorMax, AnchorMin, AnchorMax);
        }
    }
}
