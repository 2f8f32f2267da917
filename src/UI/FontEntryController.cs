/*
 * One row of the font list: shows a font name and raises OnFontSelected with that name when its
 * button is clicked. The font itself is loaded only while the row is visible in the scroll view
 * and released when it scrolls out.
 */
using System;
using CardCreator.Logic;
using CardCreator.Utils;
using Object = UnityEngine.Object;
using UnityEngine;
using UnityEngine.UI;

namespace CardCreator.UI
{
    [RequireComponent(typeof(ScrollRectContentNotifier))]
    public class FontEntryController : MonoBehaviour
    {
        [SerializeField] private Text text;
        [SerializeField] private Button button;

        public EventX<string> OnFontSelected = new EventX<string>();

        /// <summary>
        /// The label doubles as the stored font name; FontPicker filters on it.
        /// </summary>
        public string CurrentFont => text.text;

        private ScrollRectContentNotifier notifier;

        private void Awake()
        {
            notifier = GetComponent<ScrollRectContentNotifier>();
            notifier.OnBecameVisible.AddListener(OnVisible);
            notifier.OnBecameInvisible.AddListener(OnInvisible);

            button.onClick.AddListener(OnSelected);
        }

        public void SetFont(string font)
        {
            text.text = font;
        }

        private void OnSelected()
        {
            OnFontSelected.Invoke(text.text);
        }

        private void OnVisible()
        {
            // Loads the font named by the label, so the row previews its own typeface.
            text.font = Atto.Core.Get<FontManager>().LoadFont(text.text);
        }

        private void OnInvisible()
        {
            text.font = null;
        }
    }
}
