/*
 * Shows a text panel through a RichText component with an optional outline. A refresh caches the
 * format's font size and text, substituting a sample string when the text is empty. It then
 * applies font, colour, alignment, spacing and inline image settings and turns the outline on or
 * off. Every <size=N> tag in the text is rescaled by the enclosing layer's height against a
 * reference height. Because that depends on layout, the text is rebuilt from the cache whenever
 * this object's rect changes.
 */
using CardCreator.Models;
using CardCreator.Utils;
using MaterialUI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace CardCreator.UI
{
    public class TextFormatPanelContentController : FormatPanelContentController
    {
		/// <summary>
		/// Captures the size value (digits, an optional decimal point and an optional percent sign)
		/// and the tagged text. The lazy inner group stops at the first closing tag.
		/// </summary>
		private static readonly string SizeRegexPattern = @"<size=(\d*\.?\d+%?)>(.*?)</size>";

		public static readonly string DefaultText = "Sample Text";

		private UnityEvent onContentLoaded = new UnityEvent();

		[SerializeField]
		private RichText text;

        private NicerOutline outline;

        private bool isInitializedAsAwake;

		private FormatLayerController layer;

		/// <summary>
		/// These two caches hold the last refresh's font size and text, so a rect change can
		/// rebuild the display without the format object.
		/// </summary>
		private int cachedFontSize;

		private string cachedRawText;

        public override PanelType PanelType
        {
            get
            {
                return PanelType.Text;
            }
        }

        public override bool ContentIsLoaded
        {
            get;
            protected set;
        }

        protected override UnityEvent OnSpecificContentLoaded
        {
            get
            {
                return this.onContentLoaded;
            }

            set
            {
                this.onContentLoaded = value;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            this.InitializeAsAwake();
        }

		private void Start()
		{
			// Until Start finds the parent FormatLayerController, layer is null and size tags pass
			// through unscaled.
			layer = transform.GetComponentInParent<FormatLayerController>();
		}

        private void OnRectTransformDimensionsChange()
        {
			RefreshTextDisplaySize();
        }

        protected override void InitializeSpecificContent(IPanel panel, IPanelContentFormat contentFormat)
        {
            this.InitializeAsAwake();
            this.ContentIsLoaded = false;
        }

        protected override void RefreshSpecificContent(IPanelContentFormat content)
        {
            var textContentFormat = content as TextPanelContentFormat;
			cachedFontSize = textContentFormat.PreferredFontSize;
			cachedRawText = string.IsNullOrEmpty(textContentFormat.DefaultValue) ? DefaultText : textContentFormat.DefaultValue;

			RefreshText(textContentFormat);
			RefreshOutline(textContentFormat);

			ContentIsLoaded = true;
			this.OnSpecificContentLoaded.InvokeIfNotNull();
        }

        private void RefreshText(TextPanelContentFormat textContentFormat)
        {
			RefreshTextDisplaySize();
            this.text.font = textContentFormat.Font;
            this.text.color = textContentFormat.Color;
            this.text.RichAlignment = textContentFormat.Anchor;
            this.text.lineSpacing = textContentFormat.LineSpacing;
            this.text.SetImageScaling(textContentFormat.ImageScaling);
            this.text.SetImageOffset(textContentFormat.ImageOffset);
        }

        private void RefreshOutline(TextPanelContentFormat textContentFormat)
        {
            // A fully transparent outline colour disables the effect instead of drawing an
            // invisible outline.
            if(textContentFormat.OutlineColor.a == 0)
            {
                this.outline.enabled = false;
                return;
            }

            this.outline.enabled = true;
            this.outline.effectColor = textContentFormat.OutlineColor;
            this.outline.effectDistance = textContentFormat.OutlineDistance;
        }

		private void RefreshTextDisplaySize()
		{
			// The base fontSize is applied unscaled; only sizes inside <size> tags go through
			// GetFontRenderSize.
			text.fontSize = cachedFontSize;
			this.text.text = GetProcessedDisplayText(cachedRawText);
		}

		private void InitializeAsAwake()
        {
            if(!this.isInitializedAsAwake)
            {
				this.text.ReplacementResolver = new CodeReplacementResolver();
                this.outline = this.text.gameObject.GetAddComponent<NicerOutline>();
                this.isInitializedAsAwake = true;
            }
        }

		private int GetFontRenderSize(int fontSize)
		{
			int renderFontSize = fontSize;

			if(layer != null)
			{
				Rect layerRect = (layer.transform as RectTransform).rect;
				// For example, a layer twice the reference height turns 20 into 40, and one half
				// as tall turns 15 into 7.5, which RoundToInt makes 8.
				float heightToReferenceHeightRatio = layerRect.height / CardRenderConstants.HeightReferenceForFontSize;

				renderFontSize = Mathf.RoundToInt(fontSize * heightToReferenceHeightRatio);
			}

			return renderFontSize;
		}

		private string GetProcessedDisplayText(string rawText)
		{
			string processedDisplayText;
			if(string.IsNullOrEmpty(rawText))
			{
				processedDisplayText = rawText;
			}
			else
			{
				processedDisplayText = System.Text.RegularExpressions.Regex.Replace(rawText, SizeRegexPattern, (match) =>
				{
					int sizeValue;
					string replacementTest;
					// Only integer sizes are rescaled. A value such as 12.5 or 150% fails
					// int.TryParse, and the original tag is kept as written.
					if (int.TryParse(match.Groups[1].Value, out sizeValue))
					{
						int renderFontSize = GetFontRenderSize(sizeValue);

						// For example, with a ratio of 0.5, <size=24>Hi</size> becomes
						// <size=12>Hi</size>.
						replacementTest = string.Format("<size={0}>{1}</size>", renderFontSize, match.Groups[2].Value);
					}
					else
					{
						replacementTest = match.ToString();
					}

					return replacementTest;
				});
			}

			return processedDisplayText;
		}
    }
}
