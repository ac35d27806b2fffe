/*
 * Computes age statistics over the shared Data.Instance.People collection. Six properties build
 * queries over people who are not private and have a known age, split by gender and sometimes by
 * living status, sorted oldest first or youngest first. Two methods count people whose age lies in
 * an inclusive range. The queries are deferred, so filtering and sorting run only when a result is
 * enumerated, against the collection as it is then.
 */
using System;
using System.Linq;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Holds no instance state, and every member reads the same global data.
    /// </summary>
    public class AgeStatistics
    {
        #region static functions

        /// <summary>
        /// People with a null Age are filtered out before sorting, so the sort never sees a missing
        /// age. OrderByDescending is stable, so people of equal age keep their collection order.
        /// </summary>
        internal static IOrderedEnumerable<Person> OldestEverMale
        {
            get
            {
                return Data.Instance.People.Where(p => !p.Privacy.IsPrivate)
                                           .Where(p => p.Biology.Gender == Gender.Male)
                                           .Where(p => p.Age.HasValue)
                                           .OrderByDescending(p => p.Age);
            }
        }

        internal static IOrderedEnumerable<Person> OldestEverFemale
        {
            get
            {
                return Data.Instance.People.Where(p => !p.Privacy.IsPrivate)
                                           .Where(p => p.Biology.Gender == Gender.Female)
                                           .Where(p => p.Age.HasValue)
                                           .OrderByDescending(p => p.Age);
            }
        }

        /// <summary>
        /// This is OldestEverMale with an extra IsLiving filter, so deceased people are left out
        /// before ordering.
        /// </summary>
        internal static IOrderedEnumerable<Person> OldestLivingMale
        {
            get
            {
                return Data.Instance.People.Where(p => !p.Privacy.IsPrivate)
                                           .Where(p => p.Biology.Gender == Gender.Male)
                                           .Where(p => p.IsLiving)
                                           .Where(p => p.Age.HasValue)
                                           .OrderByDescending(p => p.Age);
            }
        }

        internal static IOrderedEnumerable<Person> OldestLivingFemale
        {
            get
            {
                return Data.Instance.People.Where(p => !p.Privacy.IsPrivate)
                                           .Where(p => p.Biology.Gender == Gender.Female)
                                           .Where(p => p.IsLiving)
                                           .Where(p => p.Age.HasValue)
                                           .OrderByDescending(p => p.Age);
            }
        }

        /// <summary>
        /// The order is ascending, so ages 3, 40 and 12 come back as 3, 12, 40, and the first
        /// element is the youngest known living male.
        /// </summary>
        internal static IOrderedEnumerable<Person> YoungestLivingMale
        {
            get
            {
                return Data.Instance.People.Where(p => !p.Privacy.IsPrivate)
                                           .Where(p => p.Biology.Gender == Gender.Male)
                                           .Where(p => p.IsLiving)
                                           .Where(p => p.Age.HasValue)
                                           .OrderBy(p => p.Age);
            }
        }

        internal static IOrderedEnumerable<Person> YoungestLivingFemale
        {
            get
            {
                return Data.Instance.People.Where(p => !p.Privacy.IsPrivate)
                                           .Where(p => p.Biology.Gender == Gender.Female)
                                           .Where(p => p.IsLiving)
                                           .Where(p => p.Age.HasValue)
                                           .OrderBy(p => p.Age);
            }
        }

        /// <summary>
        /// Counts living people whose known age lies between min and max inclusive. For example,
        /// min 0 and max 17 counts ages 0 through 17. Unlike the properties, this does not skip
        /// private people. If min is greater than max, the result is 0.
        /// </summary>
        internal static double GetAge(double min, double max)
        {
            return Data.Instance.People.Where(person => person.IsLiving)
                                       .Where(person => person.Age.HasValue && person.Age >= min)
                                       .Where(person => person.Age.HasValue && person.Age <= max)
                                       .Count();
        }

        /// <summary>
        /// Counts deceased people of the given gender whose age falls in the inclusive range,
        /// private people included. The integer count is returned as a double.
        /// </summary>
        internal static double GetLifeExpectancy(Gender gender, double min, double max)
        {
            return Data.Instance.People.Where(person => !person.IsLiving && person.Biology.Gender == gender)
                                       .Where(person =>
                                       {
                                           // A person without a recorded age fails the first
                                           // HasValue test, so unknown ages are never counted in
                                           // any range.
                                           if (person.Age.HasValue && person.Age >= min && person.Age.HasValue && person.Age <= max)
                                           {
                                               return true;
                                           }
                                           return false;
                                       })
                                       .Count();
        }

        #endregion static functions
    }
}
