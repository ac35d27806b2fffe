/*
 * Static helpers that turn nullable dates into display text, year bounds or a decade.
 */
using System;
using System.Linq;

namespace Telvozo.MyFamilyTree
{
    public static class DateTimeHelper
    {
        public static string DateToString(DateTime? date)
        {
            return date.HasValue ? date.Value.ToShortDateString() : string.Empty;
        }

        /// <summary>
        /// Null entries are skipped; with no non-null entry Min throws InvalidOperationException,
        /// as does Max below.
        /// </summary>
        public static int GetMinYear(params DateTime?[] dates)
        {
            return dates.Where(date => date.HasValue).Select(date => date.Value.Year).Min();
        }

        public static int GetMaxYear(params DateTime?[] dates)
        {
            return dates.Where(date => date.HasValue).Select(date => date.Value.Year).Max();
        }

        /// <summary>
        /// Year 1987 gives 198.7, truncated to 198, so 1980.
        /// </summary>
        public static int GetDecade(DateTime? date)
        {
            return (int)(Math.Truncate(date.Value.Year / 10.0)*10);
        }
    }
}
