/*
 * Computes summary statistics for the family tree held in the shared Data.Instance: counts of
 * people, facts, citations, places, addresses and media, a span of years, and two percentage
 * strings. Every property is static and re-runs its LINQ queries over the current data on each
 * read, so nothing is cached and values follow later edits. The composite values are built from
 * the simpler ones: TotalFactsCount adds RelationshipFactsCount and FactsCount, and the two
 * percentages divide by those totals. Totals reached through spouse relationships are halved with
 * integer division before use.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using Telvozo.MyFamilyTreeLocalization;
using Telvozo.MyFamilyTreeLocalization.Properties;
namespace Telvozo.MyFamilyTree
{
	public class SummaryStatistics
	{
		
		#region Constants

		private const int LivingFacts = 4;
		private const int DeceasedFacts = 2;
		private const int MarriageFacts = 2;
		private const int DivorceFacts = 1;

		#endregion

		#region Static Properties
		
		internal static int PhotosCount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Data.Instance.Family.AllPhotos.Count(); }
		}


		internal static int NotesCount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Data.Instance.People.Count(p => p.HasStory); }
		}


		internal static int FactsCount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Data.Instance.People.Sum(p => p.Facts.Count()) + Data.Instance.People.Sum(p => p.LDSFacts.Count()) - LivingCount; }
		}


		internal static int LivingCount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Data.Instance.People.Count(p => p.IsLiving); }
		}


		internal static int BiologyCount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Data.Instance.People.Count(p => p.Biology.HasBiology); }
		}


		internal static int DeceasedCount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Data.Instance.People.Count(p => !p.IsLiving); }
		}


		internal static int AttachmentsCount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Data.Instance.Family.AllAttachments.Count(); }
		}


		internal static int AudioVideoCount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Data.Instance.Family.AllAudioVideo.Count(); }
		}


		internal static int CitationsCount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Citation totals come from three places: person fact collections,
				// spouse-relationship facts and name entries.
				var indexCardCitationsCount = Data.Instance.People.Sum(p => p.Facts.CitationCount);
				indexCardCitationsCount += Data.Instance.People.Sum(p => p.LDSFacts.CitationCount);
				// Only the relationship part is halved, with integer division, so an odd total
				// such as 5 contributes 2.
				var relationshipFactCitationsCount = Data.Instance.People.SelectMany(p => p.SpouseRelationships).SelectMany(spouseRel => spouseRel.AllFacts).Sum(fact => fact.Citations.ValidCitationCount) / 2;
				// Only names whose FirstLast text is non-empty and differs from the localized
				// Unknown string are counted.
				var nameCitationsCount = Data.Instance.People.SelectMany(p => p.Names.Names, (p, n) => new {p, n}).Where(a => !String.IsNullOrEmpty(a.n.FirstLast) && a.n.FirstLast != Resources.Unknown).Sum(a => a.n.Citations.ValidCitationCount);
				return indexCardCitationsCount + relationshipFactCitationsCount + nameCitationsCount;
			}
		}


		internal static int SourcesCount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Data.Instance.Sources.Count; }
		}


		internal static int RepositoriesCount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Data.Instance.Repositories.Count; }
		}


		internal static int TotalFactsCount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Counts person-name pairs rather than distinct people, so a person with two
				// qualifying names adds 2.
				var person = Data.Instance.People.SelectMany(p => p.Names.Names, (p, n) => new {p, n}).Where(a => !String.IsNullOrEmpty(a.n.FirstLast) && a.n.FirstLast != Resources.Unknown).Select(a => a.p).Count();
				return RelationshipFactsCount + FactsCount + person;
			}
		}


		internal static int MarriagesCount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Data.Instance.People.SelectMany(p => p.SpouseRelationships).Select(relationship => relationship).Count() / 2; }
		}


		internal static int DivorcesCount
		{
			// Only relationships marked SpouseModifier.Former count as divorces; the total is
			// halved like MarriagesCount.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Data.Instance.People.SelectMany(p => p.SpouseRelationships).Where(spouseRel => spouseRel.SpouseModifier == SpouseModifier.Former).Count() / 2; }
		}


		internal static int RelationshipFactsCount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Data.Instance.People.SelectMany(p => p.SpouseRelationships).Select(spouseRel => spouseRel.AllFacts.Count).Sum() / 2; }
		}


		internal static Tuple<int, int> MinMaxYear
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The min starts at year 9999 and the max at year 1, so the first real year on
				// either side replaces them. With no people, the result is (9999, 1).
				var minYear = DateTime.MaxValue.Year;
				var maxYear = DateTime.MinValue.Year;
				foreach (var person in Data.Instance.People)
				{
					// The earliest candidates per person are the first valid marriage start, the
					// first divorce start, and the first fact start. The latest candidates are the
					// last marriage, divorce and fact LatestDate. A date only counts when it is
					// later than DateTime.MinValue.
					DateTime? marrStartDates = person.SpouseRelationships.Where(spouseRel => spouseRel.Marriage.FactDate.StartDate.HasValue && spouseRel.Marriage.FactDate.StartDate > DateTime.MinValue).Select(spouseRel => spouseRel.Marriage.FactDate.StartDate.Value).FirstOrDefault();
					DateTime? divorceDates = person.SpouseRelationships.Where(spouseRel => spouseRel.SpouseModifier == SpouseModifier.Former).Where(spouseRel => spouseRel.Divorce.FactDate.StartDate.HasValue && spouseRel.Divorce.FactDate.StartDate > DateTime.MinValue).Select(spouseRel => spouseRel.Divorce.FactDate.StartDate.Value).FirstOrDefault();
					DateTime? marrLaterDates = person.SpouseRelationships.Where(spouseRel => spouseRel.Marriage.FactDate.LatestDate.HasValue && spouseRel.Marriage.FactDate.LatestDate > DateTime.MinValue).Select(spouseRel => spouseRel.Marriage.FactDate.LatestDate.Value).LastOrDefault();
					DateTime? divorceLaterDates = person.SpouseRelationships.Where(spouseRel => spouseRel.SpouseModifier == SpouseModifier.Former).Where(spouseRel => spouseRel.Divorce.FactDate.LatestDate.HasValue && spouseRel.Divorce.FactDate.LatestDate > DateTime.MinValue).Select(spouseRel => spouseRel.Divorce.FactDate.LatestDate.Value).LastOrDefault();
					// These scan all of the person's facts, not a birth or death fact in
					// particular.
					var birthDates = person.Facts.Where(fact => fact.FactDate.StartDate.HasValue && fact.FactDate.StartDate > DateTime.MinValue).Select(fact => fact.FactDate.StartDate).FirstOrDefault();
					var deathDates = person.Facts.Where(fact => fact.FactDate.LatestDate.HasValue && fact.FactDate.LatestDate > DateTime.MinValue).Select(fact => fact.FactDate.LatestDate).LastOrDefault();
					// On an empty sequence, FirstOrDefault and LastOrDefault over DateTime give
					// DateTime.MinValue, not null. These lines turn that value into null before
					// the helper calls. For the DateTime? sequences, the default is already null
					// and stays null.
					marrStartDates = marrStartDates <= DateTime.MinValue ? new DateTime?() : marrStartDates;
					divorceDates = divorceDates <= DateTime.MinValue ? new DateTime?() : divorceDates;
					birthDates = birthDates <= DateTime.MinValue ? new DateTime?() : birthDates;
					marrLaterDates = marrLaterDates <= DateTime.MinValue ? new DateTime?() : marrLaterDates;
					divorceLaterDates = divorceLaterDates <= DateTime.MinValue ? new DateTime?() : divorceLaterDates;
					deathDates = deathDates <= DateTime.MinValue ? new DateTime?() : deathDates;
					// DateTime.Now and DateTime.MinValue are passed as the first argument to the
					// min and max helpers, alongside the three candidate dates.
					var firstYear = DateTimeHelper.GetMinYear(DateTime.Now, marrStartDates, divorceDates, birthDates);
					var lastYear = DateTimeHelper.GetMaxYear(DateTime.MinValue, marrLaterDates, divorceLaterDates, deathDates);
					if (minYear > firstYear)
					{
						minYear = firstYear;
					}
					// A later year is taken only if it is not after the current year. For example,
					// a last year two years in the future leaves maxYear unchanged.
					if (maxYear < lastYear)
					{
						if (lastYear <= DateTime.Now.Year)
						{
							maxYear = lastYear;
						}
					}
					// If no usable latest year has been found after a person, the current year
					// fills in. Once set, later people can only raise maxYear.
					if (maxYear == DateTime.MinValue.Year)
					{
						maxYear = DateTime.Now.Year;
					}
				}
				return Tuple.Create(minYear, maxYear);
			}
		}


		internal static int RelationshipsCount
		{
			// Sums each person's Relationships count and halves it with integer division.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (Data.Instance.People.Sum(p => p.Relationships.Count) / 2); }
		}


		internal static int MalesCount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Data.Instance.People.Count(p => p.Biology.Gender == Gender.Male); }
		}


		internal static int FemalesCount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Data.Instance.People.Count(p => p.Biology.Gender == Gender.Female); }
		}


		internal static int MaxGenerations
		{
			// Appending 0 keeps Max from throwing on an empty people list, so an empty tree
			// reports 0.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Data.Instance.People.Select(p => GenerationSetHelper.GetGenerationSet(p)).Concat(new[] {0}).Max(); }
		}


		internal static int PeopleCount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Data.Instance.People.Count(); }
		}


		internal static int PlacesCount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				var placesCount = 0;
				// Counts facts and LDS facts whose place description is not blank; the person in
				// each pair is carried along but not used.
				placesCount = Data.Instance.People.SelectMany(p => p.Facts, (p, ev) => new {p, ev}).Where(a => !String.IsNullOrWhiteSpace(a.ev.PlaceDetails.Description)).Select(a => a.ev).Count();
				placesCount += Data.Instance.People.SelectMany(p => p.LDSFacts, (p, ev) => new {p, ev}).Where(a => !String.IsNullOrWhiteSpace(a.ev.PlaceDetails.Description)).Select(a => a.ev).Count();
				// Each qualifying spouse-relationship fact is counted once per pair, and then the
				// sum is halved.
				placesCount += Data.Instance.People.SelectMany(p => p.SpouseRelationships, (p, sev) => new {p, sev}).SelectMany(a => a.sev.AllFacts, (a, fact) => new {a, fact}).Where(a => !String.IsNullOrWhiteSpace(a.fact.PlaceDetails.Description)).Select(a => a.a.sev).Count() / 2;
				return placesCount;
			}
		}


		internal static int AddressesCount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				var addressesCount = 0;
				// Counts addresses, not facts: a fact with two non-blank address summaries adds 2.
				addressesCount = Data.Instance.People.SelectMany(p => p.Facts, (p, ev) => new {p, ev}).SelectMany(a => a.ev.Addresses.Addresses, (a, add) => new {a, add}).Where(a => !String.IsNullOrWhiteSpace(a.add.TextSummary)).Select(a => a.a.ev).Count();
				addressesCount += Data.Instance.People.SelectMany(p => p.LDSFacts, (p, ev) => new {p, ev}).SelectMany(a => a.ev.Addresses.Addresses, (a, add) => new {a, add}).Where(a => !String.IsNullOrWhiteSpace(a.add.TextSummary)).Select(a => a.a.ev).Count();
				// Spouse-relationship addresses are halved with integer division, like the other
				// relationship totals.
				addressesCount += Data.Instance.People.SelectMany(p => p.SpouseRelationships, (p, sev) => new {p, sev}).SelectMany(a => a.sev.AllFacts, (a, fact) => new {a, fact}).SelectMany(a => a.fact.Addresses.Addresses, (a, add) => new {a, add}).Where(a => !String.IsNullOrWhiteSpace(a.add.TextSummary)).Select(a => a.a.a.sev).Count() / 2;
				return addressesCount;
			}
		}


		internal static string CitedFactsPercentage
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				double citedFactsPercentage;

				// Each read of TotalFactsCount or CitationsCount re-runs its queries. The ratio is
				// not capped, so more citations than facts gives a value above 100%.
				if (TotalFactsCount > 0) 
				{
					// For example, 3 citations over 8 facts gives 0.375, which is shown as
					// "37.5%"; 1 over 3 gives "33.3%". The number is formatted with the current
					// culture's decimal separator.
					citedFactsPercentage = (double) CitationsCount/(double) TotalFactsCount;
					if (LocalizationManager.CurrentUIFlowDirection == System.Windows.FlowDirection.RightToLeft)
					{
						// The right-to-left branch here produces the same string as the
						// left-to-right one.
						return String.Format(CultureInfo.CurrentCulture, "{0}%", Math.Round(citedFactsPercentage * 100, 1));
					}
					return String.Format(CultureInfo.CurrentCulture, "{0}%", Math.Round(citedFactsPercentage * 100, 1));
				}

				if (LocalizationManager.CurrentUIFlowDirection == System.Windows.FlowDirection.RightToLeft)
				{
					// The format string has no placeholder, so the 0 argument is ignored and the
					// literal text is returned.
					return String.Format(CultureInfo.CurrentCulture, "None%", 0);
				}

				// The concatenation yields "{0}  %", so this returns "0" followed by two spaces
				// and "%".
				return String.Format(CultureInfo.CurrentCulture, "{0} " + " %", 0);
			}
		}

		internal static string TotalProgressPercentage
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				var numberOfImportantDataInputItemsEntered = CountImportantInputDataItems();
				double totalProgressPercentage;

				// The denominator weights each living person by 4, each deceased person by 6, each
				// marriage by 2 and each divorce by 1. For example, 2 living, 1 deceased and 1
				// marriage give 8 + 6 + 2 = 16, so 12 items entered show as 75%.
				totalProgressPercentage = (double) numberOfImportantDataInputItemsEntered/(double) (LivingCount*4 + DeceasedCount*6 + MarriagesCount*2 + DivorcesCount*1); //2 for each marriage; 1 for each divorce

				// The numerator counts relationship items without halving, so the ratio can pass
				// 1; it is capped at 100%.
				if (totalProgressPercentage > 1)
				{
					totalProgressPercentage = 1;
				}

				// With no people, every term is zero and 0/0 yields NaN, which is reported as 0%.
				if (double.IsNaN(totalProgressPercentage))
				{
					totalProgressPercentage = 0;
				}

				if (LocalizationManager.CurrentUIFlowDirection == System.Windows.FlowDirection.RightToLeft)
				{
					return String.Format(CultureInfo.CurrentCulture, "{0}%", Math.Round(totalProgressPercentage*100, 1));
				}
				return String.Format(CultureInfo.CurrentCulture, "{0}%", Math.Round(totalProgressPercentage*100, 1));
			}
		}


		#endregion


		#region Private Methods
		
		/// <summary>
		/// Adds up nine separate counts of filled-in data across all people and their spouse
		/// relationships. This sum is the numerator of TotalProgressPercentage. Unlike the totals
		/// above, the relationship-based counts here are not halved. Names equal to the localized
		/// Unknown text do not count.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static int CountImportantInputDataItems()
		{
			int numberOfImportantDataInputItemsEntered = 0;

			//Relationships with a marriage place
			numberOfImportantDataInputItemsEntered += Data.Instance.People.SelectMany(p => p.SpouseRelationships).Where(spouseRel => !String.IsNullOrWhiteSpace(spouseRel.Marriage.PlaceDetails.Description)).Count();

			//Relationships with a marriage date
			numberOfImportantDataInputItemsEntered += Data.Instance.People.SelectMany(p => p.SpouseRelationships).Where(spouseRel => spouseRel.Marriage.FactDate.StartDate.HasValue && spouseRel.Marriage.FactDate.StartDate > DateTime.MinValue).Count();

			//Divorces with a date
			numberOfImportantDataInputItemsEntered += Data.Instance.People.SelectMany(p => p.SpouseRelationships).Where(spouseRel => spouseRel.SpouseModifier == SpouseModifier.Former).Where(spouseRel => spouseRel.Divorce.FactDate.StartDate.HasValue && spouseRel.Divorce.FactDate.StartDate > DateTime.MinValue).Count();

			//Number of people who have names entered
			numberOfImportantDataInputItemsEntered += Data.Instance.People.Count(p => (!String.IsNullOrWhiteSpace(p.PrimaryName.Names)) && (p.PrimaryName.Names != Resources.Unknown));

			//Number of people who have a last name entered
			numberOfImportantDataInputItemsEntered += Data.Instance.People.Count(p => (!String.IsNullOrWhiteSpace(p.PrimaryName.Surname)));

			//Add to total number of important input  items the number of people whose birth year is listed
			numberOfImportantDataInputItemsEntered += Data.Instance.People.Count(p => p.Birth.FactDate.StartDate.HasValue);

			//Add to total number of important input  items the number of people whose birth Place is listed
			numberOfImportantDataInputItemsEntered += Data.Instance.People.Count(p => (!String.IsNullOrWhiteSpace(p.Birth.PlaceDetails.Description)));

			//Add to total number of important input  items the number of deceased people whose death year is listed
			numberOfImportantDataInputItemsEntered += Data.Instance.People.Count(p => (!p.IsLiving) && (p.Death.FactDate.StartDate.HasValue));
					
			//Add to total number of important input  items the number of deceased people whose death Place is listed
			numberOfImportantDataInputItemsEntered += Data.Instance.People.Count(p => (!p.IsLiving) && (!String.IsNullOrWhiteSpace(p.Death.PlaceDetails.Description)));

			// Birth items are counted for every person, while death items are counted only for
			// people who are not living.
			return numberOfImportantDataInputItemsEntered;
		}
		
		#endregion
		
	}
}
