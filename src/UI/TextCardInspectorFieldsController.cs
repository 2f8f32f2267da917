/*
 * Inspector for text panels, with a label-less text box, text color, outline color, outline
 * distance, image scaling and image offset. RefreshFields hands the content and format to one
 * helper per field group, and each helper shows the panel override when IsSet and the format value
 * otherwise. Listeners push edits back as CommandCatalog.UpdatePanelContent commands on
 * historyManager. The text and color listeners skip unchanged values, while the distance, scaling
 * and offset listeners enqueue on every event, clamping numbers first. Text equal to the format's
 * DefaultValue is stored as an empty string, which RefreshTextField turns back into the default.
 */
using CardCreator.Logic;
using CardCreator.Models;
using UnityEngine;
using UnityEngine.Events;
using I2.Loc;

namespace CardCreator.UI
{
    public class TextCardInspectorFieldsController : CardInspectorFieldsController
    {
        TextboxInspectorField valueField;
        ColorInspectorField colorField;
        ColorInspectorField outlineField;
        NumericInputInspectorField outlineDistanceField;
        NumericInputInspectorField imageScalingField;
        Vector2InspectorField imageOffsetField;

        public override bool ShowInspector => true;
        public override InspectorField DefaultSelectedField => valueField;
        
        public override void PopulateFieldsContainer()
        {
            valueField = AddField<TextboxInspectorField>();
            valueField.ShowLabel = false;
            valueField.Label = ScriptLocalization.Common.Text;

            colorField = AddField<ColorInspectorField>();
            colorField.ShowClearButton = true;
            colorField.Label = ScriptLocalization.Field.Color;

            outlineField = AddField<ColorInspectorField>();
            outlineField.ShowClearButton = true;
            outlineField.Label = ScriptLocalization.Field.Outline;

            outlineDistanceField = AddField<NumericInputInspectorField>();
            // Outline distance and image scaling both accept decimals of at most 4 characters, and
            // their listeners clamp the parsed value.
            outlineDistanceField.InputField.inputField.contentType = UnityEngine.UI.InputField.ContentType.DecimalNumber;
            outlineDistanceField.InputField.inputField.characterLimit = 4;
            outlineDistanceField.ShowClearButton = true;
            outlineDistanceField.Label = ScriptLocalization.Field.OutlineDistance;

            imageScalingField = AddField<NumericInputInspectorField>();
            imageScalingField.InputField.inputField.contentType = UnityEngine.UI.InputField.ContentType.DecimalNumber;
            imageScalingField.InputField.inputField.characterLimit = 4;
            imageScalingField.ShowClearButton = true;
            imageScalingField.Label = ScriptLocalization.Field.ImageScaling;

            imageOffsetField = AddField<Vector2InspectorField>();
            imageOffsetField.ShowClearButton = true;
            imageOffsetField.Label = ScriptLocalization.Field.ImageOffset;

            AddListeners();
        }

        /// <summary>
        /// Expects text content and format; for any other type, as yields null and the helpers
        /// throw on first access.
        /// </summary>
        public override void RefreshFields(IPanelContent content, IPanelContentFormat contentFormat)
        {
            TextPanelContent textContent = content as TextPanelContent;
            TextPanelContentFormat textContentFormat = contentFormat as TextPanelContentFormat;
            
            RefreshTextField(textContent, textContentFormat);
            RefreshColorField(textContent, textContentFormat);
            RefreshOutlineField(textContent, textContentFormat);
            RefreshOutlineDistanceField(textContent, textContentFormat);
            RefreshImageFields(textContent, textContentFormat);
        }

        void RefreshTextField(TextPanelContent textContent, TextPanelContentFormat textContentFormat)
        {
            // Falls back to the format's DefaultValue when the text is unset or empty. This pairs
            // with the listener that stores empty text for a value equal to the default. The
            // TypeHere hint is reassigned on every refresh.
            string textValue = textContent.Text.Value;
            if(!textContent.Text.IsSet || string.IsNullOrEmpty(textContent.Text.Value)) textValue = textContentFormat.DefaultValue;
            valueField.Text = textValue;
            valueField.HintText = ScriptLocalization.Field.TypeHere;
        }

        void RefreshColorField(TextPanelContent textContent, TextPanelContentFormat textContentFormat)
        {
            // Value is read first and replaced by the format color when no override is set; the
            // outline and distance helpers below follow the same pattern.
            Color textColor = textContent.Color.Value;
            if(!textContent.Color.IsSet) textColor = textContentFormat.Color;
            colorField.Color = textColor;
        }

        void RefreshOutlineField(TextPanelContent textContent, TextPanelContentFormat textContentFormat)
        {
            Color outlineColor = textContent.OutlineColor.Value;
            if(!textContent.OutlineColor.IsSet) outlineColor = textContentFormat.OutlineColor;
            outlineField.Color = outlineColor;
        }

        void RefreshOutlineDistanceField(TextPanelContent textContent, TextPanelContentFormat textContentFormat)
        {
            float distance = textContent.OutlineDistance.Value;
            if(!textContent.OutlineDistance.IsSet) distance = textContentFormat.OutlineDistance;
            outlineDistanceField.Value = distance;
        }

        /// <summary>
        /// Image scaling and image offset use the same rule: the panel override if set, else the
        /// format value.
        /// </summary>
        void RefreshImageFields(TextPanelContent textContent, TextPanelContentFormat textContentFormat)
        {
            float scaling = textContent.ImageScaling.Value;
            if(!textContent.ImageScaling.IsSet) scaling = textContentFormat.ImageScaling;
            imageScalingField.Value = scaling;

            Vector2 offset = textContent.ImageOffset.Value;
            if(!textContent.ImageOffset.IsSet) offset = textContentFormat.ImageOffset;
            imageOffsetField.SetValue(offset);
        }

