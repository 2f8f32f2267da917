/*
 * Supplies the text-panel part of the inspector. PopulateSpecificFieldsContainer creates the
 * fields in display order and wires their listeners, and RefreshFields copies a
 * TextPanelContentFormat into them. Each user edit becomes an UpdatePanelContentFormat command for
 * the selected panel queued on the HistoryManager, so changes reach the model through queued
 * commands rather than through the fields. Numeric edits are clamped or rounded before queuing,
 * and edits are dropped while FormatManager has no card format.
 */
using CardCreator.Definitions;
using CardCreator.Events;
using CardCreator.Logic;
using CardCreator.Models;
using CardCreator.Utils;
using UnityEngine;
using UnityEngine.Events;

namespace CardCreator.UI
{
    public class TextFormatInspectorFieldsController : FormatInspectorFieldsController
    {
        private TextInputInspectorField defaultValueField;
        private FontInspectorField fontField;
        private NumericInputInspectorField sizeField;
        private NumericInputInspectorField lineSpacingField;
        private ColorInspectorField colorField;
        private ColorInspectorField outlineField;
        private NumericInputInspectorField outlineDistanceField;
        private TextAlignmentInspectorField textAlignmentField;
        private VerticalAlignmentInspectorField verticalAlignmentField;
        private NumericInputInspectorField imageScalingField;
        private Vector2InspectorField imageOffsetField;

        private FontManager fontManager;

        /// <summary>
        /// Text panels can be the main field, always show the inspector, and focus the default text
        /// field when selected.
        /// </summary>
        public override bool CanBeMainField => true;

        public override bool ShowInspector => true;

        public override InspectorField DefaultSelectedField => defaultValueField;

        public override void PopulateSpecificFieldsContainer()
        {
            // Fetched here rather than in Initialize; the font listener below depends on it.
            fontManager = Atto.Core.Get<FontManager>();

            // Fields are added in this order, each as the container's last child.
            defaultValueField = AddField<TextInputInspectorField>();
            defaultValueField.HintText = I2.Loc.ScriptLocalization.Field.DefaultText;
            defaultValueField.Multiline = true;
            defaultValueField.Label = I2.Loc.ScriptLocalization.Field.Default;
            fontField = AddField<FontInspectorField>();
            sizeField = AddField<NumericInputInspectorField>();
            sizeField.Label = I2.Loc.ScriptLocalization.Field.FontSize;
            lineSpacingField = AddField<NumericInputInspectorField>();
            // Line spacing accepts decimals up to 5 characters, such as 1.25.
            lineSpacingField.InputField.inputField.contentType = UnityEngine.UI.InputField.ContentType.DecimalNumber;
            lineSpacingField.InputField.inputField.characterLimit = 5;
            lineSpacingField.Label = I2.Loc.ScriptLocalization.Field.LineSpacing;
            colorField = AddField<ColorInspectorField>();
            colorField.Label = I2.Loc.ScriptLocalization.Field.Color;
            outlineField = AddField<ColorInspectorField>();
            outlineField.Label = I2.Loc.ScriptLocalization.Field.Outline;
            outlineDistanceField = AddField<NumericInputInspectorField>();
            outlineDistanceField.InputField.inputField.contentType = UnityEngine.UI.InputField.ContentType.IntegerNumber;
            // Two integer digits at most, further narrowed to 1..10 by the listener.
            outlineDistanceField.InputField.inputField.characterLimit = 2;
            outlineDistanceField.Label = I2.Loc.ScriptLocalization.Field.OutlineDistance;
            textAlignmentField = AddField<TextAlignmentInspectorField>();
            verticalAlignmentField = AddField<VerticalAlignmentInspectorField>();
            imageScalingField = AddField<NumericInputInspectorField>();
            imageScalingField.InputField.inputField.contentType = UnityEngine.UI.InputField.ContentType.DecimalNumber;
            // Four characters fit values such as 12.5 or 0.25; the listener clamps to 0.1..25.
            imageScalingField.InputField.inputField.characterLimit = 4;
            imageScalingField.Label = I2.Loc.ScriptLocalization.Field.ImageScaling;
            imageOffsetField = AddField<Vector2InspectorField>();
            imageOffsetField.Label = I2.Loc.ScriptLocalization.Field.ImageOffset;

            // Listeners are wired once, after every field exists.
            AddListeners();
        }

        public override void RefreshFields(IPanelContentFormat content)
        {
            TextPanelContentFormat textContent = content as TextPanelContentFormat;
            defaultValueField.Text = textContent.DefaultValue;
            // The font is selected by its asset name.
            fontField.SelectFont(textContent.Font.name);
            sizeField.Value = textContent.PreferredFontSize;
            lineSpacingField.Value = textContent.LineSpacing;
            colorField.Color = textContent.Color;
            outlineField.Color = textContent.OutlineColor;
            outlineDistanceField.Value = textContent.OutlineDistance;
            // One anchor value feeds both the horizontal and the vertical alignment fields.
            textAlignmentField.SetAlignment(textContent.Anchor);
            verticalAlignmentField.SetAlignment(textContent.Anchor);
            imageScalingField.Value = textContent.ImageScaling;
            imageOffsetField.SetValue(textContent.ImageOffset);
        }

