// Stand-in for the MaterialUI asset: DragEventSender, the base of objects that pass their
// pointer events on to a target object (here: the vertical target the project's subclass uses).
using UnityEngine;

namespace MaterialUI
{
    public class DragEventSender : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_VerticalTargetObject = null;

        public GameObject verticalTargetObject
        {
            get { return m_VerticalTargetObject; }
        }
    }
}