        void AddListeners()
        {
            // Typing the format default stores an empty string, so the panel keeps following the
            // format's DefaultValue. For example, with default Title, typing Title makes
            // Text.Value empty, while typing Title 2 stores it as is. The change check compares
            // against the stored Text.Value.
            valueField.OnValueChanged.AddListener(value => {
                TextPanelContent textContent = (TextPanelContent)panelContent;
                TextPanelContentFormat textContentFormat = (TextPanelContentFormat)formatContent;
                if(value != textContent.Text.Value) historyManager.EnqueueAction(CommandCatalog.UpdatePanelContent<TextPanelContent>(
                    context.Panel.Id,
                    content => content.Text.Value = textContentFormat.DefaultValue != value ? value : string.Empty
                ));
            });

            colorField.OnColorPicked.AddListener(color => {
                bool hasSetColor;
                bool hasFormatColor;
                
                TextPanelContent textContent = (TextPanelContent)panelContent;
                TextPanelContentFormat textContentFormat = (TextPanelContentFormat)formatContent;
                // With format color white and no override, picking white does nothing and picking
                // blue stores a blue override. A set override is compared instead of the format.
                hasSetColor = textContent.Color.IsSet && textContent.Color.Value != color;
                hasFormatColor = !textContent.Color.IsSet && textContentFormat.Color != color;
                
                if(hasSetColor || hasFormatColor) historyManager.EnqueueAction(CommandCatalog.UpdatePanelContent<TextPanelContent>(
                    context.Panel.Id,
                    content => content.Color.Value = color
                ));
            });

            // The color override is cleared only when one is set; the outline clear below does the
            // same.
            colorField.OnClearPressed.AddListener(() =>
            {
                TextPanelContent textContent = (TextPanelContent)panelContent;
                if(textContent.Color.IsSet) historyManager.EnqueueAction(CommandCatalog.UpdatePanelContent<TextPanelContent>(
                    context.Panel.Id,
                    content => content.Color.Clear()
                ));
            });

            outlineField.OnColorPicked.AddListener(color => {
                bool hasSetOutlineColor;
                bool hasFormatOutlineColor;
                
                TextPanelContent textContent = (TextPanelContent)panelContent;
                TextPanelContentFormat textContentFormat = (TextPanelContentFormat)formatContent;
                // Same in-effect comparison as the text color, applied to the outline color.
                hasSetOutlineColor = textContent.OutlineColor.IsSet && textContent.OutlineColor.Value != color;
                hasFormatOutlineColor = !textContent.OutlineColor.IsSet && textContentFormat.OutlineColor != color;
                
                if(hasSetOutlineColor || hasFormatOutlineColor) historyManager.EnqueueAction(CommandCatalog.UpdatePanelContent<TextPanelContent>(
                    context.Panel.Id,
                    content => content.OutlineColor.Value = color
                ));
            });

            outlineField.OnClearPressed.AddListener(() =>
            {
                TextPanelContent textContent = (TextPanelContent)panelContent;
                if(textContent.OutlineColor.IsSet) historyManager.EnqueueAction(CommandCatalog.UpdatePanelContent<TextPanelContent>(
                    context.Panel.Id,
                    content => content.OutlineColor.Clear()
                ));
            });

            // Clamps to 0.01–10 before committing, so 0 becomes 0.01 and 25 becomes 10. The
            // command is enqueued even when the value is unchanged.
            outlineDistanceField.OnEndEdit.AddListener(distance => {
                distance = Mathf.Clamp(distance, .01f, 10f);
                
                historyManager.EnqueueAction(CommandCatalog.UpdatePanelContent<TextPanelContent>(
                    context.Panel.Id,
                    content => content.OutlineDistance.Value = distance)
                );
            });

            // Enqueued whether or not an override exists, with 1f passed to Clear; image scaling's
            // clear does the same.
            outlineDistanceField.OnClearPressed.AddListener(() =>
            {
                historyManager.EnqueueAction(CommandCatalog.UpdatePanelContent<TextPanelContent>(
                    context.Panel.Id,
                    content => content.OutlineDistance.Clear(1f))
                );
            });

            // Scaling is clamped to 0.1–25, so 0.05 becomes 0.1 and 40 becomes 25, and it is
            // enqueued unconditionally.
            imageScalingField.OnEndEdit.AddListener(scaling => {
                scaling = Mathf.Clamp(scaling, .1f, 25f);
                
                historyManager.EnqueueAction(CommandCatalog.UpdatePanelContent<TextPanelContent>(
                    context.Panel.Id,
                    content => content.ImageScaling.Value = scaling)
                );
            });

            imageScalingField.OnClearPressed.AddListener(() =>
            {
                historyManager.EnqueueAction(CommandCatalog.UpdatePanelContent<TextPanelContent>(
                    context.Panel.Id,
                    content => content.ImageScaling.Clear(1f))
                );
            });

            // Each value change of the offset field enqueues its own command, with no comparison
            // to the current offset.
            imageOffsetField.OnValueChange.AddListener(offset => {
                historyManager.EnqueueAction(CommandCatalog.UpdatePanelContent<TextPanelContent>(
                    context.Panel.Id,
                    content => content.ImageOffset.Value = offset)
                );
            });
            
            // Clears the image offset override without checking whether one is set.
            imageOffsetField.OnClearPressed.AddListener(() =>
            {
                historyManager.EnqueueAction(CommandCatalog.UpdatePanelContent<TextPanelContent>(
                    context.Panel.Id,
                    content => content.ImageOffset.Clear())
                );
            });
        }
    }
}
