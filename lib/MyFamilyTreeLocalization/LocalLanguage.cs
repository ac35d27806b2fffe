namespace MyFamilyTreeLocalization.Language
{
	/// <summary>
	/// Names and fixed values of the family file's properties (DataCollection).
	/// </summary>
	public static class LocalLanguage
	{
		public const string AUTHORS = "Author";
		public const string FAMILY_ID = "FamilyId";
		public const string FAMILY_PROPERTIES = "FamilyProperties";
		public const string FILE_PROPERTIES = "FileProperties";
		public const string FULLY_QUALIFIED_FILE_NAME = "FullyQualifiedFileName";
		public const string IS_PROTECTED = "IsProtected";

		/// <summary>Password of a family that is not protected.</summary>
		public const string EMPTY = "";

		/// <summary>Text appended to a password before it is hashed.</summary>
		public const string PASSWORD_HASH_PEPPER = "PASSWORD_HASH_PEPPER";

		/// <summary>Format of each hash byte: two hexadecimal digits, which the family id is read from.</summary>
		public const string YYYY_MM_DD = "x2";
	}
}
