/*
 * Groups the variables, replacements and graphics XML documents that the variables converters read
 * and rewrite as one unit. The fields are public, so converters can reassign VariablesDocument.
 */
#region Using Statements
using System.Xml;
#endregion

namespace CardCreator.Logic
{
	public class VariablesPack
	{
		#region Props
		public XmlDocument VariablesDocument;
		public XmlDocument ReplacementsDocument;
		public XmlDocument GraphicsDocument;
		#endregion

		public VariablesPack(XmlDocument variablesDocument, XmlDocument replacementsDocument, XmlDocument graphicsDocument)
		{
			VariablesDocument = variablesDocument;
			ReplacementsDocument = replacementsDocument;
			GraphicsDocument = graphicsDocument;
		}
	}
}
