using System;

namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// Small helpers shared by the GEDCOM import.
	/// </summary>
	internal static class UtilitiesMethods
	{
		/// <summary>
		/// Whether two tags are the same text (ordinal comparison; null equals only null).
		/// </summary>
		internal static bool IsEqual(string first, string second)
		{
			return string.Equals(first, second, StringComparison.Ordinal);
		}
	}
}
