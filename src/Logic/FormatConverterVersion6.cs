/*
 * Upgrades a .ccf format document from version 5 to version 6 by setting the offset of every image
 * panel content back to the serialized zero vector, in place.
 */
#region Using Statements
using System.Xml;
using Atto;
using UnityEngine;
#endregion

namespace CardCreator.Logic
{
	/// <summary>
	/// Converts from .ccf format version 5 to version 6
	/// </summary>
	public class FormatConverterVersion6 : BaseFormatConverter
	{
		#region Constructors

		public FormatConverterVersion6(IConverter<XmlDocument> previousConverter)
			: base(previousConverter)
		{

		}

		public FormatConverterVersion6(XmlDocument originalFormat) : base(originalFormat)
		{

		}

		#endregion

		#region Methods

		protected override XmlDocument ConvertFromPreviousFile(XmlDocument previousFormat)
		{
			EditImageNodes(previousFormat);

			return previousFormat;
		}
		#endregion

		#region Version 6 changes

		private static void EditImageNodes(XmlDocument previousCollection)
		{
			const string SELECTOR = "//panelContentFormat[@panelType='Image']";

			XmlNodeList selectedNodes = previousCollection.SelectNodes(SELECTOR);

			for (int i = 0; i < selectedNodes.Count; i++)
			{
				XmlNode node = selectedNodes[i];

				ResetOffset(node);
			}
		}

		private static void ResetOffset(XmlNode node)
		{
			// Each image content is expected to have an offset element already, as the version 3
			// converter adds. The old value is overwritten, not read.
			node["offset"].InnerText = Vector2.zero.Serialize();
		}
		#endregion
	}
}
