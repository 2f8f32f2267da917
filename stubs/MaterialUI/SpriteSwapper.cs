// Stand-in for the MaterialUI asset: SpriteSwapper, which shows on the Image of its object the
// sprite made for the UI scale (1x, 2x or 4x, by the root MaterialUIScaler).
using UnityEngine;
using UnityEngine.UI;

namespace MaterialUI
{
    public class SpriteSwapper : MonoBehaviour
    {
        [SerializeField]
        private Sprite m_Sprite1X;

        [SerializeField]
        private Sprite m_Sprite2X;

        [SerializeField]
        private Sprite m_Sprite4X;

        public Sprite sprite1X
        {
            get { return m_Sprite1X; }
            set
            {
                m_Sprite1X = value;
                SwapSprite();
            }
        }

        public Sprite sprite2X
        {
            get { return m_Sprite2X; }
            set
            {
                m_Sprite2X = value;
                SwapSprite();
            }
        }

        public Sprite sprite4X
        {
            get { return m_Sprite4X; }
            set
            {
                m_Sprite4X = value;
                SwapSprite();
            }
        }

        private void Start()
        {
            SwapSprite();
        }

        private void SwapSprite()
        {
            Image image = GetComponent<Image>();
            if (image == null)
            {
                return;
            }

            MaterialUIScaler scaler = MaterialUIScaler.GetRootScaler(transform);
            float scale = scaler != null ? scaler.scaleFactor : 1f;
            Sprite sprite = m_Sprite1X;
            if (scale > 2f && m_Sprite4X != null)
            {
                sprite = m_Sprite4X;
            }
            else if (scale > 1f && m_Sprite2X != null)
            {
                sprite = m_Sprite2X;
            }

            image.sprite = sprite;
        }
    }
}
