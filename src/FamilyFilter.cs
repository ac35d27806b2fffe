using System;
using Settings = Telvozo.MyFamilyTree.Properties.Settings;
using Telvozo.MyFamilyTreeLocalization.Properties;

namespace Telvozo.MyFamilyTree
{
	public class FamilyFilter : Filter
	{
		private int? _maximumAge;
		private int? _minimumAge;
		private DateTime? _filterDate;

		/// <summary>
		/// Checks run in order and the first match wins. Surname and age are always searched; the
		/// other fields are searched only while their column setting is on.
		/// </summary>
		public override bool FilterCallback(object item)
		{
			var IndiRecord = item as Person;
			if (IndiRecord == null)
				return false;

			// this is word matching
			if (Settings.Default.Column_Name)
				if (Matches(IndiRecord.PrimaryName.FirstName))
					return true;

			if (Settings.Default.Column_Nickname)
				if (Matches(IndiRecord.PrimaryName.Nickname))
					return true;

			if (Matches(IndiRecord.PrimaryName.Surname))
				return true;

			if (Settings.Default.Column_Suffix)
				if(Matches(IndiRecord.PrimaryName.Suffix))
					return true;

			if (Settings.Default.Column_Prefix)
				if (Matches(IndiRecord.PrimaryName.Prefix))
					return true;

			if (Settings.Default.Column_BirthPlace)
				if(Matches(IndiRecord.Birth.PlaceDetails.Description))
					return true;

			if (Settings.Default.Column_DeathPlace)
				if(Matches(IndiRecord.Death.PlaceDetails.Description))
					return true;

			if (Matches(IndiRecord.Age))
				return true;

			// match by month and day of birth
			if (MatchesMonth(IndiRecord.Birth.FactDate.StartDate) && MatchesDay(IndiRecord.Birth.FactDate.StartDate))
				return true;

			// match by date of death
			if (Settings.Default.Column_DateOfDeath)
				if (MatchesDate(IndiRecord.Death.FactDate.StartDate))
					return true;

			// These keywords end the check here, so blood group and eye colour are never searched
			// for these texts.
			if (FilterText==Resources.Deceased)
				return !IndiRecord.IsLiving;

			if(FilterText==Resources.Living)
				return IndiRecord.IsLiving;

			// Compares the filter text with the person's localized gender, so only that gender
			// passes.
			if(FilterText==Resources.Male)
				return FilterText==IndiRecord.Biology.Gender.LocalizedValue();
				
			if(FilterText==Resources.Female)
				return FilterText==IndiRecord.Biology.Gender.LocalizedValue();
			
			if (Settings.Default.Column_BloodGroup)
			    if (Matches(IndiRecord.Biology.BloodGroup.LocalizedValue()))
					return true;
			
			if (Settings.Default.Column_EyeColor)
			    if (Matches(IndiRecord.Biology.LeftEyeColor.LocalizedValue()))
					return true;
			
			if (Settings.Default.Column_EyeColor)
			    if (Matches(IndiRecord.Biology.RightEyeColor.LocalizedValue()))
					return true;
			
			return false;
		}
		
		// allow user to enter a single date to search for
		public bool MatchesDate(DateTime? date)
		{
			if (date == null)
				return false;

			if (FilterText == null)
				return false;

			// Compared as the current culture's short date text, so the filter must be typed in
			// that form.
			return String.Compare(date.Value.ToShortDateString(), FilterText, true, System.Globalization.CultureInfo.CurrentCulture) == 0;
		}

		// allow user to enter a year to search for, e.g. all people born in year 1960
		public bool MatchesYear(DateTime? date)
		{
			if (date == null)
				return false;

			if (FilterText == null)
				return false;

			return String.Compare( date.Value.Year.ToString(System.Globalization.CultureInfo.CurrentCulture), FilterText, true, System.Globalization.CultureInfo.CurrentCulture) == 0;
		}

		// allow user to search by month e.g show all people who were born in April
		public bool MatchesMonth(DateTime? date)
		{
			if (date == null || !_filterDate.HasValue)
				return false;

		    return date.Value.Month == _filterDate.Value.Month;
		}

		// allow user to search by day e.g show all people who were born on 20th
		public bool MatchesDay(DateTime? date)
		{
            if (date == null || !_filterDate.HasValue)
				return false;

		    return date.Value.Day == _filterDate.Value.Day;
		}

		// match by age e.g.
		// "30" will just show people exactly 30 
		// "30-40" will show anyone whose age is 30 to 40 inclusive
		// age can be null
		public bool Matches(int? age)
		{
			// Ages come from ParseAge. "30" sets only the minimum, "30-40" sets both, and "30s"
			// sets only the maximum, which the last rule reads as 30 or older.
			if (age == null)
				return false;

			// exact match on age
			if (_minimumAge != null && age.Value == _minimumAge.Value)
				return true;

			// inclusive range "30-40"
			if (_minimumAge != null && _maximumAge != null && age >= _minimumAge && age <= _maximumAge)
				return true;

			// only one limit given: anyone whose age is that limit or greater
			if (_minimumAge == null && _maximumAge != null && age.Value >= _maximumAge)
				return true;

			return false;
		}
                			
		public override void Parse(string text)
		{
			base.Parse(text);
			// Clear earlier values first, because each parse sets only what the new text contains.
			_filterDate = null;
			_minimumAge = null;
			_maximumAge = null;
			ParseDate();
			ParseAge();
		}

		// apply age filter
		// allow user to search by age
		private void ParseAge()
		{
			int parsedValue;

			// "30-40" and "30s" fail this parse and are handled below.
			if (int.TryParse(FilterText, out parsedValue))
			{
				_minimumAge = parsedValue;
			}

			if (FilterText.Contains("-"))
			{
				// "30-40" splits into "30" and "40". With more dashes, only the first two parts
				// are used.
				var rangeSplit = FilterText.Split(new[]{'-'});

				if (int.TryParse(rangeSplit[0], out parsedValue))
				{
					_minimumAge = parsedValue;
				}

				if (int.TryParse(rangeSplit[1], out parsedValue))
				{
					_maximumAge = parsedValue;
				}
			}

			// "30s" fails the plain number parse, so only the maximum is set, to 30.
			if (FilterText.EndsWith("s", System.StringComparison.CurrentCulture))
			{
				if (int.TryParse(FilterText.Substring(0, FilterText.Length - 1), out parsedValue))
				{
					_maximumAge = parsedValue;
				}
			}
		}

		private void ParseDate()
		{
			DateTime parsedDate;
			
			if (DateTime.TryParse(FilterText, out parsedDate))
			{
				_filterDate = parsedDate;
			}
		}
	}
}
