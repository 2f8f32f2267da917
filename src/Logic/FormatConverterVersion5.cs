/*
 * Upgrades a .ccf format document from version 4 to version 5 by giving every text panel content a
 * lineSpacing element of 1, editing the document in place.
 */
#region Using Statements
using System.Xml;
#endregion

namespace CardCreator.Logic
{
	/// <summary>
	/// Converts from .ccf format version 4 to version 5
	/// </summary>
	public class FormatConverterVersion5 : BaseFormatConverter
	{
		#region Constructors

		public FormatConverterVersion5(IConverter<XmlDocument> previousConverter)
			: base(previousConverter)
		{

		}

		public FormatConverterVersion5(XmlDocument originalFormat) : base(originalFormat)
		{

		}

		#endregion

		#region Methods

		protected override XmlDocument ConvertFromPreviousFile(XmlDocument previousFormat)
		{
			AddLineSpacing(previousFormat);

			return previousFormat;
		}
		#endregion

		#region Version 5 changes

		private static void AddLineSpacing(XmlDocument previousFormat)
		{
			const string SELECTOR = "//panelContentFormat[@panelType='Text']";

			XmlNodeList textNodeList = previousFormat.SelectNodes(SELECTOR);

			foreach (XmlNode textNode in textNodeList)
			{
				XmlNode newNode = previousFormat.CreateElement("lineSpacing");
				newNode.InnerText = 1F.ToString();

				// The element goes right after preferredFontSize; if that element is missing,
				// InsertAfter with null puts lineSpacing first.
				textNode.InsertAfter(newNode, textNode["preferredFontSize"]);
			}
		}

		#endregion
	}
}
