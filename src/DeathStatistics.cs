/*
 * Computes death and living-status statistics over every person in the shared Data.Instance.People
 * collection. Each property runs a new LINQ query when it is read, so nothing is cached and the
 * results reflect the data at that moment. The sequence properties are lazy, so filtering,
 * grouping and sorting happen only when the caller enumerates them. The counts split people by the
 * IsLiving flag, some of them also by gender.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Telvozo.MyFamilyTree
{
    public class DeathStatistics
    {
        /// <summary>
        /// Only people whose death decade is known are grouped. Groups are sorted by the decade key
        /// before the key is turned into a culture-formatted label, so the order follows the key
        /// rather than the label text.
        /// </summary>
        internal static IEnumerable<NameCount>  DeathsByDecade
        {
            get
            {
                return  Data.Instance.People.Where(p => p.Death.FactDate.Decade.HasValue)
                                            .GroupBy(p => p.Death.FactDate.Decade.Value)
                                            .OrderBy(g => g.Key)
                                            .Select(g => new NameCount() { Name = g.Key.ToString(CultureInfo.CurrentCulture), Count = g.Count() });
            }
        }

        /// <summary>
        /// Month keys are text, so each key is parsed as a date to get calendar order. For example,
        /// the key March becomes "2000 March 1", which gives month 3. A key the current culture
        /// cannot parse makes DateTime.Parse throw FormatException during enumeration.
        /// </summary>
        internal static IEnumerable<NameCount>  DeathsByMonth
        {
            get
            {
                return  Data.Instance.People.Where(p => p.Death.FactDate.Month != null)
                                            .GroupBy(p => p.Death.FactDate.Month)
                                            .OrderBy(g => DateTime.Parse("2000 " + g.Key + " 1", CultureInfo.CurrentCulture, DateTimeStyles.None).Month)
                                            .Select(g => new NameCount() { Name = g.Key, Count = g.Count() });
            }
        }

        /// <summary>
        /// Private people are excluded, and only deaths whose date reports CanUseInStatistics are
        /// kept. The rest are sorted by start date with the newest first, so the first element is
        /// the latest usable death.
        /// </summary>
        internal static IOrderedEnumerable<Person>  MostRecentMaleDeath
        {
            get
            {
                return  Data.Instance.People.Where      (p => p.Privacy.IsPrivate   == false)
                                            .Where      (p => p.Biology.Gender      == Gender.Male)
                                            .Where      (p => p.Death.FactDate.CanUseInStatistics)
                                            .OrderByDescending(p => p.Death.FactDate.StartDate.Value);
            }
        }

        internal static IOrderedEnumerable<Person>  MostRecentFemaleDeath
        {
            get
            {
                return  Data.Instance.People.Where      (p => p.Privacy.IsPrivate   == false)
                                            .Where      (p => p.Biology.Gender      == Gender.Female)
                                            .Where      (p => p.Death.FactDate.CanUseInStatistics)
                                            .OrderByDescending(p => p.Death.FactDate.StartDate.Value);
            }
        }

        /// <summary>
        /// This uses the same filters as the most-recent queries but sorts in ascending order, so
        /// the first element is the oldest usable death.
        /// </summary>
        internal static IOrderedEnumerable<Person>  EarliestFemaleDeath
        {
            get
            {
                return  Data.Instance.People.Where      (p => p.Privacy.IsPrivate   == false)
                                            .Where      (p => p.Biology.Gender      == Gender.Female)
                                            .Where      (p => p.Death.FactDate.CanUseInStatistics)
                                            .OrderBy    (p => p.Death.FactDate.StartDate.Value);
            }
        }

        internal static IOrderedEnumerable<Person>  EarliestMaleDeath
        {
            get
            {
                return  Data.Instance.People.Where      (p => p.Privacy.IsPrivate   == false)
                                            .Where      (p => p.Biology.Gender      == Gender.Male)
                                            .Where      (p => p.Death.FactDate.CanUseInStatistics)
                                            .OrderBy    (p => p.Death.FactDate.StartDate.Value);
            }
        }

        /// <summary>
        /// The per-gender counts use IsLiving and its negation, so for each gender the living and
        /// deceased counts add up to that gender's total. People whose gender is neither Male nor
        /// Female are counted in none of these four.
        /// </summary>
        internal static int LivingMales
        {
            get
            {
                return  Data.Instance.People.Where(p => p.IsLiving && p.Biology.Gender == Gender.Male).Count();
            }
        }

        internal static int LivingFemales
        {
            get
            {
                return  Data.Instance.People.Where(p => p.IsLiving && p.Biology.Gender == Gender.Female).Count();
            }
        }

        internal static int DeceasedMales
        {
            get
            {
                return  Data.Instance.People.Where(p => !p.IsLiving && p.Biology.Gender == Gender.Male).Count();
            }
        }

        internal static int DeceasedFemales
        {
            get
            {
                return  Data.Instance.People.Where(p => !p.IsLiving && p.Biology.Gender == Gender.Female).Count();
            }
        }

        /// <summary>
        /// LivingCount and DeceasedCount split the whole collection with no gender filter, so
        /// together they equal the number of people.
        /// </summary>
        internal static int LivingCount
        {
            get
            {
                return  Data.Instance.People.Count(p => p.IsLiving);
            }
        }

        internal static int DeceasedCount
        {
            get
            {
                return  Data.Instance.People.Count(p => !p.IsLiving);
            }
        }
    }
}
