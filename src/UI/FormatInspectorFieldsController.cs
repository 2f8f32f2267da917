/*
 * Base class for the type-specific part of the inspector. FormatContentInspector calls Initialize,
 * then PopulateSpecificFieldsContainer, then RefreshFields whenever the panel changes; subclasses
 * create their fields with AddField and expose the main-field, visibility and default-selection
 * rules through the abstract properties.
 */
using CardCreator.Definitions;
using CardCreator.Logic;
using CardCreator.Models;
using UnityEngine;

namespace CardCreator.UI
{
    public abstract class FormatInspectorFieldsController
    {
        protected FormatContentInspector context;
        protected IPanelContentFormat panelContentFormat;
        protected FormatManager formatManager;
        protected HistoryManager historyManager;
        protected InspectorFieldsData fieldsCatalog;
        protected RectTransform container;

        public abstract bool CanBeMainField { get; }

        public abstract bool ShowInspector { get; }

        public abstract InspectorField DefaultSelectedField { get; }

        public abstract void PopulateSpecificFieldsContainer();

        public abstract void RefreshFields(IPanelContentFormat content);

        /// <summary>
        /// Stores the inspector, content format, catalog and container and fetches the managers
        /// that subclass listeners use, so it must run before PopulateSpecificFieldsContainer.
        /// </summary>
        public virtual void Initialize(FormatContentInspector context, IPanelContentFormat panelContentFormat, InspectorFieldsData fieldsCatalog, RectTransform container)
        {
            this.context = context;
            this.panelContentFormat = panelContentFormat;
            this.fieldsCatalog = fieldsCatalog;
            this.container = container;
            formatManager = Atto.Core.Get<FormatManager>();
            historyManager = Atto.Core.Get<HistoryManager>();
        }

        protected T AddField<T>() where T : InspectorField
        {
            // Instantiates the catalog prefab for T as the container's last child, so fields
            // appear in the order they are added.
            T field = Object.Instantiate(fieldsCatalog.GetField<T>(), container);
            InitializeRectTransform(field.transform as RectTransform);
            return field;
        }

        private void InitializeRectTransform(RectTransform rectTransform)
        {
            // Forces local scale to one, whatever the prefab's own scale.
            rectTransform.localScale = Vector3.one;
        }
    }
}
