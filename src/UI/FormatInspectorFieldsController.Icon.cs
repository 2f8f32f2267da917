/*
 * Inspector fields for icon panel content: builds one icon picker, fills it from the panel's
 * format on refresh, and turns each picked icon into an undoable UpdatePanelContentFormat command
 * queued on the history manager under the current panel's id. PopulateSpecificFieldsContainer must
 * run before RefreshFields, because it creates the field and attaches its listener.
 */
using CardCreator.Logic;
using CardCreator.Models;
using I2.Loc;
using UnityEngine.Events;

namespace CardCreator.UI
{
    public class IconFormatInspectorFieldsController : FormatInspectorFieldsController
    {
        #region Members

        private IconInspectorField iconField = null;

        #endregion


        #region Properties

        public override bool CanBeMainField => false;
        public override bool ShowInspector => true;

        public override InspectorField DefaultSelectedField => null;

        #endregion

        #region Methods

        public override void PopulateSpecificFieldsContainer()
        {
            iconField = AddField<IconInspectorField>();
            iconField.Label = ScriptLocalization.Field.Default;
            AddListeners();
        }

        public override void RefreshFields(IPanelContentFormat content)
        {
            var format = content as IconPanelContentFormat;
            // The caller must pass an IconPanelContentFormat; the as-cast yields null for any
            // other type.
            iconField.SetIcon(format.DefaultValue);
        }

        private void AddListeners()
        {
            iconField.OnIconPicked.AddListener((icon) =>
            {
                // Icons picked while no card format is loaded are dropped instead of queued.
                if (formatManager.CardFormat != null)
                {
                    historyManager.EnqueueAction(CommandCatalog.UpdatePanelContentFormat<IconPanelContentFormat>(
                        context.Panel.Id,
                        (content) =>
                        {
                            content.DefaultValue = icon;
                        }), false);
                }
            });
        }

#endregion
    }
}
