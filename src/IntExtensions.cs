/*
 * Builds an ordinal string: cultures whose name starts with "ra" get ST, ND, RD or TH suffixes,
 * and all others get the number followed by a period.
 */
using Telvozo.MyFamilyTreeLocalization;
using System.Runtime.CompilerServices;

namespace Telvozo.MyFamilyTree
{
	public static class IntExtensions
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string Ordinal(this int number)
		{
			if (!LocalizationManager.CurrentUICulture.Name.StartsWith("ra"))
				return number.ToString() + ".";

			string ret = number.ToString();

			// Only the last two digits choose the suffix, and 11 to 13 take TH, so 112 gives 112TH
			// while 102 gives 102ND.
			number %= 100;

			if (number >= 11 && number <= 13)
			{
				ret += "TH";
				return ret;
			}

			int numMod = number % 10;

			switch (numMod)
			{
				case 1:
					ret += "ST";
					return ret;
				case 2:
					ret += "ND";
					return ret;
				case 3:
					ret += "RD";
					return ret;
			}

			// Everything else is TH
			ret += "TH";
			return ret;
		}
	}
}
