/*
 * Checks a MaterialInputField's text as a color. The text is valid when Atto's hex parser returns
 * anything other than Color.clear; otherwise a message is written to the field's validation text.
 * Init must run first.
 */
using I2.Loc;
using MaterialUI;
using UnityEngine;

namespace CardCreator.UI
{
    public class ColorTextValidator : MonoBehaviour, ITextValidator
    {
        private MaterialInputField inputField;

        public void Init(MaterialInputField materialInputField)
        {
            inputField = materialInputField;
        }

        public bool IsTextValid()
        {
            if (Atto.ColorExtensions.HexadecimalToColor(inputField.inputField.text) != Color.clear)
            {
                return true;
            }

            inputField.validationText.text = "should be a valid html color";
            return false;
        }
    }
}
