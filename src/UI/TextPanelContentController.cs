/*
 * Displays a text panel. Each refresh takes font, alignment, line spacing, inline image scaling
 * and offset, color, outline and text from the format, and card values override them unless the
 * format panel is locked. Inline size tags are rescaled by the height of the enclosing
 * CollectionLayerController relative to a reference height, so the text keeps its proportions as
 * the layer resizes. The base font size and raw text are cached at refresh, so a resize of the
 * text area can reapply the scaling without the panel data. Replacement codes in the text are
 * resolved through a resolver built for the card that owns the panel.
 */
using System.Text.RegularExpressions;
using CardCreator.Logic;
using CardCreator.Models;
using MaterialUI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace CardCreator.UI
{
    public class TextPanelContentController : PanelContentController
    {
        [SerializeField]
        private RichText text;

        /// <summary>
        /// This outline effect is added to the text object during setup, and RefreshOutline alone
        /// drives its state.
        /// </summary>
        private NicerOutline outline;
        /// <summary>
        /// This is the nearest CollectionLayerController on this object or its parents; when none
        /// exists, size tags keep their written values.
        /// </summary>
        private CollectionLayerController layer;
        private UnityEvent onSpecificContentLoaded = new UnityEvent();

        //string regex to pick code like <size={any number}>{any string}</size>
        private static readonly string SizeRegexPattern = @"<size=(\d*\.?\d+%?)>(.*?)</size>";

        // 缓存初始字号和原始文本，用于计算缩放后的字号和文本
        private int cachedFontSize;
        /// <summary>
        /// Rescaling always starts from this unscaled text, so repeated refreshes and resizes do
        /// not compound the scaling.
        /// </summary>
        private string cachedRawText;

        #region Label_properties

        public override PanelType PanelType => PanelType.Text;
        public override bool ContentIsLoaded { get; protected set; }
        protected override UnityEvent OnSpecificContentLoaded { get => onSpecificContentLoaded; set => onSpecificContentLoaded = value; }
        #endregion

        #region Concrete panel initialization

        protected override void InitializeAsAwake()
        {
            // This replaces the event instance after the base class has hooked its forwarder,
            // which reads the field when it fires and so reaches the new instance.
            OnContentLoaded = new UnityEvents.PanelContentControllerEvent();
            outline = text.gameObject.GetAddComponent<NicerOutline>();
            layer = transform.GetComponentInParent<CollectionLayerController>();
        }

        //When the RectTransform of this textarea changes, refreshes the font size
        private void OnRectTransformDimensionsChange()
        {
            RefreshTextSize();
        }

        protected override void InitializeSpecificFields(IPanel panel, IPanelContent content, IPanelContentFormat contentFormat)
        {
            var collectionManager = Atto.Core.Get<CollectionManager>();
            var panelCard = panel as CardPanel;
            // The card is found through a predicate matching this panel's id, and the resolver
            // built from it supplies the card-specific replacements.
            var card = collectionManager.CardCollection.FindCardByPanel(x => x.Id == panelCard.Id);

            text.ReplacementResolver = new CodeReplacementResolver(card);
            ContentIsLoaded = false;
        }


        protected override void RefreshSpecificFields(IPanelContent content, IPanelContentFormat contentFormat)
        {
            TextPanelContent textContent = content as TextPanelContent;
            TextPanelContentFormat textContentFormat = contentFormat as TextPanelContentFormat;

            // 缓存关键参数
            cachedFontSize = textContentFormat.PreferredFontSize;
            // The card text replaces the format's default only when it is non-empty and the format
            // panel is unlocked.
            cachedRawText = string.IsNullOrEmpty(textContent.Text.Value) || formatPanel.IsLocked ? textContentFormat.DefaultValue : textContent.Text.Value;

            // RefreshText ends by applying the cached size and text, so both cached fields must be
            // set before it runs.
            RefreshText(textContent, textContentFormat);
            RefreshColor(textContent, textContentFormat);
            RefreshOutline(textContent, textContentFormat);

            ContentIsLoaded = true;

            OnSpecificContentLoaded.InvokeIfNotNull();
        }
        #endregion
        
        #region Concrete panel methods

        private void RefreshText(TextPanelContent textContent, TextPanelContentFormat textContentFormat)
        {
            text.font = textContentFormat.Font;
            text.RichAlignment = textContentFormat.Anchor;
            text.lineSpacing = textContentFormat.LineSpacing;

            // Each card override here (image scaling, then image offset) applies only when it is
            // set and the format panel is unlocked.
            if (!textContent.ImageScaling.IsSet || formatPanel.IsLocked)
            {
                text.SetImageScaling(textContentFormat.ImageScaling);
            }
            else
            {
                text.SetImageScaling(textContent.ImageScaling.Value);
            }

            if (!textContent.ImageOffset.IsSet || formatPanel.IsLocked)
            {
                text.SetImageOffset(textContentFormat.ImageOffset);
            }
            else
            {
                text.SetImageOffset(textContent.ImageOffset.Value);
            }

            RefreshTextSize();
        }

        // 根据计算后的字体大小，实时处理<size>标签中的size参数，并作用到text控件
        private void RefreshTextSize()
        {
            // 1. 使用缓存的初始字号（避免每次刷新都重算）
            text.fontSize = cachedFontSize;
            // 2. 对缓存的原始文本进行size处理
            text.text = GetProcessedDisplayText(cachedRawText);
        }

        // 提取字符串中的size，并计算缩放后的字号
        // code like:
        // <size=20>some text</size><color=#ffffff>blablalba</color><size=100%>some text</size>
        private string GetProcessedDisplayText(string rawText)
        {
            // Null or empty text passes through unchanged.
            if (string.IsNullOrEmpty(rawText)) return rawText;
            return Regex.Replace(rawText,
                SizeRegexPattern,
                match =>
                {
                    // Group 1 can hold a decimal or a percentage, which int.TryParse rejects; such
                    // tags, for example <size=100%> or <size=1.5>, stay exactly as written, so
                    // only plain integer sizes are scaled.
                    if (int.TryParse(match.Groups[1].Value, out int originalSize))
                    {
                        // 核心：基于图层的实际高度计算字号比例
                        int calculatedSize = GetFontRenderSize(originalSize);
                        return $"<size={calculatedSize}>{match.Groups[2].Value}</size>";
                    }
                    return match.ToString();
                });
        }

        /// <summary>
        /// With a layer twice the reference height, a size of 20 becomes 40; with a layer 1.5 times
        /// the reference height, 20 becomes 30.
        /// </summary>
        private int GetFontRenderSize(int fontSize)
        {
            int newSize = fontSize;

            if (layer != null)
            {
                // 获取图层实际高度
                Rect containerRect = (layer.transform as RectTransform).rect;
                float renderRatio = containerRect.height / CardRenderConstants.HeightReferenceForFontSize;
                // 缩放字体大小
                newSize = Mathf.RoundToInt(fontSize * renderRatio);
            }

            return newSize;
        }

        private void RefreshColor(TextPanelContent textContent, TextPanelContentFormat textContentFormat)
        {
            // The format color applies when the card has no color set or the format panel is
            // locked.
            if (!textContent.Color.IsSet || formatPanel.IsLocked)
            {
                text.color = textContentFormat.Color;
            }
            else
            {
                text.color = textContent.Color.Value;
            }
        }

        private void RefreshOutline(TextPanelContent textContent, TextPanelContentFormat textContentFormat)
        {
            Color effectiveColor;

            if (!textContent.OutlineColor.IsSet || formatPanel.IsLocked)
            {
                effectiveColor = textContentFormat.OutlineColor;
            }
            else
            {
                effectiveColor = textContent.OutlineColor.Value;
            }

            float effectiveDistance;
            if (!textContent.OutlineDistance.IsSet || formatPanel.IsLocked)
            {
                effectiveDistance = textContentFormat.OutlineDistance;
            }
            else
            {
                effectiveDistance = textContent.OutlineDistance.Value;
            }


            // A fully transparent outline color disables the effect; any nonzero alpha enables it
            // with the chosen color and distance.
            if (effectiveColor.a == 0)
            {
                outline.enabled = false;
            }
            else
            {
                outline.enabled = true;
                outline.effectColor = effectiveColor;
                outline.effectDistance = effectiveDistance;
            }
        }
        #endregion
    }
}
