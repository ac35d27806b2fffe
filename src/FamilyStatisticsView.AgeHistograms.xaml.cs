/*
 * Computes text statistics for the population of PopulatedTree.Person and builds age-band
 * histograms for display. DrawStatistics drives it. It fills each text block from a Get method
 * that reads PopulatedTree.Populations[PopulatedTree.Person] and returns a formatted figure or a
 * fallback. It then calls AddHistogram once per age band, which filters PopulatedTree.People
 * through IsAgeInRange and adds two histograms and two named panels to gridStats. A panel's Name
 * links it to a list entry: when the panel becomes visible, HistogramPanel_IsVisibleChanged
 * selects the entry whose Key matches, and Item_Click shows only the gridHistograms children that
 * belong to the selected entry.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Telvozo.MyFamilyTree.Localization;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Interaction logic for FamilyStatisticsView.xaml
    /// </summary>
    public sealed partial class FamilyStatisticsView : UserControl
    {
        /// <summary>
        /// Adds one age band: a male and a female histogram built from PopulatedTree.People, plus
        /// two caption panels placed in row 2, columns 0 and 1, of gridStats. Each call appends
        /// four children, so the order of calls in DrawStatistics fixes their order in
        /// gridStats.Children.
        /// </summary>
        private void AddHistogram(double min, double max, string format)
        {
            // The predicate picks men whose age passes IsAgeInRange for this band, and the female
            // histogram uses the same test with IsFemale. A person who is neither male nor female
            // appears in neither histogram.
            var hdcm = CreateSimpleHistogram(g(Strings.MALES_COLUMN_NAME), Brushes.LightBlue,
                p => p.IsMale && IsAgeInRange((double)p.Biology.Age, min, max));

            var hdcf = CreateSimpleHistogram(g(Strings.FEMALES_COLUMN_NAME), Brushes.IndianRed,
                p => p.IsFemale && IsAgeInRange((double)p.Biology.Age, min, max));

            // The inner margins of 2 on each side leave 4 units between the male and female
            // histograms, and the -1 outer margins push each one outward by one unit.
            hdcm.Margin = new Thickness(-1, 0, 2, 0);
            hdcf.Margin = new Thickness(2, 0, -1, 0);
			hdcm.Width = hdcf.Width = 243;

            var counts = PopulatedTree.People.Where(p => IsAgeInRange((double)p.Biology.Age, min, max)).ToList();
            double avg = counts.Count > 0 ? counts.Average(u => u.Biology.Age) : 0.0;

            string xaxisPrompt = string.Format(CultureInfo.CurrentCulture,
                format, Math.Round(avg, 2, MidpointRounding.AwayFromZero));

            gridStats.Children.Add(hdcm);
            gridStats.Children.Add(hdcf);

            // InvariantCulture keeps the name the same in every locale, because
            // HistogramPanel_IsVisibleChanged matches it exactly against an item Key. Only {0} and
            // {1} are in the pattern, so p1 and p2 get the same name. The limits are written as
            // whole numbers with "m" for a minus, as a name takes no '-', '.' or '+'.
            var p1 = new StackPanel { Name = string.Format(CultureInfo.InvariantCulture, "Histogram_{0:0;m0}_{1:0;m0}", min, max, 0) };
            // Hooking IsVisibleChanged lets a panel select its own list entry when it is shown;
            // HistogramPanel_IsVisibleChanged does the matching by Name.
            p1.IsVisibleChanged += HistogramPanel_IsVisibleChanged;

            var p2 = new StackPanel { Name = string.Format(CultureInfo.InvariantCulture, "Histogram_{0:0;m0}_{1:0;m0}", min, max, 1) };
            p2.IsVisibleChanged += HistogramPanel_IsVisibleChanged;

            var gm = g(Strings.MALES_COLUMN_NAME);
            var gf = g(Strings.FEMALES_COLUMN_NAME);

            // Each panel holds only a wrapping caption with the column name; the histograms
            // themselves are separate children of gridStats.
            p1.Children.Add(new TextBlock { 
                Width = 245,
                FontSize = 10.0,
                FontWeight = FontWeights.Normal,
                TextWrapping = TextWrapping.Wrap,
                Foreground = Brushes.Black,
                Text =  gm
            });

            p2.Children.Add(new TextBlock { 
                Width = 246,
                FontSize = 10.0,
                FontWeight = FontWeights.Normal,
                TextWrapping = TextWrapping.Wrap,
                Foreground = Brushes.Black,
                Text =  gf
            });

            // Both panels go into row 2 of gridStats, so the panels from every AddHistogram call
            // share the same two cells and stack on top of each other there.
            Grid.SetColumn(p1, 0);
            Grid.SetRow(p1, 2);
            Grid.SetColumnSpan(p1, 1);
            gridStats.Children.Add(p1);

            Grid.SetColumn(p2, 1);
            Grid.SetRow(p2, 2);
            Grid.SetColumnSpan(p2, 1);
            gridStats.Children.Add(p2);
        }

        /// <summary>
        /// Fills every statistics text block and then builds the histograms. It reads
        /// PopulatedTree.Person directly, so that property must be set before this runs.
        /// </summary>
        private void DrawStatistics()
        {
            tbName.Text = PopulatedTree.Person.Biology.Surname + ", " + PopulatedTree.Person.Biology.FirstName;
            tbGenders.Text = GetGenders();
            tbSpouses.Text = GetSpouses();
            tbAgeAtFirstMarriage.Text = GetAgeAtFirstMarriage();
            tbChildren.Text = GetChildren();
            tbAgeAtFirstChildBirth.Text = GetAgeAtFirstChildBirth();
            tbLiving.Text = GetLiving();
            tbDead.Text = GetDead();
            tbAgeAtDeath.Text = GetAgeAtDeath();
            tbLongestLived.Text = GetLongestLived();

            // The ten AddHistogram calls run in this order, so their panels follow the same order
            // in gridStats.Children. With Double.MinValue and Double.MaxValue, IsAgeInRange takes
            // its general branch and accepts any age that is not NaN.
            AddHistogram(Double.MinValue, Double.MaxValue, g(Strings.FORMAT_TOTALAVG));
            // (0, 0) is a sentinel that IsAgeInRange reads as under 18, not as an age of exactly
            // zero: an age of 17.9 passes and 18 does not.
            AddHistogram(0, 0, g(Strings.FORMAT_LESSTHAN18YRS));
            AddHistogram(18, 24, g(Strings.FORMAT_BETWEEN18AND24YRS));
            AddHistogram(25, 39, g(Strings.FORMAT_BETWEEN25AND39YRS));
            AddHistogram(40, 49, g(Strings.FORMAT_BETWEEN40AND49YRS));
            AddHistogram(50, 59, g(Strings.FORMAT_BETWEEN50AND59YRS));
            AddHistogram(60, 64, g(Strings.FORMAT_BETWEEN60AND64YRS));
            AddHistogram(65, 84, g(Strings.FORMAT_BETWEEN65AND84YRS));
            AddHistogram(85, Double.MaxValue, g(Strings.FORMAT_OVER85YRS));
            // (0, Double.MaxValue) hits IsAgeInRange's second branch, which returns true without
            // looking at the age, so this band takes every person. The (85, Double.MaxValue) band
            // above it instead requires at least 85.
            AddHistogram(0, Double.MaxValue, g(Strings.FORMAT_TotalDeath));
        }

        /// <summary>
        /// Both bounds are inclusive except in the two sentinel pairs: (0, 0) means under 18, and
        /// (0, Double.MaxValue) means every value. For example, (40, 49) accepts 40 and 49 and
        /// rejects 50.
        /// </summary>
        private bool IsAgeInRange(double val, double min, double max)
        {
            if (min == 0 && max == 0)
                return val < 18;
            else if (min == 0 && max == Double.MaxValue)
                return true;
            else
                return (val >= min && val <= max);
        }

        /// <summary>
        /// Averages lifespan in years over the people in the population who have both a birth and a
        /// death date. Anyone missing either date is left out, and the Strings.DASH text is
        /// returned when nobody qualifies.
        /// </summary>
        private string GetAgeAtDeath()
        {
            var pop = PopulatedTree.Populations[PopulatedTree.Person]
                .Where(p => p.Biology.BirthDateTime.HasValue && p.Biology.DeathDateTime.HasValue)
                .ToList();
            if (pop.Count > 0)
            {
                double val = 0;
                foreach (var person in pop)
                {
                    // Days are summed first and converted once: dividing by 365.25 times the count
                    // gives the mean in years. For two people of 36525 and 18262.5 days, 54787.5 /
                    // 730.5 = 75.
                    val += (double)person.Biology.DeathDateTime.Value.Subtract(person.Biology.BirthDateTime.Value).TotalDays;
                }
                val /= 365.25 * pop.Count;
                return Math.Round(val, 2, MidpointRounding.AwayFromZero).ToString(CultureInfo.CurrentCulture);
            }
            return g(Strings.DASH);
        }

        /// <summary>
        /// Averages age at first child by gender, using only people who have an AgeAtFirstChild
        /// value. GetMaleFemale receives those people and the value selector and fills the two
        /// lists. The Strings.DASH text is returned when the population is empty or both lists come
        /// back empty.
        /// </summary>
        private string GetAgeAtFirstChildBirth()
        {
            var pop = PopulatedTree.Populations[PopulatedTree.Person];
            if (pop.Count > 0)
            {
                List<double> ageAtFirstMale, ageAtFirstFemale;

                GetMaleFemale(
                    pop.Where(p => p.AgeAtFirstChild.HasValue),
                    p => p.AgeAtFirstChild.Value,
                    out ageAtFirstMale,
                    out ageAtFirstFemale);

                if (ageAtFirstMale.Count > 0 || ageAtFirstFemale.Count > 0)
                {
                    // Unlike GetAgeAtFirstMarriage, the averages here go to the format string
                    // unrounded, so any rounding comes from the format pattern itself.
                    return string.Format(
                        CultureInfo.CurrentCulture,
                        g(Strings.FMT_AvgAgeAtFirstChild),
                        GetAverage(ageAtFirstMale),
                        GetAverage(ageAtFirstFemale));
                }
            }
            return g(Strings.DASH);
        }

        /// <summary>
        /// Follows the same steps as GetAgeAtFirstChildBirth, but on AgeAtFirstMarriage, and each
        /// average is rounded to two decimals away from zero before formatting.
        /// </summary>
        private string GetAgeAtFirstMarriage()
        {
            var pop = PopulatedTree.Populations[PopulatedTree.Person];
            if (pop.Count > 0)
            {
                List<double> ageAtFirstMale, ageAtFirstFemale;

                GetMaleFemale(
                    pop.Where(p => p.AgeAtFirstMarriage.HasValue),
                    p => p.AgeAtFirstMarriage.Value,
                    out ageAtFirstMale,
                    out ageAtFirstFemale);

                if (ageAtFirstMale.Count > 0 || ageAtFirstFemale.Count > 0)
                {
                    return string.Format(
                        CultureInfo.CurrentCulture,
                        g(Strings.FMT_AvgAgeAtFirstMarriage),
                        Math.Round(GetAverage(ageAtFirstMale), 2, MidpointRounding.AwayFromZero),
                        Math.Round(GetAverage(ageAtFirstFemale), 2, MidpointRounding.AwayFromZero));
                }
            }
            return g(Strings.DASH);
        }

        /// <summary>
        /// Returns the mean number of children per person in the population, followed by the total;
        /// people with no children still count in the divisor. The fallback is the literal "0" when
        /// the population is empty or has no children.
        /// </summary>
        private string GetChildren()
        {
            var pop = PopulatedTree.Populations[PopulatedTree.Person];
            if (pop.Count > 0)
            {
                // The seed is a double so the later division is floating-point; for 4 people with
                // 6 children in all, the mean is 6 / 4 = 1.5.
                double totalChildren = pop.Aggregate<Person, double>(0, (current, person) => current + person.Children.Count());
                if (totalChildren > 0)
                {
                    // Rounding to two decimals and then formatting with F2 always shows two
                    // places, so 1.5 becomes "1.50" in a culture that uses a period.
                    return Math.Round(totalChildren / (double)pop.Count, 2, MidpointRounding.AwayFromZero).ToString("F2", CultureInfo.CurrentCulture) +
                        string.Format(CultureInfo.CurrentCulture, g(Strings.FMT_ChildrenEach), totalChildren);
                }
            }

            return "0";
        }

        /// <summary>
        /// Gives the share of people in the population who are not living, as a percentage rounded
        /// to two decimals, followed by the count. A non-zero totalDeceased means pop.Count is
        /// non-zero, so the division cannot be by zero; for 3 dead out of 8 the share is 37.5.
        /// </summary>
        private string GetDead()
        {
            var pop = PopulatedTree.Populations[PopulatedTree.Person];
            int totalDeceased = pop.Count(p => !p.IsLiving);
            if (totalDeceased > 0)
            {
                return Math.Round((double)(totalDeceased) / (double)pop.Count * 100.0, 2, MidpointRounding.AwayFromZero).ToString(CultureInfo.CurrentCulture) +
                    string.Format(CultureInfo.CurrentCulture, g(Strings.FMT_PercDead), totalDeceased);
            }
            return "0";
        }

        /// <summary>
        /// Reports male and female shares and counts, with percentages taken over males plus
        /// females only, so people who are neither do not lower either share. Both counts must be
        /// non-zero, otherwise the Strings.DASH text is returned. For 3 men and 1 woman the shares
        /// are 75 and 25.
        /// </summary>
        private string GetGenders()
        {
            var pop = PopulatedTree.Populations[PopulatedTree.Person];

            int males = pop.Count(p => p.IsMale);
            int females = pop.Count(p => p.IsFemale);
            if (males > 0 && females > 0)
            {
                return string.Format(CultureInfo.CurrentCulture,
                    g(Strings.FMT_Males),
                    Math.Round((double)(pop.Count(p => p.IsMale)) / (females + males) * 100.0, 2, MidpointRounding.AwayFromZero),
                    Math.Round((double)(pop.Count(p => p.IsFemale)) / (females + males) * 100.0, 2, MidpointRounding.AwayFromZero),
                    pop.Count(p => p.IsMale),
                    pop.Count(p => p.IsFemale));
            }

            return g(Strings.DASH);
        }

        /// <summary>
        /// Mirrors GetDead for people with IsLiving set: for 5 living out of 8 the share is 62.5,
        /// and the literal "0" comes back when nobody is living.
        /// </summary>
        private string GetLiving()
        {
            var pop = PopulatedTree.Populations[PopulatedTree.Person];

            int totalLiving = pop.Count(p => p.IsLiving);

            if (totalLiving > 0)
            {
                return Math.Round((double)(totalLiving) / (double)pop.Count * 100.0, 2, MidpointRounding.AwayFromZero).ToString(CultureInfo.CurrentCulture) +
                    string.Format(CultureInfo.CurrentCulture, g(Strings.FMT_PercLiving), totalLiving);
            }
            return "0";
        }

        /// <summary>
        /// Finds the oldest age among the dead of each gender, taken from Age rather than
        /// Biology.Age, and names who reached it. A person counts as dead here by having a
        /// DeathDateTime, not by IsLiving. Both genders need at least one such person, or the
        /// Strings.DASH text is returned.
        /// </summary>
        private string GetLongestLived()
        {
            var pop = PopulatedTree.Populations[PopulatedTree.Person];

            List<double> agesAtDeathMales = pop
               .Where(p => p.IsMale && p.Biology.DeathDateTime.HasValue && p.Age.HasValue)
               .Select(p => (double)p.Age.Value)
               .ToList();

            List<double> agesAtDeathFemales = pop
               .Where(p => p.IsFemale && p.Biology.DeathDateTime.HasValue && p.Age.HasValue)
               .Select(p => (double)p.Age.Value)
               .ToList();

            if (agesAtDeathMales.Count > 0 && agesAtDeathFemales.Count > 0)
            {
                double maleMax = agesAtDeathMales.Max();
                double femaleMax = agesAtDeathFemales.Max();

                // First returns the earliest matching person in population order, so when two
                // people share the top age, the one listed first is named. A match always exists
                // because the maximum came from the same filtered people.
                var maleRecord = pop.First(p => p.IsMale && p.Biology.DeathDateTime.HasValue && p.Age == maleMax);
                var femaleRecord = pop.First(p => p.IsFemale && p.Biology.DeathDateTime.HasValue && p.Age == femaleMax);

                return string.Format(CultureInfo.CurrentCulture,
                    g(Strings.FMT_LongestLived),
                    Math.Round((double)maleRecord.Age.Value, 2, MidpointRounding.AwayFromZero),
                    maleRecord.Biology.Name,
                    Math.Round((double)femaleRecord.Age.Value, 2, MidpointRounding.AwayFromZero),
                    femaleRecord.Biology.Name);
            }
            return g(Strings.DASH);
        }

        /// <summary>
        /// Builds one string from spouse-count buckets over the whole population (0, 1, 2, 3, and 4
        /// or more), plus per-gender percentages for each bucket and for the married and unmarried
        /// shares. Gender totals come from IsMale and IsFemale, while the per-gender buckets test
        /// Biology.Gender.
        /// </summary>
        private string GetSpouses()
        {
            var pop = PopulatedTree.Populations[PopulatedTree.Person];

            int none = pop.Count(p => p.Spouses.Count() == 0);
            int one = pop.Count(p => p.Spouses.Count() == 1);
            int two = pop.Count(p => p.Spouses.Count() == 2);
            int three = pop.Count(p => p.Spouses.Count() == 3);
            // The last bucket is open-ended, so a person with five or more spouses also falls into
            // it.
            int four = pop.Count(p => p.Spouses.Count() >= 4);

            int males = pop.Count(p => p.IsMale);
            int females = pop.Count(p => p.IsFemale);

            int maleOne = pop.Where(p => p.Biology.Gender == Gender.Male).Count(p => p.Spouses.Count() == 1);
            int maleTwo = pop.Where(p => p.Biology.Gender == Gender.Male).Count(p => p.Spouses.Count() == 2);
            int maleThree = pop.Where(p => p.Biology.Gender == Gender.Male).Count(p => p.Spouses.Count() == 3);
            int maleFour = pop.Where(p => p.Biology.Gender == Gender.Male).Count(p => p.Spouses.Count() >= 4);
            int maleMarried = pop.Where(p => p.Biology.Gender == Gender.Male).Count(p => p.Spouses.Count() >= 1);

            int femaleOne = pop.Where(p => p.Biology.Gender == Gender.Female).Count(p => p.Spouses.Count() == 1);
            int femaleTwo = pop.Where(p => p.Biology.Gender == Gender.Female).Count(p => p.Spouses.Count() == 2);
            int femaleThree = pop.Where(p => p.Biology.Gender == Gender.Female).Count(p => p.Spouses.Count() == 3);
            int femaleFour = pop.Where(p => p.Biology.Gender == Gender.Female).Count(p => p.Spouses.Count() >= 4);
            int femaleMarried = pop.Where(p => p.Biology.Gender == Gender.Female).Count(p => p.Spouses.Count() >= 1);

            // Each share divides by its gender total; if that total is zero, double division
            // yields NaN or infinity instead of throwing. The unmarried share is the total minus
            // the married count: with 10 men, 6 of them married, the shares are 60 and 40.
            return string.Format(CultureInfo.CurrentCulture, g(Strings.FMT_Spouses),
                none,
                one,
                two,
                three,
                four,
                Math.Round((double)maleOne / (double)males * 100.0, 2, MidpointRounding.AwayFromZero),
                Math.Round((double)maleTwo / (double)males * 100.0, 2, MidpointRounding.AwayFromZero),
                Math.Round((double)maleThree / (double)males * 100.0, 2, MidpointRounding.AwayFromZero),
                Math.Round((double)maleFour / (double)males * 100.0, 2, MidpointRounding.AwayFromZero),
                Math.Round((double)maleMarried / (double)males * 100.0, 2, MidpointRounding.AwayFromZero),
                Math.Round((double)(males - maleMarried) / (double)males * 100.0, 2, MidpointRounding.AwayFromZero),
                Math.Round((double)femaleOne / (double)females * 100.0, 2, MidpointRounding.AwayFromZero),
                Math.Round((double)femaleTwo / (double)females * 100.0, 2, MidpointRounding.AwayFromZero),
                Math.Round((double)femaleThree / (double)females * 100.0, 2, MidpointRounding.AwayFromZero),
                Math.Round((double)femaleFour / (double)females * 100.0, 2, MidpointRounding.AwayFromZero),
                Math.Round((double)femaleMarried / (double)females * 100.0, 2, MidpointRounding.AwayFromZero),
                Math.Round((double)(females - femaleMarried) / (double)females * 100.0, 2, MidpointRounding.AwayFromZero));
        }

        /// <summary>
        /// Only the change to visible has any effect; when a panel is hidden, nothing happens. The
        /// panel's Name is compared with each item's Key, and the first exact match becomes the
        /// selection; if no Key matches, the selection stays as it was.
        /// </summary>
        private void HistogramPanel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                foreach (Item item in listOfItems.Items)
                {
                    if (item.Key == ((FrameworkElement)sender).Name)
                    {
                        listOfItems.SelectedItem = item;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Shows the panel for the selected list entry and hides the others. It relies on
        /// gridHistograms holding eight leading children followed by one child per list item, in
        /// list order; otherwise the index 8 + i goes out of range or lands on the wrong element.
        /// </summary>
        private void Item_Click(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < listOfItems.Items.Count; i++)
            {
                var p = (FrameworkElement)gridHistograms.Children[8 + i];
                p.Visibility = (i == listOfItems.SelectedIndex) ? Visibility.Visible : Visibility.Collapsed;
            }

            // Elements with a non-zero left margin are matched by margin: each stays visible only
            // if its Margin.Left equals the selected item's Tag, so for a Tag of 2.0 only elements
            // with Left 2 remain shown. The cast unboxes Tag directly, so an item must be selected
            // and its Tag must be a boxed double.
            foreach (var hgv in gridHistograms.Children.OfType<FrameworkElement>().Where(p => p.Margin.Left != 0))
            {
                hgv.Visibility = (double)((Item)listOfItems.SelectedItem).Tag == hgv.Margin.Left ? Visibility.Visible : Visibility.Collapsed;
            }
        }
    }
}
