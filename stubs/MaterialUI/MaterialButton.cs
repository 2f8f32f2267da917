// Stand-in for the MaterialUI asset: MaterialButton, a Button with a label, an icon and a
// background colour. Its state lives on the engine's Button on the same object; label and icon
// are child objects, made when first needed if the object was not built from a prefab; the
// background is the Graphic of the object itself unless another one is set.
using UnityEngine;
using UnityEngine.UI;

namespace MaterialUI
{
    /// <summary>
    /// Builds missing parts when first needed: reading icon or iconColor, or setting iconSprite or
    /// iconVectorImageData, creates an Icon VectorImage child that carries the stored vector data,
    /// and reading text makes a Text child. The background is looked up again on each colour set,
    /// so with no background set and no Graphic on the object, only the stored colour changes.
    /// </summary>
    public class MaterialButton : MonoBehaviour
    {
        [SerializeField]
        private Button m_ButtonObject;

        [SerializeField]
        private Text m_Text;

        [SerializeField]
        private Graphic m_Icon;

        [SerializeField]
        private Graphic m_BackgroundImage = null;

        [SerializeField]
        private Color m_BackgroundColor = Color.white;

        [SerializeField]
        private VectorImageData m_IconVectorImageData;

        [SerializeField]
        private Sprite m_IconSprite;

        public Button buttonObject
        {
            get
            {
                if (m_ButtonObject == null)
                {
                    m_ButtonObject = gameObject.GetAddComponent<Button>();
                }

                return m_ButtonObject;
            }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        public bool interactable
        {
            get { return buttonObject.interactable; }
            set { buttonObject.interactable = value; }
        }

        /// <summary>The label.</summary>
        public Text text
        {
            get
            {
                if (m_Text == null)
                {
                    m_Text = UIFactory.CreateChild<Text>("Text", transform);
                }

                return m_Text;
            }
        }

        /// <summary>The icon graphic.</summary>
        public Graphic icon
        {
            get
            {
                if (m_Icon == null)
                {
                    VectorImage vectorImage = UIFactory.CreateChild<VectorImage>("Icon", transform);
                    vectorImage.vectorImageData = m_IconVectorImageData;
                    m_Icon = vectorImage;
                }

                return m_Icon;
            }
        }

        public Color iconColor
        {
            get { return icon.color; }
            set { icon.color = value; }
        }

        public VectorImageData iconVectorImageData
        {
            get { return m_IconVectorImageData; }
            set
            {
                m_IconVectorImageData = value;
                VectorImage vectorImage = icon as VectorImage;
                if (vectorImage != null)
                {
                    vectorImage.vectorImageData = value;
                }
            }
        }

        public Sprite iconSprite
        {
            get { return m_IconSprite; }
            set
            {
                m_IconSprite = value;
                icon.SetImage(value);
            }
        }

        public Color backgroundColor
        {
            get { return m_BackgroundColor; }
            set
            {
                m_BackgroundColor = value;
                Graphic background = m_BackgroundImage != null ? m_BackgroundImage : GetComponent<Graphic>();
                if (background != null)
                {
                    background.color = value;
                }
            }
        }

        private void Awake()
        {
            if (m_ButtonObject == null)
            {
                m_ButtonObject = gameObject.GetAddComponent<Button>();
            }
        }
    }
}
