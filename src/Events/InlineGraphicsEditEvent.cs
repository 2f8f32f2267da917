/*
 * Event payload for editing an inline graphic, recording the sprite, tint, scale and offset it had
 * before the edit; the new values are not carried, only the graphic itself.
 */
using CardCreator.Logic;
using UnityEngine;

namespace CardCreator.Events
{
    public class InlineGraphicsEditEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 2497657271u;
        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "Inline Graphics Edit Event"; } }

        public InlineGraphic InlineGraphic { get; private set; }
        /// <summary>
        /// The sprite is a Unity object held by reference, while the tint, scale and offset are
        /// structs stored by value, so only the sprite is shared between copies.
        /// </summary>
        public Sprite LastSprite { get; private set; }
        public Color LastTint { get; private set; }
        public Vector2 LastScale { get; private set; }
        public Vector2 LastOffset { get; private set; }

        public InlineGraphicsEditEvent(InlineGraphic inlineGraphic, Sprite lastSprite, Color lastTint, Vector2 lastScale, Vector2 lastOffset)
        {
            InlineGraphic = inlineGraphic;
            LastSprite = lastSprite;
            LastTint = lastTint;
            LastScale = lastScale;
            LastOffset = lastOffset;
        }

        protected override BaseEventData CopySpecificData()
        {
            return new InlineGraphicsEditEvent(InlineGraphic, LastSprite, LastTint, LastScale, LastOffset);
        }
    }
}
