using Telvozo.MyFamilyTreeLocalization;

namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// Helpers for the display of a <see cref="CustomDate"/>.
	/// </summary>
	public static class CustomDateHelper
	{
		/// <summary>
		/// The mark in a date format where the descriptor's text goes.
		/// </summary>
		public const string PrefixFormatSpecifier = "{P}";

		/// <summary>
		/// Puts the localized text of a single-date descriptor (none for None) in place of the
		/// prefix mark of the format.
		/// </summary>
		public static string ReplacePrefixFormatSpecifier(string descriptor, string format)
		{
			string prefix = descriptor == SingleDateDescriptor.None.ToString()
				? string.Empty
				: LocalizationManager.ResourceManager.GetString(descriptor) ?? descriptor;
			return (format ?? string.Empty).Replace(PrefixFormatSpecifier, prefix);
		}
	}
}
