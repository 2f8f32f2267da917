// Stand-in for the MaterialUI asset: ImageData, an image given to dialogs and dropdown options.
using System;

namespace MaterialUI
{
    [Serializable]
    public class ImageData
    {
        private readonly VectorImageData m_VectorImageData;

        public ImageData(VectorImageData vectorImageData)
        {
            m_VectorImageData = vectorImageData;
        }

        internal VectorImageData VectorImageData
        {
            get { return m_VectorImageData; }
        }
    }
}
