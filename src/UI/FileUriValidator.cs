/*
 * Checks that a MaterialInputField's text can serve as a file name. Empty text, and text
 * containing any character the platform disallows in file names, is rejected with a message in the
 * field's validation text. Init binds the field and loads the invalid set, so it must run first.
 */
using I2.Loc;
using MaterialUI;
using UnityEngine;

namespace CardCreator.UI
{
    public class FileUriValidator : ITextValidator
    {
        private MaterialInputField inputField;
        private char[] invalidChars;

        public void Init(MaterialInputField materialInputField)
        {
            inputField = materialInputField;
            invalidChars = System.IO.Path.GetInvalidFileNameChars();
        }

        public bool IsTextValid()
        {
            string text = inputField.inputField.text;

            if (string.IsNullOrEmpty(text))
            {
                inputField.validationText.text = LocalizationManager.GetTranslation("Common/CantBeEmpty");
                return false;
            }

            int index = text.IndexOfAny(invalidChars);

            if (index != -1)
            {
                // Only the first invalid character found is reported.
                inputField.validationText.text = string.Format("'{0}' is not a valid character", text[index]);
                return false;
            }

            return true;
        }
    }
}
