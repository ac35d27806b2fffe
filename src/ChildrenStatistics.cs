/*
 * Builds statistics about children and about parents' age at their first child, all from the
 * shared Data.Instance.People collection. Each property returns a deferred LINQ query, so it runs
 * again against the current people list every time it is enumerated. The two Get methods count
 * matches at once instead. Only the per-person rankings drop people whose Privacy.IsPrivate is
 * set; the grouped and counted figures include everyone.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Telvozo.MyFamilyTree
{
    public class ChildrenStatistics
    {
        #region IEnumerables

        internal static IEnumerable<NameCount> ChildrenPerFamily
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get
            {
                // Groups people with at least one child by how many children they have, keyed
                // ascending. Count is the group size halved with integer division: four people
                // with 2 children give Name "2", Count 2, and three people give Count 1.
                return Data.Instance.People
                    .Where(p => p.Children.Count > 0)
                    .GroupBy(p => p.Children.Count())
                    .OrderBy(g => g.Key)
                    .Select(g => new NameCount() { Name = g.Key.ToString(CultureInfo.CurrentCulture), Count = g.Count() / 2 });
            }
        }

        internal static IOrderedEnumerable<Person> YoungestMaleParent
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get
            {
                // Non-private men with a known age at first child, ascending, so the first element
                // is the youngest; OrderBy is stable, so ties keep list order. The result is empty
                // if nobody qualifies.
                return Data.Instance.People
                    .Where(p => p.Privacy.IsPrivate == false)
                    .Where(p => p.Biology.Gender == Gender.Male)
                    .Where(p => p.AgeAtFirstChild != null)
                    .OrderBy(p => p.AgeAtFirstChild.Value);
            }
        }

        internal static IOrderedEnumerable<Person> YoungestFemaleParent
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get
            {
                return Data.Instance.People
                    .Where(p => p.Privacy.IsPrivate == false)
                    .Where(p => p.Biology.Gender == Gender.Female)
                    .Where(p => p.AgeAtFirstChild != null)
                    .OrderBy(p => p.AgeAtFirstChild.Value);
            }
        }

        internal static IOrderedEnumerable<Person> OldestMaleParent
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get
            {
                // Same filter as the youngest-father query, but descending, so the first element
                // has the highest age at first child.
                return Data.Instance.People
                    .Where(p => p.Privacy.IsPrivate == false)
                    .Where(p => p.Biology.Gender == Gender.Male)
                    .Where(p => p.AgeAtFirstChild != null)
                    .OrderByDescending(p => p.AgeAtFirstChild.Value);
            }
        }

        internal static IOrderedEnumerable<Person> OldestFemaleParent
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get
            {
                return Data.Instance.People
                    .Where(p => p.Privacy.IsPrivate == false)
                    .Where(p => p.Biology.Gender == Gender.Female)
                    .Where(p => p.AgeAtFirstChild != null)
                    .OrderByDescending(p => p.AgeAtFirstChild.Value);
            }
        }

        internal static IOrderedEnumerable<Person> MotherWithMostChildren
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get
            {
                // People with no children are dropped, and the rest are sorted by child count,
                // largest first.
                return Data.Instance.People
                    .Where(p => p.Privacy.IsPrivate == false)
                    .Where(p => p.Biology.Gender == Gender.Female)
                    .Where(p => p.Children.Count > 0)
                    .OrderByDescending(p => p.Children.Count);
            }
        }

        internal static IOrderedEnumerable<Person> FatherWithMostChildren
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get
            {
                return Data.Instance.People
                    .Where(p => p.Privacy.IsPrivate == false)
                    .Where(p => p.Biology.Gender == Gender.Male)
                    .Where(p => p.Children.Count > 0)
                    .OrderByDescending(p => p.Children.Count);
            }
        }

        internal static IEnumerable<NameCount> ParentsAge
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get
            {
                // Histogram of age at first child across all genders, private people included,
                // with keys ascending and labels formatted in the current culture.
                return Data.Instance.People
                    .Where(p => p.AgeAtFirstChild != null)
                    .GroupBy(p => p.AgeAtFirstChild.Value)
                    .OrderBy(g => g.Key)
                    .Select(g => new NameCount() { Name = g.Key.ToString(CultureInfo.CurrentCulture), Count = g.Count() });
            }
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static double GetAgeWhenParents(Gender gender, double min, double max)
        {
            // Counts people of the given gender whose age at first child lies in the half-open
            // range [min, max). An age of exactly 30 falls only in 30–40, not in 20–30, so
            // adjacent ranges never count anyone twice. The HasValue filter runs first, so the
            // GetValueOrDefault checks never see a missing age.
            return Data.Instance.People
                .Where(person => person.Biology.Gender == gender)
                .Where(person => person.AgeAtFirstChild.HasValue)
                .Where(person => person.AgeAtFirstChild.GetValueOrDefault() >= min)
                .Where(person => person.AgeAtFirstChild.GetValueOrDefault() < max)
                .Count();
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static double GetChildrenCount(int x, bool greaterthan)
        {
            // When greaterthan is true the test is inclusive (at least x), so with x = 3 a person
            // with exactly 3 children is counted in both modes.
            if (greaterthan)
            {
                return Data.Instance.People
                    .Where(person => person.Children.Count >= x)
                    .Count();
            }

            return Data.Instance.People
                .Where(person => person.Children.Count == x)
                .Count();
        }
        #endregion
    }
}
