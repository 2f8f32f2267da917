/*
 * Rewrites the XML info file stored inside a project zip archive. ModifyInfoFile extracts the info
 * entry into a temporary directory through UnzipInfoFile and loads it. It then runs each supplied
 * transformation on the same XmlDocument in the order given, writes the result back over the
 * extracted file, swaps the archive entry for it and saves the archive. The temporary directory is
 * removed in the finally block whether or not any step throws.
 */
#region Using Statements
using System;
using System.IO;
using System.Xml;
using CardCreator.Serialization;
using Ionic.Zip;
#endregion

namespace CardCreator.Logic
{
	public abstract class BaseProjectConverter : BaseConverter<ZipFile>
	{
		#region Constructor

		public BaseProjectConverter(IConverter<ZipFile> previousConverter) : base(previousConverter)
		{

		}

		public BaseProjectConverter(ZipFile originalFile) : base(originalFile)
		{

		}

		#endregion

		#region ProjectModification

		protected static void ModifyInfoFile(ZipFile project, params Action<XmlDocument>[] infoFileTransformations)
		{
			DirectoryInfo tempDir = GetTemporaryDirectory();

			try
			{
				// Extract info file to temp dir
				FileInfo infoFile = UnzipInfoFile(project, tempDir);

				// Use Xml functions to make changes
				XmlDocument infoDocument = new XmlDocument();
				using (FileStream stream = File.Open(infoFile.FullName, FileMode.Open))
				{
					infoDocument.Load(stream);

					for (int i = 0; i < infoFileTransformations.Length; i++)
					{
						infoFileTransformations[i].Invoke(infoDocument);
					}
				}
				// The read stream is closed before File.Create truncates and rewrites the same
				// path.
				using (FileStream stream = File.Create(infoFile.FullName))
				{
					// Save file back to temp dir
					infoDocument.Save(stream);
				}

				// Replace info file in temp project with this one
				project.RemoveEntry(infoFile.Name);
				// An empty archive directory path puts the replacement at the archive root, which
				// is where UnzipInfoFile looks for it.
				project.AddFile(infoFile.FullName, "");

				project.Save();
			}
			catch (Exception e)
			{
				throw e;
			}
			finally
			{
				// Delete temp dir
				Directory.Delete(tempDir.FullName, true);
			}
		}

		private static FileInfo UnzipInfoFile(ZipFile previousProject, DirectoryInfo tempDir)
		{
			string infoFileName = $"{ProjectSerializerXML.InfoFileName}.{ProjectSerializerXML.InfoFileExtension}";
			string infoFilePath = $"{tempDir.FullName}{(Path.DirectorySeparatorChar)}{ProjectSerializerXML.InfoFileName}.{ProjectSerializerXML.InfoFileExtension}";

			var entryEnumerator = previousProject.Entries.GetEnumerator();

			bool foundFile = false;
			while (!foundFile && entryEnumerator.MoveNext())
			{
				// The match is against the entry's full name in the archive, so only a root-level
				// info entry is found, and the loop stops at the first match.
				if(entryEnumerator.Current.FileName == infoFileName)
				{
					entryEnumerator.Current.Extract(tempDir.FullName, ExtractExistingFileAction.OverwriteSilently);
					foundFile = true;
				}
			}

			return new FileInfo(infoFilePath);
		}
		#endregion
	}
}
