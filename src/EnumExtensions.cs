/*
 * Fetches the localized text for an enum value, using its member name as the resource key.
 */
using System;
using System.Runtime.CompilerServices;

namespace Telvozo.MyFamilyTree
{
	public static class EnumExtensions
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string LocalizedValue(this Enum source)
        {
            return Telvozo.MyFamilyTreeLocalization.LocalizationManager.ResourceManager.GetString(source.ToString());
        }
	}
}
