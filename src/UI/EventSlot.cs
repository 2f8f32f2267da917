/*
 * Displays one logged event: its message, a repeat count and a color for its type. The message is
 * trimmed to fit the text area with trailing dots, and Update trims it again whenever the slot's
 * rect changes, so a resized screen shows as much as fits.
 */
using CardCreator.Logic;
using UnityEngine;
using UnityEngine.UI;
using EventType = CardCreator.Logic.EventType;

namespace CardCreator.UI
{
    public class EventSlot : MonoBehaviour
    {
        [SerializeField] private Text messageText;
        [SerializeField] private Text amountText;
        [SerializeField] private RawImage typeImage;
        [SerializeField] private Color logColor;
        [SerializeField] private Color warningColor;
        [SerializeField] private Color errorColor;

        /// <summary>
        /// Full untrimmed message; every resize trims from this, not from the text already shown.
        /// </summary>
        private string message;
        private RectTransform rectTransform;

        // Screen resizing
        private Rect lastRect;
        
        private void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
        }
        
        public void Initialize(EventData eventData)
        {
            this.message = eventData.Message;

            // A count appears only for repeated events; a single occurrence shows nothing.
            if (eventData.Amount > 1)
            {
                amountText.text = eventData.Amount.ToString();
            }
            else
            {
                amountText.text = "";
            }

            // Types other than these three leave the image color as it was.
            switch (eventData.Type)
            {
                case EventType.Log:
                    typeImage.color = logColor;
                    break;
                    
                case EventType.Warning:
                    typeImage.color = warningColor;
                    break;
                    
                case EventType.Error:
                    typeImage.color = errorColor;
                    break;
            }
            
            ResizeMessageText();

            // Save last rect
            lastRect = rectTransform.rect;
        }

        private void Update()
        {
            // Resize message on screen dimension change
            if (rectTransform.rect != lastRect)
            {
                ResizeMessageText();
                
                // Save last rect
                lastRect = rectTransform.rect;
            }
        }

        private void ResizeMessageText()
        {
            // Spaces become non-breaking spaces so the generator does not wrap at word boundaries
            // and the visible count reflects how many characters fill the area.
            string text = message.Replace(' ', '\u00A0');
            
            // Test if text fits
            // Based on: https://answers.unity.com/questions/1021454/help-needed-with-ugui-vertical-text-overflow-and-e.html
            var textGenerator = new TextGenerator();
            var textGenerationSettings = messageText.GetGenerationSettings(messageText.rectTransform.rect.size);
            textGenerator.Populate(text, textGenerationSettings);    
            int characterCountVisible = textGenerator.characterCountVisible;

            // Add ellipsis if it doesn't fit
            if (message.Length > characterCountVisible)
            {
                int remove = 3;
                // Replaces the last three visible characters with dots. Example: 20 visible
                // characters of a 50-character message give the first 17 characters plus "...".
                // With fewer than 3 visible, the text is dots only.
                text = text.Substring(0, Mathf.Max(0, characterCountVisible - remove)).PadRight(characterCountVisible, '.');
            }

            messageText.text = text;
        }
    }
}
