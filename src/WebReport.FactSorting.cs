using System;
using System.Collections.Generic;
using System.Linq;

namespace Telvozo.MyFamilyTree
	{
	/// <summary>
	/// This class contains functions to generate a web report.
	/// </summary>
	public static partial class WebReport
		{ // Functions >>

	#region - SortFacts -

		/// <summary>
		/// This function filters facts that happened before birth.
		/// </summary>
		/// <param name="person">The person to filter</param>
		/// <returns>Facts for a person that happened before birth</returns>
		private static List<Fact> SortFacts(Person person)
			{
			String[] aDontReport = { Fact.LATTER_DAY_TEMPLE_PERSONNEL };
			// Only dated facts are fetched; temple personnel facts are excluded from every one of
			// these date filters.
			List<Fact> facts = person.KnownFacts(false, false, (Boolean?)true, false, false, false, false, false, null, null, aDontReport, FactContainer.DATE);
			// Sorting happens before filtering, so the returned list keeps date order.
			facts = Person.SortFactsByDate(facts);

			return facts.Where(fact =>
				{
				DateTime? start = fact.FactDate.StartDate;
				DateTime? end = person.Birth.FactDate.StartDate;
				// A fact with no start date, or a person with no birth start date, gives a null
				// comparison that is false, so such facts are always dropped rather than placed
				// before birth.
				return start < end;
				}).ToList();
			}

	#endregion - SortFacts -

	#region - SortFactsAfterDeath -

		/// <summary>
		/// This function filters facts that happened after death.
		/// </summary>
		/// <param name="person">The person to filter</param>
		/// <returns>Facts for a person that happened after death</returns>
		private static List<Fact> SortFactsAfterDeath(Person person)
			{
			String[] aDontReport = { Fact.LATTER_DAY_TEMPLE_PERSONNEL };
			List<Fact> facts = person.KnownFacts(false, false, (Boolean?)true, false, false, false, false, false, null, null, aDontReport, FactContainer.DATE);
			facts = Person.SortFactsByDate(facts);

			return facts.Where(fact =>
				{
				DateTime? start = fact.FactDate.StartDate;
				DateTime? end = person.Death.FactDate.StartDate;
				// Lifted comparison on nullable dates: if either start date is null the fact is
				// excluded, so a person with no dated death yields an empty list.
				return start > end;
				}).ToList();
			}

	#endregion - SortFactsAfterDeath -

	#region - SortFactsBeforeDeath -

		/// <summary>
		/// This function filters facts that happened before death.
		/// </summary>
		/// <param name="person">The person to filter</param>
		/// <returns>Facts for a person that happened before death</returns>
		private static List<Fact> SortFactsBeforeDeath(Person person)
			{
			String[] aDontReport = { Fact.LATTER_DAY_TEMPLE_PERSONNEL };
			List<Fact> facts = person.KnownFacts(false, false, (Boolean?)true, false, false, false, false, false, null, null, aDontReport, FactContainer.DATE);
			facts = Person.SortFactsByDate(facts);

			return facts.Where(fact =>
				{
				DateTime? start = fact.FactDate.StartDate;
				DateTime? end = person.Death.FactDate.StartDate;
				// Same null rule as the after-death filter; a fact on the exact death start date
				// is neither before nor after death and appears in neither list.
				return start < end;
				}).ToList();
			}

	#endregion - SortFactsBeforeDeath -

		} // Functions <<
	} // class
