/*
 * Variables converter for version 0 that hands back the same VariablesPack it receives, without
 * touching any of its three documents.
 */
namespace CardCreator.Logic
{
	public class VariablesConverterVersion0 : BaseVariablesConverter
	{
		#region Constructors

		public VariablesConverterVersion0(IConverter<VariablesPack> previousConverter) : base(previousConverter)
		{

		}

		public VariablesConverterVersion0(VariablesPack originalFile) : base(originalFile)
		{

		}

		#endregion

		#region Methods

		protected override VariablesPack ConvertFromPreviousFile(VariablesPack previousFormat)
		{
			// No changes since version 0 since old files can't exist
			return previousFormat;
		}

		#endregion
	}
}
