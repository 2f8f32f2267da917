/*
 * Event for a pointer entering a format panel: the panel controller, Unity's PointerEventData, and
 * a Vector2 named as the nearest point in the panel's rectangle. That point is computed by the
 * caller, and this class only stores it.
 */
using CardCreator.UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CardCreator.Events
{
    public class PointerEnterFormatPanelEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 1176699443u;

        public override uint EventType => EVENT_TYPE;
        public override string Name => "Pointer Enter Format Panel Event";

        public FormatPanelController PanelController { get; private set; }
        public PointerEventData PointerEventData { get; private set; }
        public Vector2 NearestPointInRectangle { get; private set; }

        /// <summary>
        /// The order is controller, pointer data, then nearest point. The pointer-over event
        /// instead takes two vectors and no PointerEventData.
        /// </summary>
        public PointerEnterFormatPanelEvent(
            FormatPanelController panelController,
            PointerEventData pointerEventData,
            Vector2 nearestPoint)
        {
            PanelController = panelController;
            PointerEventData = pointerEventData;
            NearestPointInRectangle = nearestPoint;
        }

        protected override BaseEventData CopySpecificData()
        {
            return new PointerEnterFormatPanelEvent(PanelController, PointerEventData, NearestPointInRectangle);
        }
    }
}
