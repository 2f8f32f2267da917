/*
 * Inspector fields for scan-code panels: a format dropdown, a data text input and a color picker,
 * loaded from a ScanCodePanelContentFormat on refresh. Each change becomes an undoable
 * UpdatePanelContentFormat command on the history manager. Every listener first compares the new
 * value with the cached panelContentFormat and skips the command when nothing changed. Beyond
 * that, the only check is that a card format is loaded; the panel's type is not verified.
 */
using System.Collections.Generic;
using CardCreator.Logic;
using CardCreator.Models;
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;

namespace CardCreator.UI
{
    public class ScanCodeFormatInspectorFieldsController : FormatInspectorFieldsController
    {
        #region Members

        private DropdownInspectorField formatField = null;
        private TextInputInspectorField dataField = null;
        private ColorInspectorField colorField = null;

        #endregion


        #region Properties

        public override bool CanBeMainField => false;
        public override bool ShowInspector => true;

        public override InspectorField DefaultSelectedField => dataField;

        #endregion


        #region Methods

        public override void PopulateSpecificFieldsContainer()
        {
            formatField = AddField<DropdownInspectorField>();
            formatField.Label = ScriptLocalization.Field.Format;
            // Dropdown labels are the raw ScanCodeFormat identifiers in Enum.GetNames order. The
            // listener casts the option index straight to the enum, and RefreshFields casts the
            // enum back to int.
            var names = new List<string>(System.Enum.GetNames(typeof(ScanCodeFormat)));
            formatField.Initialize(names, 0);

            dataField = AddField<TextInputInspectorField>();
            dataField.Label = ScriptLocalization.Field.Data;

            colorField = AddField<ColorInspectorField>();
            colorField.Label = ScriptLocalization.Field.Color;

            AddListeners();
        }

        public override void RefreshFields(IPanelContentFormat content)
        {
            // The caller must pass a ScanCodePanelContentFormat; the as-cast yields null for any
            // other type.
            var format = content as ScanCodePanelContentFormat;
            formatField.SelectOption((int)format.Format);
            dataField.Text = format.Data;
            colorField.Color = format.Color;
        }

        private void AddListeners()
        {
            formatField.OnOptionSelected.AddListener((option) =>
            {
                // An option of -1 means nothing is selected and is skipped.
                if (formatManager.CardFormat != null && option != -1)
                {
                    var newFormat = (ScanCodeFormat)option;
                    if (newFormat != (panelContentFormat as ScanCodePanelContentFormat).Format)
                    {
                        historyManager.EnqueueAction(CommandCatalog.UpdatePanelContentFormat<ScanCodePanelContentFormat>(
                            context.Panel.Id,
                            (content) =>
                            {
                                content.Format = newFormat;
                            }), false);
                    }
                }
            });

            dataField.OnValueChanged.AddListener((value) =>
            {
                if (formatManager.CardFormat != null)
                {
                    // This listener is hooked to OnValueChanged, not an end-of-edit event. The
                    // comparison with the stored Data suppresses commands whose text is already
                    // stored.
                    if (value != (panelContentFormat as ScanCodePanelContentFormat).Data)
                    {
                        historyManager.EnqueueAction(CommandCatalog.UpdatePanelContentFormat<ScanCodePanelContentFormat>(
                            context.Panel.Id,
                            (content) =>
                            {
                                content.Data = value;
                            }), false);
                    }
                }
            });

            colorField.OnColorPicked.AddListener((value) =>
            {
                if (formatManager.CardFormat != null)
                {
                    // A pick equal to the stored Color queues nothing.
                    if (value != (panelContentFormat as ScanCodePanelContentFormat).Color)
                    {
                        historyManager.EnqueueAction(CommandCatalog.UpdatePanelContentFormat<ScanCodePanelContentFormat>(
                            context.Panel.Id,
                            (content) =>
                            {
                                content.Color = value;
                            }), false);
                    }
                }
            });
        }

#endregion
    }
}
