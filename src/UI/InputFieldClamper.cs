/*
 * Keeps a numeric InputField inside a serialized min and max. Every value change is parsed, and if
 * the number falls outside the range the text is replaced with the clamped number.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CardCreator.UI
{
    [RequireComponent(typeof(InputField))]
    public class InputFieldClamper : MonoBehaviour
    {
        [SerializeField] protected float min;
        [SerializeField] protected float max;

        private InputField inputField;

        protected void Reset()
        {
            min = 0.0f;
            max = 100.0f;
        }

        protected void Awake()
        {
            inputField = GetComponent<InputField>();
            inputField.onValueChanged.AddListener(Clamp);
        }

        /// <summary>
        /// Only decimal and integer content types are clamped. Text that does not parse as a float,
        /// such as a lone minus sign typed partway through, is left alone. For example, with max
        /// 100, typing 150 rewrites the text to 100. Writing the text fires onValueChanged again,
        /// but the new value is in range, so nothing further changes.
        /// </summary>
        private void Clamp(string value)
        {
            if (inputField.contentType == InputField.ContentType.DecimalNumber ||
                inputField.contentType == InputField.ContentType.IntegerNumber)
            {
                float number;

                if (float.TryParse(value, out number))
                {
                    if (number < min || number > max)
                    {
                        number = Mathf.Clamp(number, min, max);
                        inputField.text = number.ToString();
                    }
                }
            }
        }
    }
}
