using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telvozo.MyFamilyTreeLocalization;

namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// The family statistics control.
	/// </summary>
	public sealed partial class FamilyStatisticsView
	{
		/// <summary>
		/// Fills the section listing the oldest people in the family, per gender.
		/// </summary>
		private void CalculateOldestPeopleEver()
		{
			// get oldest people per gender
			Person oldestMale = null;
			Person oldestFemale = null;
			// When the list is empty the person stays null, and the panel below is only cleared.
			if (AgeStatistics.OldestEverMale.Count() > 0)
			{
				// get the oldest male person
				oldestMale = AgeStatistics.OldestEverMale.FirstOrDefault();
			}
			if (AgeStatistics.OldestEverFemale.Count() > 0)
			{
				// get the oldest female person
				oldestFemale = AgeStatistics.OldestEverFemale.FirstOrDefault();
			}

			// show respective person info
			OldestEverMale.Children.Clear();
			// The panel is cleared first, so an earlier result never stays when no male has an
			// age.
			if (oldestMale != null)
			{
				// show
				PersonPanel(
					OldestEverMale,
					string.Format(
						LocalizationManager.CurrentCulture,
						MyFamilyTreeLocalization.Properties.Resources.Statistics_AgedXYears,
						oldestMale.Age),
					oldestMale.PrimaryName.FirstLast,
					oldestMale.BirthDateAndPlace);
			}

			// Clearing always runs, so a previous oldest woman is removed even when none is found
			// now.
			OldestEverFemale.Children.Clear();
			if (oldestFemale != null)
			{
				// show
				PersonPanel(
					OldestEverFemale,
					string.Format(
						LocalizationManager.CurrentCulture,
						MyFamilyTreeLocalization.Properties.Resources.Statistics_AgedXYears,
						oldestFemale.Age),
					oldestFemale.PrimaryName.FirstLast,
					oldestFemale.BirthDateAndPlace);
			}
		}

		/// <summary>
		/// Calculates the age distribution.
		/// </summary>
		private void CalculateAgeDistribution()
		{
			// Only people with a known age count toward the bars. The 90+ band has no upper bound,
			// so it is counted here instead of through GetAge.
			double ninetyPlusCount = Data.Instance.People.Where(person => person.IsLiving && person.Age != null).Where(person => person.Age >= 90).Count();
			// This count is the common maximum for every age bar, so the ten bars are fractions of
			// everyone with a known age.
			int count = Data.Instance.People.Where(person => person.Age != null).Count();
			double total = 0;
			int milestonesCount = 0;

			// bar graphs
			Ages0.UpdateBar(AgeStatistics.GetAge(0, 9), (double)count, 1.0, string.Empty, AgeAverage.Margin.Left);
			Ages1.UpdateBar(AgeStatistics.GetAge(10, 19), (double)count, 1.0, string.Empty, AgeAverage.Margin.Left);
			Ages2.UpdateBar(AgeStatistics.GetAge(20, 29), (double)count, 1.0, string.Empty, AgeAverage.Margin.Left);
			Ages3.UpdateBar(AgeStatistics.GetAge(30, 39), (double)count, 1.0, string.Empty, AgeAverage.Margin.Left);
			Ages4.UpdateBar(AgeStatistics.GetAge(40, 49), (double)count, 1.0, string.Empty, AgeAverage.Margin.Left);
			Ages5.UpdateBar(AgeStatistics.GetAge(50, 59), (double)count, 1.0, string.Empty, AgeAverage.Margin.Left);
			Ages6.UpdateBar(AgeStatistics.GetAge(60, 69), (double)count, 1.0, string.Empty, AgeAverage.Margin.Left);
			Ages7.UpdateBar(AgeStatistics.GetAge(70, 79), (double)count, 1.0, string.Empty, AgeAverage.Margin.Left);
			Ages8.UpdateBar(AgeStatistics.GetAge(80, 89), (double)count, 1.0, string.Empty, AgeAverage.Margin.Left);
			Ages9Plus.UpdateBar(ninetyPlusCount, (double)count, 1.0, string.Empty, AgeAverage.Margin.Left);

			// calculate average
			foreach (Person person in Data.Instance.People.Where(person => person.Age != null))
			{
				// This runs over the same filter as count, so milestonesCount ends up equal to
				// count.
				total += person.Age.Value;
				milestonesCount++;
			}

			// set ave.
			AgeAverage.Text = GetAverage(milestonesCount, total);
		}

		/// <summary>
		/// Calculates the life expectancy chart.
		/// </summary>
		private void CalculateLifeExpectancy()
		{
			// get counts
			double malesNinetyPlusCount = Data.Instance.People.Where(person => !person.IsLiving && person.Biology.Gender == Gender.Male).Where(person => person.Age >= 90).Count();
			// This uses the same people as the men's average below, so the bars and the average
			// share one population.
			double malesCount = Data.Instance.People.Where(person => person.Age != null && person.Biology.Gender == Gender.Male).Count();
			// A null age compares false with 90, so no separate null filter is needed for the 90+
			// counts.
			double femalesNinetyPlusCount = Data.Instance.People.Where(person => !person.IsLiving && person.Biology.Gender == Gender.Female).Where(person => person.Age >= 90).Count();
			double femalesCount = Data.Instance.People.Where(person => person.Age != null && person.Biology.Gender == Gender.Female).Count();

			// get age statistics
			int persons = 0;
			// This holds a sum of ages in years, despite its name.
			double persondays = 0;

			// get men
			foreach (Person person in Data.Instance.People.Where(person => person.Age != null && person.Biology.Gender == Gender.Male))
			{
				persons++;
				persondays += person.Age.Value;
			}
			// The person count goes first and the age sum second, which is the order GetAverage
			// divides in. For example, 4 men whose ages sum to 250 give "62.5".
			AgeMAverage.Text = GetAverage(persons, persondays);

			// get women
			persons = 0;
			// Both totals are reset so the women's average does not include the men.
			persondays = 0;
			foreach (Person person in Data.Instance.People.Where(person => person.Age != null && person.Biology.Gender == Gender.Female))
			{
				persons++;
				persondays += person.Age.Value;
			}
			AgeFAverage.Text = GetAverage(persons, persondays);

			// bar graphs
			AgeM0.UpdateBar(AgeStatistics.GetLifeExpectancy(Gender.Male, 0, 39), malesCount, 0.5, string.Empty, (Brush)FindResource("MaleBrush"), AgeMAverage.Margin.Left);
			// The men's bars also take the average's left margin. The women's bars below are
			// called without it.
			AgeM1.UpdateBar(AgeStatistics.GetLifeExpectancy(Gender.Male, 40, 49), malesCount, 0.5, string.Empty, (Brush)FindResource("MaleBrush"), AgeMAverage.Margin.Left);
			AgeM2.UpdateBar(AgeStatistics.GetLifeExpectancy(Gender.Male, 50, 59), malesCount, 0.5, string.Empty, (Brush)FindResource("MaleBrush"), AgeMAverage.Margin.Left);
			AgeM3.UpdateBar(AgeStatistics.GetLifeExpectancy(Gender.Male, 60, 69), malesCount, 0.5, string.Empty, (Brush)FindResource("MaleBrush"), AgeMAverage.Margin.Left);
			AgeM4.UpdateBar(AgeStatistics.GetLifeExpectancy(Gender.Male, 70, 79), malesCount, 0.5, string.Empty, (Brush)FindResource("MaleBrush"), AgeMAverage.Margin.Left);
			AgeM5.UpdateBar(AgeStatistics.GetLifeExpectancy(Gender.Male, 80, 89), malesCount, 0.5, string.Empty, (Brush)FindResource("MaleBrush"), AgeMAverage.Margin.Left);
			AgeM6Plus.UpdateBar(malesNinetyPlusCount, malesCount, 0.5, string.Empty, (Brush)FindResource("MaleBrush"), AgeMAverage.Margin.Left);
			AgeF0.UpdateBar(AgeStatistics.GetLifeExpectancy(Gender.Female, 0, 39), femalesCount, 0.5, string.Empty, (Brush)FindResource("FemaleBrush"));
			AgeF1.UpdateBar(AgeStatistics.GetLifeExpectancy(Gender.Female, 40, 49), femalesCount, 0.5, string.Empty, (Brush)FindResource("FemaleBrush"));
			AgeF2.UpdateBar(AgeStatistics.GetLifeExpectancy(Gender.Female, 50, 59), femalesCount, 0.5, string.Empty, (Brush)FindResource("FemaleBrush"));
			AgeF3.UpdateBar(AgeStatistics.GetLifeExpectancy(Gender.Female, 60, 69), femalesCount, 0.5, string.Empty, (Brush)FindResource("FemaleBrush"));
			AgeF4.UpdateBar(AgeStatistics.GetLifeExpectancy(Gender.Female, 70, 79), femalesCount, 0.5, string.Empty, (Brush)FindResource("FemaleBrush"));
			AgeF5.UpdateBar(AgeStatistics.GetLifeExpectancy(Gender.Female, 80, 89), femalesCount, 0.5, string.Empty, (Brush)FindResource("FemaleBrush"));
			AgeF6Plus.UpdateBar(femalesNinetyPlusCount, femalesCount, 0.5, string.Empty, (Brush)FindResource("FemaleBrush"));
		}

		#region Utility methods
		/// <summary>
		/// Converts a count value to a localized string.
		/// </summary>
		/// <param name="p">count</param>
		/// <returns>string</returns>
		private static String GetStringFromCount(int p)
		{
			return p.ToString(LocalizationManager.CurrentCulture);
		}

		/// <summary>
		/// calculates average.
		/// </summary>
		/// <param name="total">total population, may be 0</param>
		/// <param name="count">count</param>
		/// <returns>string</returns>
		private static String GetAverage(double total, double count)
		{
			// The returned text is the second argument divided by the first, rounded to one
			// decimal with halves rounded away from zero. For example, GetAverage(3, 100) gives
			// 33.3.
			int ave;
			double temp;
			// A zero divisor or a zero sum gives "0" in the same one-decimal format instead of
			// dividing by zero.
			if (total == 0)
			{
				ave = 0;
			}
			else if (count == 0)
			{
				ave = 0;
			}
			else
			{
				temp = Math.Round(count / total, 1, MidpointRounding.AwayFromZero);
				return temp.ToString(Properties.Resources.Culture_DecimalPartOneDigit, LocalizationManager.CurrentCulture);
			}

			return ave.ToString(Properties.Resources.Culture_DecimalPartOneDigit, LocalizationManager.CurrentCulture);
		}
		#endregion

		/// <summary>
		/// Generates a vertical mini chart with names on the left
		/// and number on the right.
		/// </summary>
		/// <param name="stackPanel">stackpanel we'll stick the chart to; gets cleared first</param>
		/// <param name="nameCount">dictionary with occurences of name tuples</param>
		private static void CreateVerticalStackChart(StackPanel stackPanel, IEnumerable<NameCount> nameCount)
		{
			int total = 0;
			double width = 0;

			// clear
			stackPanel.Children.Clear();

			// sum count
			foreach (NameCount item in nameCount)
			{
				// The input is enumerated twice, once here and once below, so a lazy sequence is
				// evaluated twice and must give the same items both times.
				total += item.Count;

				// calc dimensions
				FormattedText text = new FormattedText(
					item.Name,
					CultureInfo.CurrentCulture,
					LocalizationManager.CurrentUIFlowDirection,
					new Typeface("Segoe UI"),
					11,
					Brushes.Black);

				// get widest width
				if (text.Width > width)
				{
					// All bars share the widest label's width so their bars start in one column.
					width = text.Width;
				}
			}

			// add
			foreach (NameCount item in nameCount)
			{
				// specify width of text frame
				MiniChartBar bar = new MiniChartBar();
				// This adds 5 units of padding so the widest name does not touch its bar.
				bar.TextLeft.Width = width + 5;

				// update bar
				bar.UpdateBar((double)item.Count, total, 1.0, item.Name);

				// add
				stackPanel.Children.Add(bar);
			}
		}

		/// <summary>
		/// Generates a vertical mini chart with names on the left,
		/// star signs.
		/// </summary>
		/// <param name="stackPanel">stackpanel we'll stick the chart to; gets cleared first</param>
		/// <param name="nameCount">dictionary with occurrences of name tuples</param>
		private static void CreateVerticalStackChartStarSigns(StackPanel stackPanel, IEnumerable<NameCount> nameCount)
		{
		    int total = 0;

		    // clear
			stackPanel.Children.Clear();

			// sum count
			double width = 0;
			// The width is measured in "Segoe UI Symbol" so that sign glyphs are sized with the
			// font that can draw them.
			foreach (NameCount item in nameCount)
			{
				total += item.Count;

				// calc dimensions
				FormattedText text = new FormattedText(
					item.Name,
					CultureInfo.CurrentCulture,
					LocalizationManager.CurrentUIFlowDirection,
					new Typeface("Segoe UI Symbol"),
					11,
					Brushes.Black);

				// get widest width
				if (text.Width > width)
				{
					width = text.Width;
				}
			}

			// add
			foreach (NameCount item in nameCount)
			{
				// specify width of text frame
				MiniChartBar bar = new MiniChartBar();
				// The width is measured on the whole name including the '|' part, so it can be
				// wider than the label that is shown.
				bar.TextLeft.Width = width + 5;

				// update bar
				bar.UpdateBar(
					(double)item.Count,
					total,
					1.0,
					item.Name.Split(new char[] { '|' }).Last(),
					"images/sign-" + item.Name.Split(new char[] { '|' }).First() + ".png");

				// add
				stackPanel.Children.Add(bar);
			}
		}

		/// <summary>
		/// Generates a chart with one vertical bar per decade,
		/// preceded by an axis.
		/// </summary>
		/// <param name="stackPanel">stackpanel we'll stick the chart to; gets cleared first</param>
		/// <param name="nameCount">ordered enumerable with decades</param>
		private static void CreateDecadesChart(StackPanel stackPanel, IEnumerable<NameCount> nameCount)
		{
			int total = 0;
			int highest = 0;

			// clear
			stackPanel.Children.Clear();

			// sum counts
			foreach (NameCount item in nameCount)
			{
				// calc sum
				total += item.Count;

				// get highest score
				if (item.Count > highest)
				{
					// The tallest decade sets the common scale for the axis and every bar. With no
					// items it stays 0.
					highest = item.Count;
				}
			}

		    // axis
		    VerticalMiniChartAxis axis = new VerticalMiniChartAxis();
		    // The axis is added before the bars so it sits first in the panel.
		    axis.UpdateAxis(highest);
		    stackPanel.Children.Add(axis);

			// add
			foreach (NameCount item in nameCount)
			{
				// Each bar gets both the total and the highest count, so bar heights are relative
				// to the tallest decade.
				VerticalMiniChartBar bar = new VerticalMiniChartBar();

				// update bar
				bar.UpdateBar(item.Count, total, highest, item.Name);

				// add
				stackPanel.Children.Add(bar);
			}
		}
	}
}
