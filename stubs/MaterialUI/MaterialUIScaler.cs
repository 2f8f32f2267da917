// Stand-in for the MaterialUI asset: MaterialUIScaler, which holds the UI scale of a canvas (from
// the engine's CanvasScaler on the same object when there is one).
using UnityEngine;
using UnityEngine.UI;

namespace MaterialUI
{
    public class MaterialUIScaler : MonoBehaviour
    {
        [SerializeField]
        private float m_ScaleFactor = 1f;

        public float scaleFactor
        {
            get
            {
                CanvasScaler canvasScaler = GetComponent<CanvasScaler>();
                return canvasScaler != null ? canvasScaler.scaleFactor : m_ScaleFactor;
            }
        }

        /// <summary>The scaler of the root canvas above the transform: the top-most one found, or null.</summary>
        public static MaterialUIScaler GetRootScaler(Transform transform)
        {
            MaterialUIScaler rootScaler = null;
            for (Transform current = transform; current != null; current = current.parent)
            {
                MaterialUIScaler scaler = current.GetComponent<MaterialUIScaler>();
                if (scaler != null)
                {
                    rootScaler = scaler;
                }
            }

            return rootScaler;
        }
    }
}
