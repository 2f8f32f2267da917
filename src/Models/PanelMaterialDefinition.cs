using System;
using UnityEngine;

namespace CardCreator.Models
{
    /// <summary>
    /// Defines how to handle a specific PanelMaterial definition.
    /// </summary>
    public class PanelMaterialDefinition : ICloneable
    {
        #region Properties
        /// <summary>
        /// The material name defined by its type.
        /// </summary>
        public string MaterialName { get; set; }

		/// <summary>
		/// The selection value. This will be used to find the correct frame. Generally it will be the text length.
		/// </summary>
		public int Selection { get; set; }

		/// <summary>
		/// The color that will be applied for effect.
		/// </summary>
		public Color Tint { get; set; }
        #endregion /Properties

		/// <summary>
		/// Creates a new instance of material definition.
		/// </summary>
		/// <param name="material">The material name.</param>
		/// <param name="selection">The selection value.</param>
		/// <param name="tint">The effect color tint.</param>
		public PanelMaterialDefinition( string material, int selection, Color tint )
		{
			MaterialName = material;
			// Selection is compared against the PanelMaterial keys through GetImage.
			Selection = selection;
			Tint = tint;
		}

        /// <summary>
        /// Color is a struct, so the clone shares no mutable state with the original.
        /// </summary>
        public object Clone()
        {
            return new PanelMaterialDefinition(MaterialName, Selection, Tint);
        }
    } // End class
} // End namespace
