/*
 * Upgrades a .ccf format document from version 3 to version 4 by scaling the preferred font size
 * of every text panel content by a fixed factor, editing the document in place.
 */
#region Using Statements
using System.Xml;
using UnityEngine;
#endregion

namespace CardCreator.Logic
{
	/// <summary>
	/// Converts from .ccf format version 3 to version 4
	/// </summary>
	public class FormatConverterVersion4 : BaseFormatConverter
	{
		#region Constructors

		public FormatConverterVersion4(IConverter<XmlDocument> previousConverter)
			: base(previousConverter)
		{

		}

		public FormatConverterVersion4(XmlDocument originalFormat) : base(originalFormat)
		{

		}

		#endregion

		#region Methods

		protected override XmlDocument ConvertFromPreviousFile(XmlDocument previousFormat)
		{
			AdaptTextSize(previousFormat);

			return previousFormat;
		}
		#endregion

		#region Version 4 changes

		private static void AdaptTextSize(XmlDocument previousFormat)
		{
			const string SELECTOR = "//panelContentFormat[@panelType='Text']/preferredFontSize";
			const float factor = 1.0869565F;

			XmlNodeList textSizeNodeList = previousFormat.SelectNodes(SELECTOR);

			foreach(XmlNode textSizeNode in textSizeNodeList)
			{
				int currentSize;

				if (int.TryParse(textSizeNode.InnerText, out currentSize))
				{
					// Example: 23 gives 24.9999995, which rounds to 25, and 12 gives 13.04, which
					// rounds to 13. Text that does not parse as an integer is left as it is.
					int newSize = Mathf.RoundToInt(currentSize * factor);
					textSizeNode.InnerText = newSize.ToString();
				}
			}
		}

		#endregion
	}
}
