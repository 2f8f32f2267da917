/*
 * Wraps a slider and forwards its value changes as OnValueChanged and the end of a drag as
 * OnEndEdit. The end-of-drag signal comes from a SliderEventNotifier obtained for the slider in
 * Awake. OnEndEdit carries the slider's value at that moment.
 */
using MaterialUI;
using UnityEngine;
using UnityEngine.Events;

namespace CardCreator.UI
{
    using Utils;
    using UnityEvents;

    public class SliderInspectorField : InspectorField
    {
        [SerializeField]
        private MaterialSlider slider = null;

        private SliderEventNotifier sliderNotifier;

        private FloatEvent onValueChanged = new FloatEvent();
        private FloatEvent onEndEdit = new FloatEvent();

        public override InspectorFieldType FieldType
        {
            get { return InspectorFieldType.Slider; }
        }

        public MaterialSlider MaterialSlider
        {
            get { return slider; }
        }

        public float Value
        {
            get { return slider.slider.value; }
            // Assigning a value moves the slider and, like a drag, raises OnValueChanged when the
            // value changes.
            set { slider.slider.value = value; }
        }

        public bool WholeNumbers
        {
            get { return slider.slider.wholeNumbers; }
            // When on, the slider rounds its values, so listeners receive whole numbers.
            set { slider.slider.wholeNumbers = value; }
        }

        public FloatEvent OnValueChanged
        {
            get { return onValueChanged; }
        }

        public FloatEvent OnEndEdit
        {
            get { return onEndEdit; }
        }

        private void Awake()
        {
            sliderNotifier = slider.slider.GetAddComponent<SliderEventNotifier>();
            SubscribeListeners();
        }

        private void SubscribeListeners()
        {
            slider.slider.onValueChanged.AddListener((value) => onValueChanged.InvokeIfNotNull(value));
            sliderNotifier.OnEndSliding.AddListener(() => onEndEdit.InvokeIfNotNull(slider.slider.value));
        }
    }
}
