/*
 * Base class for type-specific inspector fields. CardContentInspectorController gets an instance
 * from the factory and calls Initialize to hand over the panel content, its format, the container
 * and the field catalog. It then calls PopulateFieldsContainer to build the fields, and
 * RefreshFields when the content changes. Subclasses create fields with AddField and queue their
 * edits on historyManager, taking the panel id from context.Panel.
 */
using CardCreator.Definitions;
using CardCreator.Logic;
using CardCreator.Models;
using UnityEngine;

namespace CardCreator.UI
{
    public abstract class CardInspectorFieldsController
    {
        // --------------------------- Public members --------------------------

        public abstract bool ShowInspector { get; }
        /// <summary>
        /// May be null; the owner selects it only when present.
        /// </summary>
        public abstract InspectorField DefaultSelectedField { get; }


        // -------------------------- Protected members --------------------------

        protected CardContentInspectorController context;

        protected CollectionManager collectionManager;
        protected HistoryManager historyManager;

        /// <summary>
        /// Content object captured at Initialize; subclass listeners read it to decide whether an
        /// edit changes anything.
        /// </summary>
        protected IPanelContent panelContent;
        protected IPanelContentFormat formatContent;
        protected InspectorFieldsData fieldsCatalog;
        
        protected RectTransform container;


        // ------------------------- Public methods ---------------------------

        public abstract void PopulateFieldsContainer();
        public abstract void RefreshFields(IPanelContent content, IPanelContentFormat formatContent);

        /// <summary>
        /// Must be called before PopulateFieldsContainer, because AddField reads fieldsCatalog and
        /// container.
        /// </summary>
        public virtual void Initialize(CardContentInspectorController context, IPanelContent panelContent, IPanelContentFormat formatContent, RectTransform container, InspectorFieldsData fieldsCatalog)
        {
            this.context = context;

            this.panelContent = panelContent;
            this.formatContent = formatContent;
            this.fieldsCatalog = fieldsCatalog;

            this.container = container;

            collectionManager = Atto.Core.Get<CollectionManager>();
            historyManager = Atto.Core.Get<HistoryManager>();
        }

        // ------------------------- Protected methods ---------------------------

        protected T AddField<T>() where T : InspectorField
		{
			// Instantiates the catalog's prefab for type T as a child of the shared container.
			T field = GameObject.Instantiate<T>(fieldsCatalog.GetField<T>(), container);
            InitializeRectTransform(field.transform as RectTransform);

            return field;
		}

        private void InitializeRectTransform(RectTransform rectTransform)
        {
            // Forces unit local scale under the container, whatever scale the prefab itself has.
            rectTransform.localScale = Vector3.one;
        }
    }
}
