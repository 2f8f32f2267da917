/*
 * Inspector fields for icon panels: a single icon field with a clear button. Refreshing shows the
 * panel's own icon, or the format's default when the panel has none set. Picking an icon queues an
 * UpdatePanelContent command only when the shown icon would change. Clearing replaces a set icon
 * with a default-constructed Icon; when no icon is set, nothing is queued.
 */
using CardCreator.Definitions;
using CardCreator.Logic;
using CardCreator.Models;
using CardCreator.UI;
using UnityEngine;
using UnityEngine.Events;

namespace CardCreator.UI
{
    public class IconCardInspectorFieldsController : CardInspectorFieldsController
    {
        private IconInspectorField iconField;

        /// <summary>
        /// Icon panels always show the inspector.
        /// </summary>
        public override bool ShowInspector { get { return true; } }
        /// <summary>
        /// The icon field is the only field, so it is always the default selection.
        /// </summary>
        public override InspectorField DefaultSelectedField { get { return iconField; } }

        public override void PopulateFieldsContainer()
        {
            iconField = AddField<IconInspectorField>();
            iconField.Label = "Icon";
            iconField.ShowClearButton = true;

            // Listeners are added only after the field exists, since they attach to its events.
            AddListeners();
        }

        public override void RefreshFields(IPanelContent content, IPanelContentFormat contentFormat)
        {
            // The casts depend on the factory, which creates this controller only for content
            // whose PanelType is Icon.
            Icon icon = (content as IconPanelContent).Icon;
            if(!icon.IsSet)
            {
                icon = (contentFormat as IconPanelContentFormat).DefaultValue;
            }

            iconField.SetIcon(icon);
        }

        private void AddListeners()
        {
            iconField.OnIconPicked.AddListener((value) =>
            {
                IconPanelContent pContent = panelContent as IconPanelContent;
                IconPanelContentFormat pContentFormat = formatContent as IconPanelContentFormat;

                // Compares against the icon in effect: the set icon, or the format default when
                // none is set. With nothing set, picking the default queues nothing, but picking
                // the default over a different set icon stores it explicitly.
                if(pContent.Icon.IsSet && pContent.Icon != value ||
                    (!pContent.Icon.IsSet && pContentFormat.DefaultValue != value))
                {
                    // The command finds the content by the inspected panel's id and applies the
                    // delegate to it.
                    ICommand updateContent = CommandCatalog.UpdatePanelContent<IconPanelContent>(
                        context.Panel.Id,
                        (IconPanelContent content) =>
                        {
                            content.Icon = value;
                        });

                    historyManager.EnqueueAction(updateContent);
                }
            });

            iconField.OnClearPressed.AddListener(() =>
            {
                // Clearing when no icon is set would change nothing, so no command is queued.
                if((panelContent as IconPanelContent).Icon.IsSet)
                {
                    ICommand updateContent = CommandCatalog.UpdatePanelContent<IconPanelContent>(
                        context.Panel.Id,
                        (IconPanelContent content) =>
                        {
                            content.Icon = new Icon();
                        });

                    historyManager.EnqueueAction(updateContent);
                }
            });
        }
    }
}
