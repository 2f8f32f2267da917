/*
 * Event describing a click on a format panel: the panel controller, a click point and Unity's
 * PointerEventData for the click. All three are set once in the constructor.
 */
using CardCreator.UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CardCreator.Events
{
    public class ClickOnFormatPanelEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 2969832763u;

        public override uint EventType => EVENT_TYPE;
        public override string Name => "Click On Format Panel Event";

        public FormatPanelController PanelController { get; private set; }
        /// <summary>
        /// The name says normalized, but the constructor stores the vector without checking that it
        /// lies within 0 to 1.
        /// </summary>
        public Vector2 NormalizedClickPoint { get; private set; }
        public PointerEventData PointerEventData { get; private set; }

        public ClickOnFormatPanelEvent(
            FormatPanelController panelController,
            Vector2 normalizedPoint,
            PointerEventData pointerEventData)
        {
            PanelController = panelController;
            NormalizedClickPoint = normalizedPoint;
            PointerEventData = pointerEventData;
        }

        /// <summary>
        /// PointerEventData is a class, so the copy shares the same pointer data object, while the
        /// Vector2 is a struct and is copied.
        /// </summary>
        protected override BaseEventData CopySpecificData()
        {
            return new ClickOnFormatPanelEvent(PanelController, NormalizedClickPoint, PointerEventData);
        }
    }
}
