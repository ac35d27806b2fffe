/*
 * Builds top-ten frequency lists of female first names, male first names and surnames from
 * Data.Instance.People, leaving out people marked private. Each property runs the same chain:
 * filter, group by the name, sort the groups by size descending, turn each group into a NameCount
 * and keep the first ten. The queries are deferred, so every enumeration reruns them against the
 * current people list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telvozo.MyFamilyTreeLocalization.Properties;

namespace Telvozo.MyFamilyTree
{
    public class NameStatistics
    {

        // Female Names
        internal static IEnumerable<NameCount> FemaleNamesCount
        {
            get
            {
                // First names are grouped exactly as stored, so names that differ only in case or
                // spacing are counted separately. Fewer than ten distinct names simply gives a
                // shorter list.
                return Data.Instance.People
                    .Where(p => !p.Privacy.IsPrivate)
                    .Where(p => p.Biology.Gender == Gender.Female && p.PrimaryName.FirstName != Resources.Unknown)
                    .GroupBy(p => p.PrimaryName.FirstName)
                    .OrderByDescending(g => g.Count())
                    .Select(g => new NameCount() { Name = g.Key, Count = g.Count() })
                    .Take(10);
            }
        }

        // Male Names
        internal static IEnumerable<NameCount> MaleNamesCount
        {
            get
            {
                return Data.Instance.People
                    .Where(p => !p.Privacy.IsPrivate)
                    .Where(p => p.Biology.Gender == Gender.Male && p.PrimaryName.FirstName != Resources.Unknown)
                    .GroupBy(p => p.PrimaryName.FirstName)
                    .OrderByDescending(g => g.Count())
                    .Select(g => new NameCount() { Name = g.Key, Count = g.Count() })
                    .Take(10);
            }
        }

        // Surnames
        internal static IEnumerable<NameCount> SurnamesCount
        {
            get
            {
                // Blank surnames are skipped and the rest are trimmed before grouping, so "Smith"
                // and "Smith " fall into one group with a count of two.
                return Data.Instance.People
                    .Where(p => !p.Privacy.IsPrivate)
                    .Where(p => !String.IsNullOrWhiteSpace(p.PrimaryName.Surname))
                    .GroupBy(p => ((string)p.PrimaryName.Surname).Trim())
                    .OrderByDescending(g => g.Count())
                    .Select(g => new NameCount() { Name = g.Key, Count = g.Count() })
                    .Take(10);
            }
        }

    }

    /// <summary>
    /// Structure used to return count of a name
    /// </summary>
    public struct NameCount
    {
        public string Name { get; set; }
        public int Count { get; set; }
    }
}
