/*
 * Inspector controller for panels with no content: it adds no fields, ignores refreshes, and
 * reports ShowInspector as false and CanBeMainField as false.
 */
using CardCreator.Logic;
using CardCreator.Models;
using UnityEngine.Events;

namespace CardCreator.UI
{
    public class NoneFormatInspectorFieldsController : FormatInspectorFieldsController
    {
        #region Members

        #endregion


        #region Properties

        public override bool CanBeMainField => false;
        public override bool ShowInspector => false;

        public override InspectorField DefaultSelectedField => null;

        #endregion

        #region Methods

        public override void PopulateSpecificFieldsContainer()
        {
        }

        /// <summary>
        /// There are no fields to update, so the content passed in is ignored.
        /// </summary>
        public override void RefreshFields(IPanelContentFormat content)
        {
        }

        #endregion
    }
}
