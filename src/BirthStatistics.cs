/*
 * Builds the birth statistics from the shared Data.Instance.People collection. Three properties
 * turn births into name and count pairs by decade, calendar month or star sign. Four properties
 * return people who are not private, have one gender and have a birth date usable in statistics,
 * sorted by birth start date in ascending or descending order. Each getter returns a deferred LINQ
 * query, so the collection is read again every time the result is enumerated, not when the getter
 * is called.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Represents calculations concerning the gathering of information on births among members of the family tree, mostly to aid in the construction of graphs.
    /// </summary>
    public class BirthStatistics
    {
        /// <summary>
        /// Counts the number of births occurring within each decade.
        /// </summary>
        internal static IEnumerable<NameCount> BirthsByDecade
        {
            get
            {
                // People with no birth decade are dropped, groups are sorted by decade value, and
                // each group's key is formatted with the current culture. For example, a decade
                // holding three dated births yields one entry with Count 3.
                return Data.Instance.People
                    .Where(p => p.Birth.FactDate.Decade != null)
                    .GroupBy(p => p.Birth.FactDate.Decade.Value)
                    .OrderBy(g => g.Key)
                    .Select(g => new NameCount()
                    {
                        Name = g.Key.ToString(CultureInfo.CurrentCulture),
                        Count = g.Count()
                    });
            }
        }

        /// <summary>
        /// Counts the number of births occurring within each calendar month.
        /// </summary>
        internal static IEnumerable<NameCount> BirthsByMonth
        {
            get
            {
                // The month key is text, so sorting builds a date string of the form "1/" + month
                // + "/1" and parses it with the current culture to get the month number. This puts
                // groups in calendar order rather than alphabetical order, and DateTime.Parse
                // throws during enumeration if the culture cannot read that string.
                return Data.Instance.People
                    .Where(p => p.Birth.FactDate.Month != null)
                    .GroupBy(p => p.Birth.FactDate.Month)
                    .OrderBy(g => DateTime.Parse("1/" + g.Key + "/1", CultureInfo.CurrentCulture, DateTimeStyles.None).Month)
                    .Select(g => new NameCount()
                    {
                        Name = g.Key,
                        Count = g.Count()
                    });
            }
        }

        /// <summary>
        /// Counts the number of births occurring under each unique star sign.
        /// </summary>
        internal static IEnumerable<NameCount> StarSignCount
        {
            get
            {
                // Births whose date spans more than one month are left out. Groups are not sorted,
                // so they appear in the order their star sign is first met.
                return Data.Instance.People
                    .Where(p => !p.Birth.FactDate.SpansMoreThanOneMonth)
                    .GroupBy(p => p.StarSign)
                    .Select(g => new NameCount()
                    {
                        Name = g.Key,
                        Count = g.Count()
                    });
            }
        }

        internal static IOrderedEnumerable<Person> EarliestMaleBirth
        {
            get
            {
                // The Where filters run before the sort key reads StartDate.Value, so only dates
                // that pass CanUseInStatistics are ordered.
                return Data.Instance.People
                    .Where(p => p.Privacy.IsPrivate == false)
                    .Where(p => p.Biology.Gender == Gender.Male)
                    .Where(p => p.Birth.FactDate.CanUseInStatistics)
                    .OrderBy(p => p.Birth.FactDate.StartDate.Value);
            }
        }

        internal static IOrderedEnumerable<Person> EarliestFemaleBirth
        {
            get
            {
                // Same filters as the male query, but for women, with the oldest birth first.
                return Data.Instance.People
                    .Where(p => p.Privacy.IsPrivate == false)
                    .Where(p => p.Biology.Gender == Gender.Female)
                    .Where(p => p.Birth.FactDate.CanUseInStatistics)
                    .OrderBy(p => p.Birth.FactDate.StartDate.Value);
            }
        }

        internal static IOrderedEnumerable<Person> MostRecentMaleBirth
        {
            get
            {
                // Same filters as EarliestMaleBirth, but sorted newest first.
                return Data.Instance.People
                    .Where(p => p.Privacy.IsPrivate == false)
                    .Where(p => p.Biology.Gender == Gender.Male)
                    .Where(p => p.Birth.FactDate.CanUseInStatistics)
                    .OrderByDescending(p => p.Birth.FactDate.StartDate.Value);
            }
        }

        internal static IOrderedEnumerable<Person> MostRecentFemaleBirth
        {
            get
            {
                // Same filters as EarliestFemaleBirth, but sorted newest first.
                return Data.Instance.People
                    .Where(p => p.Privacy.IsPrivate == false)
                    .Where(p => p.Biology.Gender == Gender.Female)
                    .Where(p => p.Birth.FactDate.CanUseInStatistics)
                    .OrderByDescending(p => p.Birth.FactDate.StartDate.Value);
            }
        }

    }
}
