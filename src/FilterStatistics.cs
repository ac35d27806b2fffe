using System.Linq;
using System.Collections.Generic;
using System;
using Telvozo.MyFamilyTreeLocalization.Properties;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Builds display summaries from Data.Instance.People. Each property holds a deferred query, so
    /// the people are read again whenever a property is enumerated.
    /// </summary>
    public class FilterStatistics
    {
        /// <summary>
        /// Gets the most common surnames.
        /// </summary>
        public IEnumerable<NameCount> Surnames { get; private set; }

        /// <summary>
        /// Gets the number of males and females.
        /// </summary>
        public IEnumerable<NameCount> GenderDistribution { get; private set; }

        /// <summary>
        /// Gets the number of living and deceased individuals.
        /// </summary>
        public IEnumerable<NameCount> LivingDistribution { get; private set; }

        /// <summary>
        /// Gets the number of individuals in each age group, not including individuals with an unknown age group.
        /// </summary>
        public IEnumerable<NameCount> AgeDistribution { get; private set; }

        /// <summary>
        /// Updates the statistics for the current data collection.
        /// </summary>
        internal void UpdateStatistics()
        {
            // Surnames are trimmed before grouping, so "Smith " joins "Smith", though case still
            // differs. Only surnames shared by two or more people appear, at most 15, largest
            // first.
            Surnames = Data.Instance.People.Where(p => !String.IsNullOrWhiteSpace(p.PrimaryName.Surname))
                .GroupBy(p => p.PrimaryName.Surname.Trim()).OrderBy(g => g.Count()).Where(g => g.Count() > 1)
                .OrderByDescending(g => g.Count()).Select(g => new NameCount { Name = g.Key, Count = g.Count() }).Take(15);
            // Any gender other than Male is labelled Female.
            GenderDistribution = Data.Instance.People.GroupBy(p => p.Biology.Gender).Select(g =>
                new NameCount { Name = (g.Key == Telvozo.MyFamilyTree.Gender.Male) ? Resources.Male : Resources.Female, Count = g.Count() });
            LivingDistribution = Data.Instance.People.GroupBy(p => p.IsLiving).Select(g =>
                new NameCount { Name = g.Key ? Resources.Living : Resources.Deceased, Count = g.Count() });
            // Groups follow the AgeGroup enum order.
            AgeDistribution = Data.Instance.People.Where(p => p.AgeGroup != AgeGroup.Unknown).GroupBy(p => p.AgeGroup)
                .OrderBy(g => g.Key).Select(g => new NameCount { Name = g.Key.LocalizedValue(), Count = g.Count() });
        }
    }
}
