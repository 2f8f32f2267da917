/*
 * Upgrades a VariablesPack to version 1 by copying codes from the replacements document and names
 * from the graphics document into the variables document. Each one becomes a variable element of
 * type Replacement or InlineGraphic. It is added only when the variables document has no variable
 * with that type and text yet. The pack and its variables document are changed in place and
 * returned.
 */
#region Using Statements
using System.Xml;
#endregion

namespace CardCreator.Logic
{
	public class VariablesConverterVersion1 : BaseVariablesConverter
	{
		#region Constructors

		public VariablesConverterVersion1(IConverter<VariablesPack> previousConverter) : base(previousConverter)
		{

		}

		public VariablesConverterVersion1(VariablesPack originalFile) : base(originalFile)
		{

		}

		#endregion

		#region Methods

		protected override VariablesPack ConvertFromPreviousFile(VariablesPack previousFormat)
		{
			VariablesPack newPack = previousFormat;

			newPack.VariablesDocument = AddReplacers(newPack.VariablesDocument, newPack.ReplacementsDocument);
			newPack.VariablesDocument = AddGraphics(newPack.VariablesDocument, newPack.GraphicsDocument);

			return newPack;
		}

		private XmlDocument AddReplacers(XmlDocument variablesDocument, XmlDocument replacersDocument)
		{
			XmlElement root = variablesDocument.DocumentElement;
			XmlElement replacersRoot = replacersDocument.DocumentElement;

			for (int i = 0; i < replacersRoot.ChildNodes.Count; i++)
			{
				string code = replacersRoot.ChildNodes[i]["code"].InnerText;
				 
				// The check reads the live document, so a code listed twice in the replacements is
				// added only once.
				if (!ContainsVariable(root, "Replacement", code))
				{
					XmlAttribute typeAttribute = variablesDocument.CreateAttribute("type");
					typeAttribute.Value = "Replacement";
					XmlNode newNode = variablesDocument.CreateElement("variable");
					newNode.Attributes.Append(typeAttribute);
					newNode.InnerText = code;

					root.AppendChild(newNode);
				}
			}

			return variablesDocument;
		}

		private XmlDocument AddGraphics(XmlDocument variablesDocument, XmlDocument graphicsDocument)
		{
			XmlElement root = variablesDocument.DocumentElement;
			XmlElement graphicsRoot = graphicsDocument.DocumentElement;

			for (int i = 0; i < graphicsRoot.ChildNodes.Count; i++)
			{
				string code = graphicsRoot.ChildNodes[i]["name"].InnerText;

				if (!ContainsVariable(root, "InlineGraphic", code))
				{
					XmlAttribute typeAttribute = variablesDocument.CreateAttribute("type");
					typeAttribute.Value = "InlineGraphic";
					XmlNode newNode = variablesDocument.CreateElement("variable");
					newNode.Attributes.Append(typeAttribute);
					newNode.InnerText = code;

					root.AppendChild(newNode);
				}
			}

			return variablesDocument;
		}

		private bool ContainsVariable(XmlElement element, string type, string value)
		{
			// The // path searches the whole document, not just the element passed in.
			string selector = $"//variable[@type = '{type}' and text() = {ToXPathLiteral(value)}]";
			return element.SelectNodes(selector).Count > 0;
		}

		/// <summary>
		/// Quotes a string for XPath. A value with no single quote goes in single quotes, and one
		/// with single but no double quotes goes in double quotes. Otherwise concat is used.
		/// Example: a'b"c becomes concat('a',"'",'b"c').
		/// </summary>
		private static string ToXPathLiteral(string value)
		{
			if (value == null || !value.Contains("'"))
			{
				return $"'{value}'";
			}

			if (!value.Contains("\""))
			{
				return $"\"{value}\"";
			}

			return "concat('" + value.Replace("'", "',\"'\",'") + "')";
		}
		#endregion
	}
}
