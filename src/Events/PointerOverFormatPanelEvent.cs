/*
 * Event for the pointer over a format panel, holding the panel controller, the pointer position
 * and a nearest point in the panel's rectangle, both as Vector2.
 */
using CardCreator.UI;
using UnityEngine;

namespace CardCreator.Events
{
    public class PointerOverFormatPanelEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 2379502756u;

        public override uint EventType => EVENT_TYPE;
        public override string Name => "Pointer Over Format Panel Event";

        public FormatPanelController PanelController { get; private set; }
        public Vector2 PointerPosition { get; private set; }
        public Vector2 NearestPointInRectangle { get; private set; }

        /// <summary>
        /// Both vectors have the same type, so swapping pointerPosition and nearestPoint at a call
        /// site compiles without error and silently mislabels them.
        /// </summary>
        public PointerOverFormatPanelEvent(FormatPanelController panelController, Vector2 pointerPosition, Vector2 nearestPoint)
        {
            PanelController = panelController;
            PointerPosition = pointerPosition;
            NearestPointInRectangle = nearestPoint;
        }

        protected override BaseEventData CopySpecificData()
        {
            return new PointerOverFormatPanelEvent(PanelController, PointerPosition, NearestPointInRectangle);
        }
    }
}