        private void AddListeners()
        {
            defaultValueField.OnValueChanged.AddListener((value) =>
            {
                // Edits made while no card format is loaded are ignored.
                if (formatManager.CardFormat != null)
                {
                    TextPanelContentFormat format = panelContentFormat as TextPanelContentFormat;
                    // Unchanged text queues nothing, so refreshing the field with the model's own
                    // value adds no history entry if writing Text raises this event.
                    if (value != format.DefaultValue)
                    {
                        // The mutation is captured as a lambda and runs on the panel's content
                        // when the command executes.
                        historyManager.EnqueueAction(CommandCatalog.UpdatePanelContentFormat<TextPanelContentFormat>(context.Panel.Id, (content) =>
                        {
                            content.DefaultValue = value;
                        }));
                    }
                }
            });
            fontField.OnFontSelected.AddListener((value) =>
            {
                if(formatManager.CardFormat != null)
                {
                    historyManager.EnqueueAction(CommandCatalog.UpdatePanelContentFormat<TextPanelContentFormat>(context.Panel.Id, (content) =>
                    {
                        content.FontName = value;
                        // The font is loaded inside the command, so it is resolved when the
                        // command runs, not when the user picks it.
                        content.Font = fontManager.LoadFont(value);
                    }));
                }
            });
            sizeField.OnEndEdit.AddListener((value) =>
            {
                // Besides a loaded format, the selected panel must still exist in it, looked up by
                // id.
                if (formatManager.CardFormat != null && formatManager.CardFormat.GetPanel(context.Panel.Id) != null)
                {
                    historyManager.EnqueueAction(CommandCatalog.UpdatePanelContentFormat<TextPanelContentFormat>(context.Panel.Id, (content) =>
                    {
                        // Size is rounded to a whole number, for example 12.6 becomes 13.
                        content.PreferredFontSize = Mathf.RoundToInt(value);
                    }));
                }
            });
            lineSpacingField.OnEndEdit.AddListener((value) =>
            {
                if (formatManager.CardFormat != null && formatManager.CardFormat.GetPanel(context.Panel.Id) != null)
                {
                    historyManager.EnqueueAction(CommandCatalog.UpdatePanelContentFormat<TextPanelContentFormat>(context.Panel.Id, (content) =>
                    {
                        content.LineSpacing = value;
                    }));
                }
            });
            // Color picks are queued as given, with no no-change check.
            colorField.OnColorPicked.AddListener((color) =>
            {
                if (formatManager.CardFormat != null)
                {
                    historyManager.EnqueueAction(CommandCatalog.UpdatePanelContentFormat<TextPanelContentFormat>(context.Panel.Id, (content) =>
                    {
                        content.Color = color;
                    }));
                }
            });
            outlineField.OnColorPicked.AddListener((color) =>
            {
                if (formatManager.CardFormat != null)
                {
                    historyManager.EnqueueAction(CommandCatalog.UpdatePanelContentFormat<TextPanelContentFormat>(context.Panel.Id, (content) =>
                    {
                        content.OutlineColor = color;
                    }));
                }
            });
            outlineDistanceField.OnEndEdit.AddListener((distance) =>
            {
                // Clamped before the format check, for example 0 becomes 1 and 15 becomes 10.
                distance = Mathf.Clamp(distance, 1, 10);
                if (formatManager.CardFormat != null)
                {
                    historyManager.EnqueueAction(CommandCatalog.UpdatePanelContentFormat<TextPanelContentFormat>(context.Panel.Id, (content) =>
                    {
                        content.OutlineDistance = distance;
                    }));
                }
            });
            textAlignmentField.OnSelectedToggleChange.AddListener((alignment) =>
            {
                if (formatManager.CardFormat != null)
                {
                    TextPanelContentFormat format = panelContentFormat as TextPanelContentFormat;
                    // GetAnchor combines the current anchor with the chosen alignment; if the
                    // result equals the current anchor, nothing is queued.
                    if (format.Anchor != RichTextAnchorUtils.GetAnchor(format.Anchor, alignment))
                    {
                        historyManager.EnqueueAction(CommandCatalog.UpdatePanelContentFormat<TextPanelContentFormat>(context.Panel.Id, (content) =>
                        {
                            // Recomputed from the content's anchor when the command executes,
                            // rather than reusing the value checked above.
                            content.Anchor = RichTextAnchorUtils.GetAnchor(content.Anchor, alignment);
                        }));
                    }
                }
            });
            verticalAlignmentField.OnSelectedToggleChange.AddListener((alignment) =>
            {
                if (formatManager.CardFormat != null)
                {
                    TextPanelContentFormat format = panelContentFormat as TextPanelContentFormat;
                    // Same no-change check as for the text alignment field.
                    if (format.Anchor != RichTextAnchorUtils.GetAnchor(format.Anchor, alignment))
                    {
                        historyManager.EnqueueAction(CommandCatalog.UpdatePanelContentFormat<TextPanelContentFormat>(context.Panel.Id, (content) =>
                        {
                            content.Anchor = RichTextAnchorUtils.GetAnchor(content.Anchor, alignment);
                        }));
                    }
                }
            });
            imageScalingField.OnEndEdit.AddListener((scaling) =>
            {
                // For example 0.05 becomes 0.1 and 30 becomes 25.
                scaling = Mathf.Clamp(scaling, 0.1f, 25f);
                if (formatManager.CardFormat != null)
                {
                    historyManager.EnqueueAction(CommandCatalog.UpdatePanelContentFormat<TextPanelContentFormat>(context.Panel.Id, (content) =>
                    {
                        content.ImageScaling = scaling;
                    }));
                }
            });
            imageOffsetField.OnValueChange.AddListener((offset) =>
            {
                if (formatManager.CardFormat != null)
                {
                    historyManager.EnqueueAction(CommandCatalog.UpdatePanelContentFormat<TextPanelContentFormat>(context.Panel.Id, (content) =>
                    {
                        // Offset is queued on every value change, without a no-change check.
                        content.ImageOffset = offset;
                    }));
                }
            });
        }
    }
}
