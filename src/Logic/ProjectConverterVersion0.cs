/*
 * Project converter for version 0. ConvertFromPreviousFile hands back the same ZipFile it
 * receives, with no entries changed and nothing saved.
 */
#region Using Statements
using Ionic.Zip;
#endregion

namespace CardCreator.Logic
{
	public class ProjectConverterVersion0 : BaseProjectConverter
	{
		#region Constructor

		public ProjectConverterVersion0(IConverter<ZipFile> previousConverter) : base(previousConverter)
		{

		}

		public ProjectConverterVersion0(ZipFile originalFile) : base(originalFile)
		{

		}

		#endregion

		#region Methods

		protected override ZipFile ConvertFromPreviousFile(ZipFile previousFormat)
		{
			// No changes since previous version was 0
			return previousFormat;
		}

		#endregion
	}
}
