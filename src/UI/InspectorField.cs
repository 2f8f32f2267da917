/*
 * Serves as the base for inspector fields: each subclass reports its kind through FieldType and
 * shares a label that can be hidden or retitled. Select does nothing unless a subclass overrides
 * it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CardCreator.UI
{
    public abstract class InspectorField : MonoBehaviour
    {
        [SerializeField]
        private Text label = null;

        public abstract InspectorFieldType FieldType
        {
            get;
        }

        public bool ShowLabel
        {
            get { return label.gameObject.activeSelf; }
            set { label.gameObject.SetActive(value); }
        }

        public virtual string Label
        {
            get { return label.text; }
            set { label.text = value; }
        }

        public virtual void Select()
        {
        }
    }
}
