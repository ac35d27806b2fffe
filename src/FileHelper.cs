using System.IO;

namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// File moves used when merged media files are brought into the family's data folder
	/// </summary>
	internal static class FileHelper
	{
		public static void MoveFile(string sourceFileName, string destFileName, bool overwrite)
		{
			if (overwrite && File.Exists(destFileName))
			{
				File.Delete(destFileName);
			}

			File.Move(sourceFileName, destFileName);
		}
	}

	/// <summary>
	/// A person of fiction; the model has none, so CleanUpStories finds none of this kind
	/// </summary>
	internal sealed class FictionPerson
	{
	}
}
