/*
 * Fills the statistics view's panels, charts and bars from the static BirthStatistics,
 * DeathStatistics, MarriageStatistics, NameStatistics and GeneticStatistics sources. Each Load
 * method handles one topic by calling chart builders and Calculate helpers in a fixed order. Each
 * person-panel helper first clears its target panel's Children, then adds one entry through
 * PersonPanel when its source has data, so calling it again replaces the earlier result rather
 * than stacking onto it. PersonPanel receives a formatted headline, the person's first-last name
 * and an extra line of text.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using Telvozo.MyFamilyTreeLocalization.Properties;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Interaction logic for FamilyStatisticsView.xaml
    /// </summary>
    public sealed partial class FamilyStatisticsView : UserControl
    {
        /// <summary>
        /// Fills the death topic: the month and decade charts first, then the living/deceased bars,
        /// then the earliest and most recent death panels.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void LoadDeaths()
        {
            // CreateVerticalStackChart and CreateDecadesChart are called without this, so they are
            // static members that take the target control and a data source.
            CreateVerticalStackChart(this.DeathsByMonth, DeathStatistics.DeathsByMonth);
            CreateDecadesChart(this.DeathsByDecade, DeathStatistics.DeathsByDecade);
            this.CalculateLivingDeceased();
            this.CalculateOldestDeath();
            this.CalculateMostRecentDeath();
        }

        /// <summary>
        /// Fills the three common-name panels (male, female and surname) from NameStatistics, one
        /// CreateNamesCountPanel call each.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void LoadNames()
        {
            this.CreateNamesCountPanel(this.CommonMaleNames, NameStatistics.MaleNamesCount);
            this.CreateNamesCountPanel(this.CommonFemaleNames, NameStatistics.FemaleNamesCount);
            this.CreateNamesCountPanel(this.CommonSurnames, NameStatistics.SurnamesCount);
        }

        /// <summary>
        /// Fills the marriage topic: the decade and month charts first, then five Calculate helpers
        /// for per-person counts, the most married, youngest and oldest at marriage, and age when
        /// married.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void LoadMarriages()
        {
            CreateDecadesChart(this.MarriagesByDecade, MarriageStatistics.MarriagesByDecadeCount);
            CreateVerticalStackChart(this.MarriagesByMonths, MarriageStatistics.MarriagesByMonthCount);
            this.CalculateMarriagesPerPerson();
            this.CalculateMostMarried();
            this.CalculateYoungestWhenMarried();
            this.CalculateOldestWhenMarried();
            this.CalculateAgeWhenMarried();
        }

        /// <summary>
        /// Runs the five children-related Calculate helpers in sequence; none of them takes
        /// arguments, so each reads its own statistics source.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void LoadChildren()
        {
            this.CalculateMostChildren();
            this.CalculateChildrenPerFamily();
            this.CalculateAgeWhenParent();
            this.CalculateYoungestParents();
            this.CalculateOldestParents();
        }

        /// <summary>
        /// Runs the age-related Calculate helpers: the oldest and youngest living people, the
        /// oldest people ever, the age distribution and life expectancy.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void LoadAges()
        {
            this.CalculateOldestLivingPeople();
            this.CalculateYoungestLivingPeople();
            this.CalculateOldestPeopleEver();
            this.CalculateAgeDistribution();
            this.CalculateLifeExpectancy();
        }

        /// <summary>
        /// Builds six distribution charts, each through CreateVerticalStackChart with a matching
        /// GeneticStatistics distribution.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void LoadGenetics()
        {
            CreateVerticalStackChart(this.BloodGroups, GeneticStatistics.BloodGroupDistribution);
            CreateVerticalStackChart(this.HaplogroupY, GeneticStatistics.HaplogroupYDistribution);
            CreateVerticalStackChart(this.HaplogroupM, GeneticStatistics.HaplogroupMDistribution);
            CreateVerticalStackChart(this.EyeColors, GeneticStatistics.EyeColorDistribution);
            CreateVerticalStackChart(this.HairColors, GeneticStatistics.HairColorDistribution);
            CreateVerticalStackChart(this.Genders, GeneticStatistics.GenderDistribution);
        }

        /// <summary>
        /// Shows the first entry of each earliest-birth sequence, one panel for males and one for
        /// females.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CalculateEarliestBirth()
        {
            // Clearing comes before the emptiness check, so a panel whose source is now empty ends
            // up blank instead of keeping an older person.
            this.EarliestMaleBirth.Children.Clear();
            if (BirthStatistics.EarliestMaleBirth.Count() > 0)
            {
                // Count() > 0 guarantees FirstOrDefault returns an element and not the default
                // value, so person can be dereferenced here.
                var person = BirthStatistics.EarliestMaleBirth.FirstOrDefault();
                // StartDate is read with .Value, so the shown person must have a birth start date.
                // ToShortDateString follows the current culture; for example, a start date of 1
                // March 1900 gives "3/1/1900" under en-US, which is inserted into the
                // Statistics_BornOnX format.
                this.PersonPanel(this.EarliestMaleBirth, string.Format(Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_BornOnX, person.Birth.FactDate.StartDate.Value.ToShortDateString()), person.PrimaryName.FirstLast, string.Empty);
            }
            this.EarliestFemaleBirth.Children.Clear();
            if (BirthStatistics.EarliestFemaleBirth.Count() > 0)
            {
                var person = BirthStatistics.EarliestFemaleBirth.FirstOrDefault();
                this.PersonPanel(this.EarliestFemaleBirth, string.Format(Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_BornOnX, person.Birth.FactDate.StartDate.Value.ToShortDateString()), person.PrimaryName.FirstLast, string.Empty);
            }
        }

        /// <summary>
        /// Same clear-then-fill pattern as CalculateEarliestBirth, using the most recent male and
        /// female birth sequences.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CalculateMostRecentBirth()
        {
            this.MostRecentMaleBirth.Children.Clear();
            if (BirthStatistics.MostRecentMaleBirth.Count() > 0)
            {
                var person = BirthStatistics.MostRecentMaleBirth.FirstOrDefault();
                this.PersonPanel(this.MostRecentMaleBirth, string.Format(Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_BornOnX, person.Birth.FactDate.StartDate.Value.ToShortDateString()), person.PrimaryName.FirstLast, string.Empty);
            }
            this.MostRecentFemaleBirth.Children.Clear();
            if (BirthStatistics.MostRecentFemaleBirth.Count() > 0)
            {
                var person = BirthStatistics.MostRecentFemaleBirth.FirstOrDefault();
                this.PersonPanel(this.MostRecentFemaleBirth, string.Format(Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_BornOnX, person.Birth.FactDate.StartDate.Value.ToShortDateString()), person.PrimaryName.FirstLast, string.Empty);
            }
        }

        /// <summary>
        /// Sets the four living/deceased bars. Only the male bars get the Living and Deceased
        /// labels; the female bars pass string.Empty.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CalculateLivingDeceased()
        {
            // Each UpdateBar call takes the group count, a category total, the constant 0.5, a
            // label and a brush. Both living bars use the same LivingCount total, and both
            // deceased bars use DeceasedCount.
            this.LivingMales.UpdateBar(DeathStatistics.LivingMales, DeathStatistics.LivingCount, 0.5, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Living, (System.Windows.Media.Brush)this.FindResource("MaleBrush"));
            this.DeceasedMales.UpdateBar(DeathStatistics.DeceasedMales, DeathStatistics.DeceasedCount, 0.5, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Deceased, (System.Windows.Media.Brush)this.FindResource("MaleBrush"));
            // FindResource looks up the brush by key through the element tree and application
            // resources, and the result is cast to Brush, so "MaleBrush" and "FemaleBrush" must
            // exist as Brush resources.
            this.LivingFemales.UpdateBar(DeathStatistics.LivingFemales, DeathStatistics.LivingCount, 0.5, string.Empty, (System.Windows.Media.Brush)this.FindResource("FemaleBrush"));
            this.DeceasedFemales.UpdateBar(DeathStatistics.DeceasedFemales, DeathStatistics.DeceasedCount, 0.5, string.Empty, (System.Windows.Media.Brush)this.FindResource("FemaleBrush"));
        }

        /// <summary>
        /// Shows the first earliest-death entry for each sex, formatting
        /// Death.FactDate.StartDate.Value into Statistics_DiedOnX, so that start date must be
        /// present.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CalculateOldestDeath()
        {
            this.EarliestMaleDeath.Children.Clear();
            if (DeathStatistics.EarliestMaleDeath.Count() > 0)
            {
                var person = DeathStatistics.EarliestMaleDeath.FirstOrDefault();
                this.PersonPanel(this.EarliestMaleDeath, string.Format(Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_DiedOnX, person.Death.FactDate.StartDate.Value.ToShortDateString()), person.PrimaryName.FirstLast, string.Empty);
            }
            this.EarliestFemaleDeath.Children.Clear();
            if (DeathStatistics.EarliestFemaleDeath.Count() > 0)
            {
                var person = DeathStatistics.EarliestFemaleDeath.FirstOrDefault();
                this.PersonPanel(this.EarliestFemaleDeath, string.Format(Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_DiedOnX, person.Death.FactDate.StartDate.Value.ToShortDateString()), person.PrimaryName.FirstLast, string.Empty);
            }
        }

        /// <summary>
        /// Mirrors CalculateOldestDeath, using the most recent death sequences.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CalculateMostRecentDeath()
        {
            this.MostRecentMaleDeath.Children.Clear();
            if (DeathStatistics.MostRecentMaleDeath.Count() > 0)
            {
                var person = DeathStatistics.MostRecentMaleDeath.FirstOrDefault();
                this.PersonPanel(this.MostRecentMaleDeath, string.Format(Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_DiedOnX, person.Death.FactDate.StartDate.Value.ToShortDateString()), person.PrimaryName.FirstLast, string.Empty);
            }
            this.MostRecentFemaleDeath.Children.Clear();
            if (DeathStatistics.MostRecentFemaleDeath.Count() > 0)
            {
                var person = DeathStatistics.MostRecentFemaleDeath.FirstOrDefault();
                this.PersonPanel(this.MostRecentFemaleDeath, string.Format(Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_DiedOnX, person.Death.FactDate.StartDate.Value.ToShortDateString()), person.PrimaryName.FirstLast, string.Empty);
            }
        }

        /// <summary>
        /// Shows the male and female with the most marriages; the headline number is the count of
        /// the person's Spouses.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CalculateMostMarried()
        {
            this.MostMarriedMale.Children.Clear();
            if (MarriageStatistics.MostMarriedMale.Count() > 0)
            {
                var person = MarriageStatistics.MostMarriedMale.FirstOrDefault();
                // The third PersonPanel argument is SpousesRelationshipText, where the birth and
                // death panels pass string.Empty.
                this.PersonPanel(this.MostMarriedMale, string.Format(Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_MarriedXTimes, person.Spouses.Count()), person.PrimaryName.FirstLast, person.SpousesRelationshipText);
            }

            // The female panel is the field named MostMarriagedFemale, while its data comes from
            // MarriageStatistics.MostMarriedFemale.
            this.MostMarriagedFemale.Children.Clear();
            if (MarriageStatistics.MostMarriedFemale.Count() > 0)
            {
                var person = MarriageStatistics.MostMarriedFemale.FirstOrDefault();
                this.PersonPanel(this.MostMarriagedFemale, string.Format(Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_MarriedXTimes, person.Spouses.Count()), person.PrimaryName.FirstLast, person.SpousesRelationshipText);
            }
        }

        /// <summary>
        /// Shows the person marrying at the highest age for each sex, together with a "to X" line
        /// naming the spouse.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CalculateOldestWhenMarried()
        {
            // Both panels are cleared up front, before either spouse check, so each stays empty
            // when its branch is skipped.
            this.OldestMarriedMale.Children.Clear();
            this.OldestMarriedFemale.Children.Clear();

            var male = MarriageStatistics.OldestMaleWhenMarried.FirstOrDefault();
            // Unlike the other helpers, this branch tests the spouse sequence for null and does
            // not count it. The spouse is taken from the RelationTo of its first element.
            if (MarriageStatistics.SpouseOfOldestMaleWhenMarried != null)
            {
                var spouse = MarriageStatistics.SpouseOfOldestMaleWhenMarried.FirstOrDefault().RelationTo;
                // A private spouse is shown as the PrivateRecord text inside Statistics_ToX, so
                // their name never reaches the panel. The headline formats AgeAtFirstMarriage into
                // Statistics_MarriedAtXYears.
                var spouseText = spouse.Privacy.IsPrivate ? string.Format(Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_ToX, Telvozo.MyFamilyTreeLocalization.Properties.Resources.PrivateRecord) : string.Format(Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_ToX, spouse.PrimaryName.FirstLast);
                this.PersonPanel(this.OldestMarriedMale, string.Format(Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_MarriedAtXYears, male.AgeAtFirstMarriage), male.PrimaryName.FirstLast, spouseText);
            }

            // The female branch repeats the male logic, using the female sequences and the
            // OldestMarriedFemale panel.
            var female = MarriageStatistics.OldestFemaleWhenMarried.FirstOrDefault();
            if (MarriageStatistics.SpouseOfOldestFemaleWhenMarried != null)
            {
                var spouse = MarriageStatistics.SpouseOfOldestFemaleWhenMarried.FirstOrDefault().RelationTo;
                var spouseText = spouse.Privacy.IsPrivate ? string.Format(Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_ToX, Telvozo.MyFamilyTreeLocalization.Properties.Resources.PrivateRecord) : string.Format(Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_ToX, spouse.PrimaryName.FirstLast);
                this.PersonPanel(this.OldestMarriedFemale, string.Format(Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_MarriedAtXYears, female.AgeAtFirstMarriage), female.PrimaryName.FirstLast, spouseText);
            }
        }
    }
}
