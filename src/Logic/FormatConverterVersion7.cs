/*
 * Upgrades a .ccf format document from version 6 to version 7 by adding a sortOrder element after
 * isEnabled on every panel, editing the document in place.
 */
#region Using Statements
using System.Xml;
#endregion

namespace CardCreator.Logic
{
	/// <summary>
	/// Converts from .ccf format version 6 to version 7
	/// </summary>
	public class FormatConverterVersion7 : BaseFormatConverter
	{
		#region Constructors

		public FormatConverterVersion7(IConverter<XmlDocument> previousConverter)
			: base(previousConverter)
		{

		}

		public FormatConverterVersion7(XmlDocument originalFormat) : base(originalFormat)
		{

		}

		#endregion

		#region Methods

		protected override XmlDocument ConvertFromPreviousFile(XmlDocument previousFormat)
		{
			EditPanelNodes(previousFormat);

			return previousFormat;
		}
		#endregion

		#region Version 7 changes

		private static void EditPanelNodes(XmlDocument previousFormat)
		{
			const string SELECTOR = "//panel";

			XmlNodeList panels = previousFormat.SelectNodes(SELECTOR);
			int sortOrder = 0;

			// Panels come in document order, nested ones included. A panel with children gets -1,
			// and other panels are numbered from 0 in the order met. Example: A holding B and C,
			// then D, gives A=-1, B=0, C=1, D=2. Each panel is expected to have a children
			// element.
			foreach (XmlNode panel in panels)
			{
				if (panel["children"].HasChildNodes)
				{
					AddSortOrder(previousFormat, panel, -1);
				}
				else
				{
					AddSortOrder(previousFormat, panel, sortOrder);
					sortOrder++;
				}
			}
		}

		private static void AddSortOrder(XmlDocument previousFormat, XmlNode node, int value)
		{
			XmlNode sortOrder = previousFormat.CreateElement("sortOrder");
			sortOrder.InnerText = value.ToString();

			node.InsertAfter(sortOrder, node["isEnabled"]);
		}
		#endregion
	}
}
