/*
 * Displays one code and its description by writing the two strings into two text labels.
 */
using I2.Loc;
using MaterialUI;
using UnityEngine;
using UnityEngine.UI;

namespace CardCreator.UI
{
    public class CodeEntryController : MonoBehaviour
    {
        [SerializeField] private Text codeText = null;
        [SerializeField] private Text descriptionText = null;

        public void Initialize(string code, string description)
        {
            codeText.text = code;
            descriptionText.text = description;
        }
    }
}
