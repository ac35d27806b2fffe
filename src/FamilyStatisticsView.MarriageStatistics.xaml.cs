/*
 * Fills the marriage section of the family statistics view from Data.Instance.People and
 * MarriageStatistics. It shows the youngest man and woman at marriage with their spouse, bars for
 * how many spouse relationships men and women have, and bars for age at first marriage in ten-year
 * bands. Each method overwrites its own panels, average text blocks and bars, and none reads
 * another's results. Male bars carry the category labels and take the left margin of the male
 * average text block, while the female bars below them use the same bands without labels.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using Telvozo.MyFamilyTreeLocalization.Properties;

namespace Telvozo.MyFamilyTree
{
	public sealed partial class FamilyStatisticsView : UserControl
	{
		#region Methoden

		/// <summary>
		/// Clears both panels first, so calling this again never leaves an old entry beside the new
		/// one. A panel is refilled only when MarriageStatistics holds a spouse collection for that
		/// gender, and the first person and the first spouse relation of each collection are what
		/// get shown.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CalculateYoungestWhenMarried()
		{
			Person ym, yf, spouse;
			YoungestMarriedMale.Children.Clear();
			YoungestMarriedFemale.Children.Clear();

			ym = MarriageStatistics.YoungestMaleWhenMarried.FirstOrDefault();
			if (MarriageStatistics.SpouseOfYoungestMaleWhenMarried != null) {
				spouse = MarriageStatistics.SpouseOfYoungestMaleWhenMarried.FirstOrDefault().RelationTo;
				// The panel gets three texts: the age formatted into Statistics_MarriedAtXYears
				// with the current culture, the person's FirstLast name, and the spouse text. For
				// a spouse marked private, the PrivateRecord resource goes into the same
				// Statistics_ToX format in place of the spouse's name.
				PersonPanel(YoungestMarriedMale, String.Format(CultureInfo.CurrentCulture, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_MarriedAtXYears, ym.AgeAtFirstMarriage), ym.PrimaryName.FirstLast, spouse.Privacy.IsPrivate ? String.Format(CultureInfo.CurrentCulture, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_ToX, Telvozo.MyFamilyTreeLocalization.Properties.Resources.PrivateRecord) : String.Format(CultureInfo.CurrentCulture, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_ToX, spouse.PrimaryName.FirstLast));
			}

			// The female entry is looked up separately from the male one, so either panel can be
			// filled while the other stays empty.
			yf = MarriageStatistics.YoungestFemaleWhenMarried.FirstOrDefault();
			if (MarriageStatistics.SpouseOfYoungestFemaleWhenMarried != null) {
				spouse = MarriageStatistics.SpouseOfYoungestFemaleWhenMarried.FirstOrDefault().RelationTo;
				PersonPanel(YoungestMarriedFemale, String.Format(CultureInfo.CurrentCulture, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_MarriedAtXYears, yf.AgeAtFirstMarriage), yf.PrimaryName.FirstLast, spouse.Privacy.IsPrivate ? String.Format(CultureInfo.CurrentCulture, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_ToX, Telvozo.MyFamilyTreeLocalization.Properties.Resources.PrivateRecord) : String.Format(CultureInfo.CurrentCulture, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_ToX, spouse.PrimaryName.FirstLast));
			}
		}

		/// <summary>
		/// Every count below walks Data.Instance.People again with a gender filter and a
		/// relationship filter, giving ten passes in all. The counts are stored as double because
		/// UpdateBar and GetAverage take them that way.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CalculateMarriagesPerPerson()
		{
			double m0, m1, m2, m3, mar, f1, f2, f3, f4, fmar;
			// A man whose SpouseRelationships is null or empty counts as having none; a man with
			// exactly two relationships lands only in m2.
			m0 = (Data.Instance.People.Where(r => { return r.Biology.Gender == Gender.Male; }).Where(r => { return (r.SpouseRelationships == null || r.SpouseRelationships.Count() == 0); }).Count());
			m1 = (Data.Instance.People.Where(r => { return r.Biology.Gender == Gender.Male; }).Where(r => { return (r.SpouseRelationships != null && r.SpouseRelationships.Count() == 1); }).Count());
			m2 = (Data.Instance.People.Where(r => { return r.Biology.Gender == Gender.Male; }).Where(r => { return (r.SpouseRelationships != null && r.SpouseRelationships.Count() == 2); }).Count());
			m3 = (Data.Instance.People.Where(r => { return r.Biology.Gender == Gender.Male; }).Where(r => { return (r.SpouseRelationships != null && r.SpouseRelationships.Count() == 3); }).Count());
			// mar counts every man whose SpouseRelationships is not null, including an empty one,
			// and serves as the total for all four male bars.
			mar = (Data.Instance.People.Where(r => { return r.Biology.Gender == Gender.Male; }).Where(r => { return (r.SpouseRelationships != null); }).Count());
			f1 = (Data.Instance.People.Where(r => { return r.Biology.Gender == Gender.Female; }).Where(r => { return (r.SpouseRelationships == null || r.SpouseRelationships.Count() == 0); }).Count());
			f2 = (Data.Instance.People.Where(r => { return r.Biology.Gender == Gender.Female; }).Where(r => { return (r.SpouseRelationships != null && r.SpouseRelationships.Count() == 1); }).Count());
			f3 = (Data.Instance.People.Where(r => { return r.Biology.Gender == Gender.Female; }).Where(r => { return (r.SpouseRelationships != null && r.SpouseRelationships.Count() == 2); }).Count());
			// Unlike the three bands before it, f4 uses >= 3, so the last female bar takes every
			// woman with three or more relationships.
			f4 = (Data.Instance.People.Where(r => { return r.Biology.Gender == Gender.Female; }).Where(r => { return (r.SpouseRelationships != null && r.SpouseRelationships.Count() >= 3); }).Count());
			fmar = (Data.Instance.People.Where(r => { return r.Biology.Gender == Gender.Female; }).Where(r => { return (r.SpouseRelationships != null); }).Count());

			// The average text comes from mar and MarriageStatistics.MarriagesCount through
			// GetAverage. The left margin of this text block then sets the offset of the male
			// bars.
			MarriagesMAverage.Text = GetAverage((double)mar, MarriageStatistics.MarriagesCount);
			// All four male bars share mar as their total and MarriagesMAverage.Margin.Left as
			// their offset, so moving that text block shifts the whole male row.
			MarriagesM1.UpdateBar(m0, mar, 0.5, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_MarriagesMaleZeroMarriages, Brushes.SteelBlue, MarriagesMAverage.Margin.Left);
			MarriagesM2.UpdateBar(m1, mar, 0.5, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_MarriagesMaleOneMarriage, Brushes.SteelBlue, MarriagesMAverage.Margin.Left);
			MarriagesM3.UpdateBar(m2, mar, 0.5, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_MarriagesMaleTwoMarriages, Brushes.SteelBlue, MarriagesMAverage.Margin.Left);
			MarriagesM4Plus.UpdateBar(m3, mar, 0.5, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_MarriagesMaleThreeMarriages, Brushes.SteelBlue, MarriagesMAverage.Margin.Left);

			MarriagesFAverage.Text = GetAverage((double)fmar, MarriageStatistics.MarriagesCount);
			// Female bars pass an empty label and no margin. The category text comes only from the
			// male row above them; they are shares of the women.
			MarriagesF1.UpdateBar(f1, fmar, 0.5, String.Empty, Brushes.LightCoral);
			MarriagesF2.UpdateBar(f2, fmar, 0.5, String.Empty, Brushes.LightCoral);
			MarriagesF3.UpdateBar(f3, fmar, 0.5, String.Empty, Brushes.LightCoral);
			MarriagesF4Plus.UpdateBar(f4, fmar, 0.5, String.Empty, Brushes.LightCoral);
		}

		/// <summary>
		/// Works out the per-gender totals and age sums first, then the five ten-year bands from 10
		/// to 60 and a final band from 60 up. Each band count is set against the total of its own
		/// gender.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CalculateAgeWhenMarried()
		{
			double m1020, m2030, m3040, m4050, m5060, m61PLUS, mcount;
			double f10, f20, f30, f40, f50, f61PLUS, fcount;
			int sm, sf;

			// Männer
			m61PLUS = Data.Instance.People.Where(r => { return r.Biology.Gender == Gender.Male; }).Where(r => { return r.AgeAtFirstMarriage.HasValue; }).Where(r => { return r.AgeAtFirstMarriage.Value >= 60; }).Count();
			// mcount takes only men whose age at first marriage is above zero. A man with an age
			// of 0 is therefore left out of this total, although the age-sum loop below still adds
			// his age.
			mcount = Data.Instance.People.Where(r => { return r.Biology.Gender == Gender.Male; }).Where(r => { return r.AgeAtFirstMarriage.HasValue; }).Where(r => { return r.AgeAtFirstMarriage.Value > 0; }).Count();

			// Frauen
			f61PLUS = Data.Instance.People.Where(r => { return r.Biology.Gender == Gender.Female; }).Where(r => { return r.AgeAtFirstMarriage.HasValue; }).Where(r => { return r.AgeAtFirstMarriage.Value >= 60; }).Count();
			fcount = Data.Instance.People.Where(r => { return r.Biology.Gender == Gender.Female; }).Where(r => { return r.AgeAtFirstMarriage.HasValue; }).Where(r => { return r.AgeAtFirstMarriage.Value > 0; }).Count();

			// One pass sums the ages. The else branch takes every person with an age who is not
			// male, so sf also receives people of any other gender value.
			sm = 0;
			sf = 0;
			foreach (var p in Data.Instance.People) {
				if (p.Biology.Gender == Gender.Male && p.AgeAtFirstMarriage.HasValue) {
					sm += p.AgeAtFirstMarriage.Value;
				} else if (p.AgeAtFirstMarriage.HasValue) {
					sf += p.AgeAtFirstMarriage.Value;
				}
			}
			// GetAverage gets mcount and the summed ages sm, and the margin of this text block
			// then places the male age bars.
			MarriagesAMAverage.Text = GetAverage(mcount, sm);

			// Männer
			m1020 = GetAgeWhenMarried(Gender.Male, 10d, 20d);
			// Each range takes its lower edge only, so a first marriage at exactly 20 counts in
			// the 20–30 bar.
			m2030 = GetAgeWhenMarried(Gender.Male, 20d, 30d);
			m3040 = GetAgeWhenMarried(Gender.Male, 30d, 40d);
			m4050 = GetAgeWhenMarried(Gender.Male, 40d, 50d);
			m5060 = GetAgeWhenMarried(Gender.Male, 50d, 60d);

			// Each male band is drawn against mcount. For example, with 10 men of known positive
			// age and 3 of them first married between 20 and 29, this bar receives 3 out of 10.
			MarriagesAM1.UpdateBar(m1020, mcount, 0.5, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_Marriage_10_20Years, Brushes.SteelBlue, MarriagesAMAverage.Margin.Left);
			MarriagesAM2.UpdateBar(m2030, mcount, 0.5, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_Marriage_20_30Years, Brushes.SteelBlue, MarriagesAMAverage.Margin.Left);
			MarriagesAM3.UpdateBar(m3040, mcount, 0.5, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_Marriage_30_40Years, Brushes.SteelBlue, MarriagesAMAverage.Margin.Left);
			MarriagesAM4.UpdateBar(m4050, mcount, 0.5, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_Marriage_40_50Years, Brushes.SteelBlue, MarriagesAMAverage.Margin.Left);
			MarriagesAM5.UpdateBar(m5060, mcount, 0.5, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_Marriage_50_60Years, Brushes.SteelBlue, MarriagesAMAverage.Margin.Left);
			// m61PLUS uses >= 60 and the 50–60 range stops below 60, so a man who married at 60
			// appears in the last bar only.
			MarriagesAM6Plus.UpdateBar(m61PLUS, mcount, 0.5, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Statistics_Marriage_60PlusYears, Brushes.SteelBlue, MarriagesAMAverage.Margin.Left);

			// The female average is built the same way as the male one, from fcount and sf.
			MarriagesAFAverage.Text = GetAverage(fcount, sf);

			// Frauen
			f10 = GetAgeWhenMarried(Gender.Female, 10d, 20d);
			f20 = GetAgeWhenMarried(Gender.Female, 20d, 30d);
			f30 = GetAgeWhenMarried(Gender.Female, 30d, 40d);
			f40 = GetAgeWhenMarried(Gender.Female, 40d, 50d);
			f50 = GetAgeWhenMarried(Gender.Female, 50d, 60d);

			// The female age bars mirror the male ones. They use fcount as the total, take no
			// label and pass no margin, so the category text comes only from the male row.
			MarriagesAF1.UpdateBar(f10, fcount, 0.5, String.Empty, Brushes.LightCoral);
			MarriagesAF2.UpdateBar(f20, fcount, 0.5, String.Empty, Brushes.LightCoral);
			MarriagesAF3.UpdateBar(f30, fcount, 0.5, String.Empty, Brushes.LightCoral);
			MarriagesAF4.UpdateBar(f40, fcount, 0.5, String.Empty, Brushes.LightCoral);
			MarriagesAF5.UpdateBar(f50, fcount, 0.5, String.Empty, Brushes.LightCoral);
			// f61PLUS was counted with >= 60, matching the male last band, so a woman first
			// married at exactly 60 appears only here.
			MarriagesAF6Plus.UpdateBar(f61PLUS, fcount, 0.5, String.Empty, Brushes.LightCoral);
		}

		/// <summary>
		/// Returns how many people of the given gender first married at an age from min up to,
		/// but not including, max. People without an age are skipped.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static double GetAgeWhenMarried(Gender gender, double min, double max)
		{
			// The age is compared against double bounds. With min 10 and max 20, the ages 10
			// through 19 match.
			return Data.Instance.People.Where(r => { return r.Biology.Gender == gender; })
				.Where(r => { return r.AgeAtFirstMarriage.HasValue; })
				.Where(r => { return r.AgeAtFirstMarriage.Value >= min; })
				.Where(r => { return r.AgeAtFirstMarriage.Value < max; })
				.Count();
		}
		#endregion
	}
}
