/*
 * Fills the statistics view's child and age panels from the shared person list in
 * Data.Instance.People and the query results exposed by ChildrenStatistics and AgeStatistics. The
 * bar-chart methods pass a count and a shared denominator to each bar's UpdateBar and write
 * averages through GetAverage. The record methods (most children, youngest and oldest parents,
 * youngest and oldest living people) all follow one pattern: clear the target panel, then, if the
 * query yields anything, build one entry for its first result with PersonPanel. Each method only
 * writes its own controls.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telvozo.MyFamilyTreeLocalization.Properties;

namespace Telvozo.MyFamilyTree
{
	public sealed partial class FamilyStatisticsView : UserControl
	{
		#region Children

		/// <summary>
		/// Builds the children-per-parent chart, then sets the average text. The average is the sum
		/// of Children.Count() over every person, passed with parentCount to GetAverage. A child
		/// listed under two parents is counted once per parent, and parentCount also counts per
		/// parent. For example, two parents sharing three children give a total of 6 against a
		/// parentCount of 2.
		/// </summary>
		private void CalculateChildrenPerFamily()
		{
			// The second argument selects this size and every larger one, so parentCount counts
			// people with at least one child. It is the shared denominator for all eight bars
			// below. People with no children never enter the chart.
			double parentCount = ChildrenStatistics.GetChildrenCount(1, true);

			#region Calculate children per couple

			// Each bar receives its exact-size count and the shared parentCount, so the eight
			// bars' counts add up to parentCount. For example, with 10 parents of whom 3 have one
			// child, this bar gets 3 against 10. All bars also receive ChildrenAverage's left
			// margin.
			Children1.UpdateBar(ChildrenStatistics.GetChildrenCount(1, false), parentCount, 1, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_XCouplesWith, ChildrenAverage.Margin.Left);
			Children2.UpdateBar(ChildrenStatistics.GetChildrenCount(2, false), parentCount, 1, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_XCouplesWith, ChildrenAverage.Margin.Left);
			Children3.UpdateBar(ChildrenStatistics.GetChildrenCount(3, false), parentCount, 1, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_XCouplesWith, ChildrenAverage.Margin.Left);
			Children4.UpdateBar(ChildrenStatistics.GetChildrenCount(4, false), parentCount, 1, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_XCouplesWith, ChildrenAverage.Margin.Left);
			Children5.UpdateBar(ChildrenStatistics.GetChildrenCount(5, false), parentCount, 1, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_XCouplesWith, ChildrenAverage.Margin.Left);
			Children6.UpdateBar(ChildrenStatistics.GetChildrenCount(6, false), parentCount, 1, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_XCouplesWith, ChildrenAverage.Margin.Left);
			Children7.UpdateBar(ChildrenStatistics.GetChildrenCount(7, false), parentCount, 1, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_XCouplesWith, ChildrenAverage.Margin.Left);
			// With true, this bar counts eight children and every larger size, so no parent is
			// left outside the chart.
			Children8Plus.UpdateBar(ChildrenStatistics.GetChildrenCount(8, true), parentCount, 1, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_XCouplesWith, ChildrenAverage.Margin.Left);

			//average
			ChildrenAverage.Text = GetAverage(parentCount, Data.Instance.People.Aggregate(0d, (children, p) => children + p.Children.Count()));

			#endregion

		}

		#region Most children

		/// <summary>
		/// Shows the father and the mother who head the most-children queries, each with their
		/// child count and relationship text.
		/// </summary>
		private void CalculateMostChildren()
		{
			Person fatherWithMostChildren, motherWithMostChildren;

			#region Most children

			// Clearing first means the panel ends up empty, not stale, when the query below
			// returns nothing.
			FatherWithMostChildren.Children.Clear();

			if (ChildrenStatistics.FatherWithMostChildren.Count() > 0)
			{
				// Only the first result is shown, so when several people tie, one is picked by the
				// query's own order.
				fatherWithMostChildren = ChildrenStatistics.FatherWithMostChildren.FirstOrDefault();
				PersonPanel(FatherWithMostChildren, string.Format(CultureInfo.CurrentCulture, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_AFatherXTimes, fatherWithMostChildren.Children.Count()), fatherWithMostChildren.PrimaryName.FirstLast, fatherWithMostChildren.ChildrenRelationshipText);
			}

			MotherWithMostChildren.Children.Clear();

			if (ChildrenStatistics.MotherWithMostChildren.Count() > 0)
			{
				motherWithMostChildren = ChildrenStatistics.MotherWithMostChildren.FirstOrDefault();
				PersonPanel(MotherWithMostChildren, string.Format(CultureInfo.CurrentCulture, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_AMotherXTimes, motherWithMostChildren.Children.Count()), motherWithMostChildren.PrimaryName.FirstLast, motherWithMostChildren.ChildrenRelationshipText);
			}

			#endregion

		}

		#endregion

		#endregion

		#region Ages

		#region Average age when having a child

		/// <summary>
		/// Draws paired male and female histograms of age at first child by decade, then the two
		/// averages.
		/// </summary>
		private void CalculateAgeWhenParent()
		{
			#region Get main values

			// The denominators count only people of that gender whose AgeAtFirstChild has a value.
			// Each bar in a series is measured against its gender's total, not against everyone.
			var maleCount = default(double);
			var femaleCount = default(double);
			// Integer sums of whole ages. For example, two men first becoming fathers at 25 and 35
			// give maleCount 2 and totalAgeMale 60 for GetAverage.
			var totalAgeMale = 0;
			var totalAgeFemale = 0;

			maleCount = Data.Instance.People.Count(p => p.Biology.Gender == Gender.Male && p.AgeAtFirstChild.HasValue == true);
			femaleCount = Data.Instance.People.Count(p => p.Biology.Gender == Gender.Female && p.AgeAtFirstChild.HasValue == true);

			#endregion

			#region Display values

			#region Under 20

			// The male bar carries the row label and the average's left margin. The female bar
			// beside it passes an empty label and no margin. The third argument here is 0.5,
			// unlike the 1 used in the children chart.
			ChildrenAM1.UpdateBar(ChildrenStatistics.GetAgeWhenParents(Gender.Male, 10, 20), maleCount, 0.5, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_XUnder20YearsMen, (Brush)FindResource("MaleBrush"), ChildrenAMAverage.Margin.Left);
			ChildrenAF1.UpdateBar(ChildrenStatistics.GetAgeWhenParents(Gender.Female, 10, 20), femaleCount, 0.5, string.Empty, (Brush)FindResource("FemaleBrush"));

			#endregion

			#region 20s

			ChildrenAM2.UpdateBar(ChildrenStatistics.GetAgeWhenParents(Gender.Male, 20, 30), maleCount, 0.5, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_X20sYearsMen, (Brush)FindResource("MaleBrush"), ChildrenAMAverage.Margin.Left);
			ChildrenAF2.UpdateBar(ChildrenStatistics.GetAgeWhenParents(Gender.Female, 20, 30), femaleCount, 0.5, string.Empty, (Brush)FindResource("FemaleBrush"));

			#endregion

			#region 30s

			ChildrenAM3.UpdateBar(ChildrenStatistics.GetAgeWhenParents(Gender.Male, 30, 40), maleCount, 0.5, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_X30sYearsMen, (Brush)FindResource("MaleBrush"), ChildrenAMAverage.Margin.Left);
			ChildrenAF3.UpdateBar(ChildrenStatistics.GetAgeWhenParents(Gender.Female, 30, 40), femaleCount, 0.5, string.Empty, (Brush)FindResource("FemaleBrush"));

			#endregion

			#region 40s

			ChildrenAM4.UpdateBar(ChildrenStatistics.GetAgeWhenParents(Gender.Male, 40, 50), maleCount, 0.5, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_X40sYearsMen, (Brush)FindResource("MaleBrush"), ChildrenAMAverage.Margin.Left);
			ChildrenAF4.UpdateBar(ChildrenStatistics.GetAgeWhenParents(Gender.Female, 40, 50), femaleCount, 0.5, string.Empty, (Brush)FindResource("FemaleBrush"));

			#endregion

			#region 50s

			ChildrenAM5.UpdateBar(ChildrenStatistics.GetAgeWhenParents(Gender.Male, 50, 60), maleCount, 0.5, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_X50sYearsMen, (Brush)FindResource("MaleBrush"), ChildrenAMAverage.Margin.Left);
			ChildrenAF5.UpdateBar(ChildrenStatistics.GetAgeWhenParents(Gender.Female, 50, 60), femaleCount, 0.5, string.Empty, (Brush)FindResource("FemaleBrush"));

			#region Over 60

			// The top bucket is counted inline instead of through GetAgeWhenParents. Comparing a
			// null AgeAtFirstChild with 60 is false, so people without a value are left out.
			ChildrenAM6Plus.UpdateBar(Data.Instance.People.Count(p => p.Biology.Gender == Gender.Male && p.AgeAtFirstChild >= 60), maleCount, 0.5, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_X60sAndOlderMen, (Brush)FindResource("MaleBrush"), ChildrenAMAverage.Margin.Left);
			ChildrenAF6Plus.UpdateBar(Data.Instance.People.Count(p => p.Biology.Gender == Gender.Female && p.AgeAtFirstChild >= 60), femaleCount, 0.5, string.Empty, (Brush)FindResource("FemaleBrush"));

			#endregion

			#endregion

			#region Averages

			// A single pass splits the age totals by gender; only people with a known
			// AgeAtFirstChild contribute.
			foreach (var p in Data.Instance.People)
			{
				if (p.AgeAtFirstChild.HasValue)
				{
					// Any gender other than Male falls into the female total.
					if (p.Biology.Gender == Gender.Male)
						totalAgeMale += p.AgeAtFirstChild.Value;
					else
						totalAgeFemale += p.AgeAtFirstChild.Value;
				}
			}

			// GetAverage receives the count and the total in that order, matching the children
			// average.
			ChildrenAMAverage.Text = GetAverage(maleCount, totalAgeMale);
			ChildrenAFAverage.Text = GetAverage(femaleCount, totalAgeFemale);

			#endregion

			#endregion
		}

		#endregion

		#region Youngest/oldest parents

		#region Youngest
		/// <summary>
		/// Shows the youngest father and mother from ChildrenStatistics, using AgeAtFirstChild as
		/// the age in the text.
		/// </summary>
		private void CalculateYoungestParents()
		{
			Person youngestFather, youngestMother;

			#region Youngest father

			// Same clear-then-fill pattern as the most-children panels, so an empty query leaves
			// the panel blank.
			YoungestMaleParent.Children.Clear();

			if (ChildrenStatistics.YoungestMaleParent.Count() > 0)
			{
				youngestFather = ChildrenStatistics.YoungestMaleParent.FirstOrDefault();
				// No detail line is passed here, unlike the most-children and living-people
				// panels.
				PersonPanel(YoungestMaleParent, string.Format(CultureInfo.CurrentCulture, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_AFatherAtXYears, youngestFather.AgeAtFirstChild), youngestFather.PrimaryName.FirstLast, string.Empty);
			}

			#endregion

			#region Youngest mother

			YoungestFemaleParent.Children.Clear();

			if (ChildrenStatistics.YoungestFemaleParent.Count() > 0)
			{
				youngestMother = ChildrenStatistics.YoungestFemaleParent.FirstOrDefault();
				PersonPanel(YoungestFemaleParent, string.Format(CultureInfo.CurrentCulture, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_AMotherAtXYears, youngestMother.AgeAtFirstChild), youngestMother.PrimaryName.FirstLast, string.Empty);
			}

			#endregion

		}
		#endregion

		#region Oldest
		/// <summary>
		/// The oldest-parent panels also print AgeAtFirstChild, so the number shown is the age at
		/// the first child, not at any later one.
		/// </summary>
		private void CalculateOldestParents()
		{
			Person oldestFather, oldestMother;

			#region Oldest father

			// Cleared before the check, so a tree with no qualifying father shows nothing.
			OldestMaleParent.Children.Clear();

			if (ChildrenStatistics.OldestMaleParent.Count() > 0)
			{
				oldestFather = ChildrenStatistics.OldestMaleParent.FirstOrDefault();
				PersonPanel(OldestMaleParent, string.Format(CultureInfo.CurrentCulture, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_AFatherAtXYears, oldestFather.AgeAtFirstChild), oldestFather.PrimaryName.FirstLast, string.Empty);
			}


			#endregion

			#region Oldest mother

			OldestFemaleParent.Children.Clear();

			if (ChildrenStatistics.OldestFemaleParent.Count() > 0)
			{
				oldestMother = ChildrenStatistics.OldestFemaleParent.FirstOrDefault();
				PersonPanel(OldestFemaleParent, string.Format(CultureInfo.CurrentCulture, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_AMotherAtXYears, oldestMother.AgeAtFirstChild), oldestMother.PrimaryName.FirstLast, string.Empty);
			}

			#endregion

		}
		#endregion

		#endregion

		#region Youngest/oldest living people

		/// <summary>
		/// Shows the youngest living male and female from AgeStatistics, each with current Age and
		/// birth date and place as detail.
		/// </summary>
		private void CalculateYoungestLivingPeople()
		{
			Person youngestMale, youngestFemale;

			#region Youngest male

			YoungestLivingMale.Children.Clear();

			// Count() walks the whole sequence before FirstOrDefault reads its first element.
			// Together they guarantee a person exists before its members are read.
			if (AgeStatistics.YoungestLivingMale.Count() > 0)
			{
				youngestMale = AgeStatistics.YoungestLivingMale.FirstOrDefault();
				PersonPanel(YoungestLivingMale, string.Format(CultureInfo.CurrentCulture, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_AgedXYears, youngestMale.Age), youngestMale.PrimaryName.FirstLast, youngestMale.BirthDateAndPlace);
			}


			#endregion

			#region Youngest female

			YoungestLivingFemale.Children.Clear();

			if (AgeStatistics.YoungestLivingFemale.Count() > 0)
			{
				youngestFemale = AgeStatistics.YoungestLivingFemale.FirstOrDefault();
				PersonPanel(YoungestLivingFemale, string.Format(CultureInfo.CurrentCulture, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_AgedXYears, youngestFemale.Age), youngestFemale.PrimaryName.FirstLast, youngestFemale.BirthDateAndPlace);
			}

			#endregion

		}

		/// <summary>
		/// Mirrors the youngest-living method, reading the OldestLiving queries and filling the
		/// matching panels.
		/// </summary>
		private void CalculateOldestLivingPeople()
		{
			Person oldestMale, oldestFemale;

			#region Oldest male

			OldestLivingMale.Children.Clear();

			if (AgeStatistics.OldestLivingMale.Count() > 0)
			{
				oldestMale = AgeStatistics.OldestLivingMale.FirstOrDefault();
				PersonPanel(OldestLivingMale, string.Format(CultureInfo.CurrentCulture, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_AgedXYears, oldestMale.Age), oldestMale.PrimaryName.FirstLast, oldestMale.BirthDateAndPlace);
			}

			#endregion

			#region Oldest female

			// Cleared first, like every other record panel, so a refresh with no oldest living
			// female removes the previous entry.
			OldestLivingFemale.Children.Clear();

			if (AgeStatistics.OldestLivingFemale.Count() > 0)
			{
				oldestFemale = AgeStatistics.OldestLivingFemale.FirstOrDefault();
				PersonPanel(OldestLivingFemale, string.Format(CultureInfo.CurrentCulture, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_AgedXYears, oldestFemale.Age), oldestFemale.PrimaryName.FirstLast, oldestFemale.BirthDateAndPlace);
			}

			#endregion

		}
		#endregion

		#endregion

	}
}
