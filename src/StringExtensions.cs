using System;
using System.Globalization;

namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// Conversions of strings read from a family file.
	/// </summary>
	internal static class StringExtensions
	{
		/// <summary>
		/// Converts the text to T with the invariant culture (a file version "1.5" reads as 1.5 everywhere).
		/// </summary>
		internal static T To<T>(this string value)
		{
			return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Whether the path is a web address rather than a file stored with the family.
		/// </summary>
		internal static bool IsWebPage(this string path)
		{
			return !string.IsNullOrEmpty(path) && InternetHelper.IsValidLink(path);
		}
	}
}
