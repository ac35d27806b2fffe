namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// Extensions of the family files, without the dot (callers write "." + X).
	/// </summary>
	internal static class AllConstants
	{
		/// <summary>
		/// The older family file: it opens, and is saved under a new name.
		/// </summary>
		internal const string FamilyFileExtension = "family";

		/// <summary>
		/// The family file protected by a password (the encrypted file of the file dialogs).
		/// </summary>
		internal const string FamilyXFileExtension = "eftb";

		/// <summary>
		/// The extension that needs a password on save.
		/// </summary>
		internal const string WebsiteFileExtension = FamilyXFileExtension;

		/// <summary>
		/// The family file without a password (the package Save writes).
		/// </summary>
		internal const string ZipFileExtension = "ftb";
	}
}
