using System.Collections.Generic;

namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// String helpers of the GEDCOM export.
	/// </summary>
	internal static class GedcomStringExtensions
	{
		/// <summary>
		/// Splits the text into parts of at most partLength characters for CONC lines. Each cut is
		/// moved back to a place between two non-space characters, because readers may drop spaces
		/// at the ends of a line; a stretch with no such place is cut at partLength. An empty text
		/// gives one empty part.
		/// </summary>
		internal static IEnumerable<string> SplitInPartsNotBreakingAtSpace(this string text, int partLength)
		{
			int start = 0;
			while (text.Length - start > partLength)
			{
				int cut = start + partLength;
				while (cut > start && (text[cut] == ' ' || text[cut - 1] == ' '))
				{
					cut--;
				}
				if (cut == start)
				{
					cut = start + partLength;
				}
				yield return text.Substring(start, cut - start);
				start = cut;
			}
			yield return text.Substring(start);
		}
	}
}
