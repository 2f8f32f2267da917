/*
 * Event payload for changing an inline graphic's tint, carrying the graphic and the Unity Color
 * before and after the change.
 */
using CardCreator.Logic;
using UnityEngine;

namespace CardCreator.Events
{
    public class InlineGraphicsChangeTintEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 2714083484u;
        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "Inline Graphic Change Tint Event"; } }

        public InlineGraphic InlineGraphic { get; private set; }
        /// <summary>
        /// Color is a Unity struct, so both tints are stored by value and a copied event gets its
        /// own values, while the graphic itself stays shared.
        /// </summary>
        public Color PreviousTint { get; private set; }
        public Color NewTint { get; private set; }

        public InlineGraphicsChangeTintEvent(InlineGraphic inlineGraphic, Color previousTint, Color newTint)
        {
            InlineGraphic = inlineGraphic;
            PreviousTint = previousTint;
            NewTint = newTint;
        }

        protected override BaseEventData CopySpecificData()
        {
            return new InlineGraphicsChangeTintEvent(InlineGraphic, PreviousTint, NewTint);
        }
    }
}
