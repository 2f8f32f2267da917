/*
 * Inspector for scan-code panels, with a data text field and a color field. RefreshFields shows
 * the panel's data, falling back to the format's data when it is empty. It shows the panel color
 * override when set and the format color otherwise. Listeners enqueue
 * CommandCatalog.UpdatePanelContent commands for context.Panel.Id on historyManager only when the
 * value changes, or, for the clear button, only when a color override exists.
 */
using CardCreator.Logic;
using CardCreator.Models;
using UnityEngine;
using UnityEngine.Events;
using I2.Loc;

namespace CardCreator.UI
{
    public class ScanCodeCardInspectorFieldsController : CardInspectorFieldsController
    {
        TextInputInspectorField dataField;
        ColorInspectorField colorField;

        public override bool ShowInspector => true;
        public override InspectorField DefaultSelectedField => dataField;
        
        public override void PopulateFieldsContainer()
        {
            dataField = AddField<TextInputInspectorField>();
            dataField.Label = ScriptLocalization.Field.Data;

            colorField = AddField<ColorInspectorField>();
            colorField.Label = ScriptLocalization.Field.Color;
            colorField.ShowClearButton = true;

            AddListeners();
        }

        /// <summary>
        /// Expects scan-code content and format; any other type makes as return null, and the first
        /// member access throws. A null or empty panel Data shows the format's Data instead.
        /// </summary>
        public override void RefreshFields(IPanelContent content, IPanelContentFormat formatContent)
        {
            ScanCodePanelContent scanContent = content as ScanCodePanelContent;
            ScanCodePanelContentFormat scanFormatContent = formatContent as ScanCodePanelContentFormat;
            string data = scanContent.Data;
            if(string.IsNullOrEmpty(data)) data = scanFormatContent.Data;
            dataField.Text = data;

            Color color = scanFormatContent.Color;
            if(scanContent.Color.IsSet) color = scanContent.Color.Value;
            colorField.Color = color;
        }
        
        void AddListeners()
        {
            // Fires on every change, not just at the end of an edit. It compares against the
            // panel's stored Data, not the format fallback that the field may be showing.
            dataField.OnValueChanged.AddListener(value => {
                ScanCodePanelContent scanContent = (ScanCodePanelContent)panelContent;
                if(value != scanContent.Data) historyManager.EnqueueAction(CommandCatalog.UpdatePanelContent<ScanCodePanelContent>(
                    context.Panel.Id,
                    content => content.Data = value
                ));
            });

            colorField.OnColorPicked.AddListener(value => {
                bool hasSetColor;
                bool hasFormatColor;
                
                ScanCodePanelContent scanContent = (ScanCodePanelContent)panelContent;
                ScanCodePanelContentFormat scanFormatContent = (ScanCodePanelContentFormat)formatContent;
                // With a format color of black and no override, picking black enqueues nothing,
                // while picking white stores a white override. Once an override is set, later
                // picks are compared against it.
                hasSetColor = scanContent.Color.IsSet && scanContent.Color.Value != value;
                hasFormatColor = !scanContent.Color.IsSet && scanFormatContent.Color != value;
                
                if(hasSetColor || hasFormatColor) historyManager.EnqueueAction(CommandCatalog.UpdatePanelContent<ScanCodePanelContent>(
                    context.Panel.Id,
                    content => content.Color.Value = value
                ));
            });

            // Clearing enqueues a command only if a color override is set.
            colorField.OnClearPressed.AddListener(() =>
            {
                ScanCodePanelContent scanContent = (ScanCodePanelContent)panelContent;
                if(scanContent.Color.IsSet) historyManager.EnqueueAction(CommandCatalog.UpdatePanelContent<ScanCodePanelContent>(
                    context.Panel.Id,
                    content => content.Color.Clear()
                ));
            });
        }
    }
}
