/*
 * Base for the variables converters, binding BaseConverter to VariablesPack. Each constructor
 * forwards either the previous converter or the original pack to the base.
 */
#region Using Statements
using UnityEngine;
#endregion

namespace CardCreator.Logic
{
	public abstract class BaseVariablesConverter : BaseConverter<VariablesPack>
	{
		#region Constructor

		public BaseVariablesConverter(IConverter<VariablesPack> previousConverter) : base(previousConverter)
		{

		}

		public BaseVariablesConverter(VariablesPack originalFile) : base(originalFile)
		{

		}

		#endregion
	}
}
