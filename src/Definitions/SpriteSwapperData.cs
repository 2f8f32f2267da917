/*
 * Asset bundling an id string and an integer value with three sprites at 1x, 2x and 4x, all
 * exposed read-only.
 */
using UnityEngine;

namespace CardCreator.Definitions
{
    [CreateAssetMenu(menuName = "CardCreator/Definitions/SpriteSwapperData", order = 1000)]
    public class SpriteSwapperData : ScriptableObject
    {
        /// <summary>
        /// Fields are protected rather than private, so subclasses can assign them directly while
        /// other code only reads through the properties.
        /// </summary>
        [SerializeField]
        protected string id;
        [SerializeField]
        protected int value;
        [SerializeField]
        protected Sprite sprite1x;
        [SerializeField]
        protected Sprite sprite2x;
        [SerializeField]
        protected Sprite sprite4x;

        public string Id => id;
        public int Value => value;
        public Sprite Sprite1x => sprite1x;
        public Sprite Sprite2x => sprite2x;
        public Sprite Sprite4x => sprite4x;
    }
}
