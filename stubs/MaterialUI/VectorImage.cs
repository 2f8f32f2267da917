// Stand-in for the MaterialUI asset: VectorImage, the icon graphic (MaterialUI draws it with an
// icon font, so it is a Text), and VectorImageData, the icon it shows.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace MaterialUI
{
    /// <summary>An icon: a glyph of an icon font. It is kept as scene data and only passed around here.</summary>
    [Serializable]
    public class VectorImageData
    {
    }

    public class VectorImage : Text
    {
        [SerializeField]
        private VectorImageData m_VectorImageData;

        public VectorImageData vectorImageData
        {
            get { return m_VectorImageData; }
            set
            {
                m_VectorImageData = value;
                SetVerticesDirty();
            }
        }
    }
}
