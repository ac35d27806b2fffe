/*
 * Computes marriage statistics for the whole tree by querying Data.Instance.People: couple and
 * divorce totals, most-married people by gender, marriage counts per decade and per month, and the
 * youngest and oldest people at first marriage together with their dated marriages. Every member
 * is static and reads the shared people collection afresh, with no caching. The count,
 * most-married and grouped queries are deferred and rerun on each enumeration, while the age lists
 * copy their results with ToList. The SpouseOf properties rerun the matching age list and take its
 * top person, so they depend on that list's ordering.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Telvozo.MyFamilyTree
{
	#region class MarriageStatistics
	public class MarriageStatistics
	{
		#region statistic counts
		/// <summary>
		/// Counts the spouse entries on all people and halves them, which assumes each couple
		/// appears on both partners; integer division truncates, so 7 entries give 3.
		/// </summary>
		internal static int MarriagesCount
		{
			get
			{
				return
				(
					from
						p
					in
						Data.Instance.People
					from
						s
					in
						p.SpouseRelationships
					select
						s
				)
				.Count() / 2;
			}
		}
		/// <summary>
		/// Uses the same halving as MarriagesCount, limited to relationships marked Former; if only
		/// one partner carries the Former marker, the odd total is rounded down.
		/// </summary>
		internal static int DivorcesCount
		{
			get
			{
				return
				(
					from
						p
					in
						Data.Instance.People
					from
						s
					in
						p.SpouseRelationships
					where
						s.SpouseModifier == SpouseModifier.Former
					select
						s
				)
				.Count() / 2;
			}
		}
		#endregion

		#region lists
		/// <summary>
		/// This query is deferred and re-evaluated on each enumeration. IsPrivate != true lets
		/// every value except true through. People with no spouses are dropped, and ties in spouse
		/// count keep their order in People because the LINQ descending sort is stable.
		/// </summary>
		internal static IOrderedEnumerable<Person> MostMarriedMale
		{
			get
			{
				return
				(
					from
						p
					in
						Data.Instance.People
					where
						p.Privacy.IsPrivate != true
					where
						p.Biology.Gender == Gender.Male
					where
						p.Spouses.Count() > 0
					orderby
						p.Spouses.Count() descending
					select
						p
				);
			}
		}
		/// <summary>
		/// Mirrors MostMarriedMale for Gender.Female, with the same privacy filter and tie order.
		/// </summary>
		internal static IOrderedEnumerable<Person> MostMarriedFemale
		{
			get
			{
				return
				(
					from
						p
					in
						Data.Instance.People
					where
						p.Privacy.IsPrivate != true
					where
						p.Biology.Gender == Gender.Female
					where
						p.Spouses.Count() > 0
					orderby
						p.Spouses.Count() descending
					select
						p
				);
			}
		}
		#endregion

		/// <summary>
		/// Marriages without a known decade are skipped. Groups are sorted by the decade value
		/// itself, before it is turned into a current-culture string.
		/// </summary>
		internal static IEnumerable<NameCount> MarriagesByDecadeCount
		{
			get
			{
				return

				from g in
				(
					from a in
					(
						from p in
						(
							from p in Data.Instance.People
							from srel in p.SpouseRelationships
							where string.CompareOrdinal(p.Id, srel.RelationTo.Id) < 0 // Each couple once, from one partner
							select new { p, srel } // All marriages
						)
						where p.srel.Marriage.FactDate.Decade.HasValue
						select new { decade = p.srel.Marriage.FactDate.Decade.Value, p = p.p } // Just decade info
					)
					group a.p by a.decade into g // Group by decade
					orderby g.Key // Order by key
					select g // Select group
				)
				select new NameCount { Name = g.Key.ToString(CultureInfo.CurrentCulture), Count = g.Count() };
			}
		}

		#region statistic lists
		/// <summary>
		/// Months are grouped by their text, so two spellings of one month form separate groups.
		/// The sort parses each name as a date in the current culture: "March" becomes "1 March
		/// 2000", whose Month is 3. A name the culture cannot parse makes DateTime.Parse throw when
		/// the result is enumerated.
		/// </summary>
		internal static IEnumerable<NameCount> MarriagesByMonthCount
		{
			get
			{
				return
				(
					from g in
					(
						from a in
						(
							from p in
							(
								from p in Data.Instance.People
								from srel in p.SpouseRelationships
								where string.CompareOrdinal(p.Id, srel.RelationTo.Id) < 0 // Each couple once, from one partner
								select new { p, srel } // All marriages
							)
							where p.srel.Marriage.FactDate.Month != null
							select new { month = p.srel.Marriage.FactDate.Month, p = p.p } // Just month info
						)
						group a.p by a.month into g // Group by month
						orderby DateTime.Parse("1 " + g.Key + " 2000", CultureInfo.CurrentCulture, DateTimeStyles.None).Month // Order by string as month name
						select g // Select group
					)
					select new NameCount { Name = g.Key, Count = g.Count() } // Select details
				);
			}
		}
		/// <summary>
		/// Like the oldest lists, this list filters out private people. ToList takes a
		/// snapshot.
		/// </summary>
		internal static IEnumerable<Person> YoungestMaleWhenMarried
		{
			// Ranks by AgeAtFirstMarriage ascending. People without a computed age are excluded,
			// and equal ages keep their People order.
			get
			{
				return
				(
					from p in Data.Instance.People
					where p.Privacy.IsPrivate != true
					where p.Biology.Gender == Gender.Male
					where p.AgeAtFirstMarriage.HasValue
					orderby p.AgeAtFirstMarriage
					select p
				)
				.ToList();
			}
		}
		internal static IEnumerable<Person> YoungestFemaleWhenMarried
		{
			// Same query as YoungestMaleWhenMarried, filtered on Gender.Female.
			get
			{
				return
				(
					from p in Data.Instance.People
					where p.Privacy.IsPrivate != true
					where p.Biology.Gender == Gender.Female
					where p.AgeAtFirstMarriage.HasValue
					orderby p.AgeAtFirstMarriage
					select p
				)
				.ToList();
			}
		}
		internal static IEnumerable<Person> OldestMaleWhenMarried
		{
			// Descending order puts the greatest first-marriage age first; otherwise this matches
			// YoungestMaleWhenMarried.
			get
			{
				return
				(
					from p in Data.Instance.People
					where p.Privacy.IsPrivate != true
					where p.Biology.Gender == Gender.Male
					where p.AgeAtFirstMarriage.HasValue
					orderby p.AgeAtFirstMarriage descending
					select p
				)
				.ToList();
			}
		}
		internal static IEnumerable<Person> OldestFemaleWhenMarried
		{
			// Same query as OldestMaleWhenMarried, filtered on Gender.Female.
			get
			{
				return
				(
					from p in Data.Instance.People
					where p.Privacy.IsPrivate != true
					where p.Biology.Gender == Gender.Female
					where p.AgeAtFirstMarriage.HasValue
					orderby p.AgeAtFirstMarriage descending
					select p
				)
				.ToList();
			}
		}
		internal static IEnumerable<SpouseRelationship> SpouseOfOldestMaleWhenMarried
		{
			// Returns null, not an empty list, when no one qualifies, so callers must check for
			// null. Only marriages whose dates can be used in statistics are kept, and they are
			// listed earliest first (the first marriage, by which the person is ranked), so StartDate is read only after that filter.
			get
			{
				// Each reference to OldestMaleWhenMarried reruns its full query and ToList, here
				// twice. The person taken is the head of that list, and all of that person's dated
				// marriages are returned, not only the first.
				if (OldestMaleWhenMarried.Count() > 0)
					return
					(
						from relationship in OldestMaleWhenMarried.FirstOrDefault().SpouseRelationships
						where relationship.Marriage.FactDate.CanUseInStatistics
						orderby relationship.Marriage.FactDate.StartDate.Value
						select relationship
					)
					.ToList();
				else
					return null;
			}
		}
		internal static IEnumerable<SpouseRelationship> SpouseOfOldestFemaleWhenMarried
		{
			get
			{
				// Works like SpouseOfOldestMaleWhenMarried, using the head of
				// OldestFemaleWhenMarried.
				if (OldestFemaleWhenMarried.Count() > 0)
					return
					(
						from relationship in OldestFemaleWhenMarried.FirstOrDefault().SpouseRelationships
						where relationship.Marriage.FactDate.CanUseInStatistics
						orderby relationship.Marriage.FactDate.StartDate.Value
						select relationship
					)
					.ToList();
				else
					return null;
			}
		}
		internal static IEnumerable<SpouseRelationship> SpouseOfYoungestFemaleWhenMarried
		{
			get
			{
				// Works like SpouseOfOldestMaleWhenMarried, using the youngest female list, which
				// is also queried twice.
				if (YoungestFemaleWhenMarried.Count() > 0)
					return
					(
						from relationship in YoungestFemaleWhenMarried.FirstOrDefault().SpouseRelationships
						where relationship.Marriage.FactDate.CanUseInStatistics
						orderby relationship.Marriage.FactDate.StartDate.Value
						select relationship
					)
					.ToList();
				else
					return null;
			}
		}
		internal static IEnumerable<SpouseRelationship> SpouseOfYoungestMaleWhenMarried
		{
			get
			{
				// Works like SpouseOfOldestMaleWhenMarried, using the head of
				// YoungestMaleWhenMarried.
				if (YoungestMaleWhenMarried.Count() > 0)
					return
					(
						from relationship in YoungestMaleWhenMarried.FirstOrDefault().SpouseRelationships
						where relationship.Marriage.FactDate.CanUseInStatistics
						orderby relationship.Marriage.FactDate.StartDate.Value
						select relationship
					)
					.ToList();
				else
					return null;
			}
		}
		#endregion
	}
	#endregion
}
