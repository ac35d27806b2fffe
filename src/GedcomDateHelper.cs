using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// Converts between GEDCOM date and time texts and CustomDate values, and decides which people
	/// are deceased. All members are static and the regexes and calendars are shared, read-only
	/// instances.
	/// </summary>
	internal class GedcomDateHelper
	{
		/// <summary>
		/// Matches any char which is a digit
		/// </summary>
		private static readonly Regex Number = new Regex(@"\d");

		/// <summary>
		/// Matches the string " B.C." and similar
		/// </summary>
		private static readonly Regex BeforeChrist = new Regex(@"\s+B\.?\s?C\.?$");

		/// <summary>
		/// Matches any GEDCOM descriptor
		/// </summary>
		private static readonly Regex Descriptor = new Regex(@"\b(ABT|BEF|AFT|CAL|EST|INT)\b");

		/// <summary>
		/// Matches the keywords of a date range (BET, AND)
		/// </summary>
		private static readonly Regex Range = new Regex(@"\b(BET|AND)\b");

		/// <summary>
		/// Matches the start part of a date range (prefix "BET ")
		/// </summary>
		private static readonly Regex RangeStart = new Regex(@"^BET\b");

		/// <summary>
		/// Matches the end part of a date range (infix " AND ")
		/// </summary>
		private static readonly Regex RangeEnd = new Regex(@"\bAND\b");

		/// <summary>
		/// Matches the escape \@#DGREGORIAN@
		/// </summary>
		private static readonly Regex GregorianEscape = new Regex(@"@#DGREGORIAN@");

		/// <summary>
		/// Matches the escape \@#DHEBREW@
		/// </summary>
		private static readonly Regex HebrewEscape = new Regex(@"@#DHEBREW@");

		/// <summary>
		/// Matches the escape \@#DJULIAN@
		/// </summary>
		private static readonly Regex JulianEscape = new Regex(@"@#DJULIAN@");

		/// <summary>
		/// Matches the escape \@#DFRENCH R@
		/// </summary>
		private static readonly Regex FrenchEscape = new Regex(@"@#DFRENCH R@");

		/// <summary>
		/// Matches the quarterly format, e.g. Q1/2014
		/// </summary>
		private static readonly Regex Quarterly = new Regex(@"(Q[1-4]|[1-4]Q)/");

		/// <summary>
		/// Matches date formats like mm/dd/yyyy or dd/mm/yyyy (depending on culture)
		/// </summary>
		private static readonly Regex FullNumericalDate = new Regex(@"\d{1,2}/\d{1,2}/\d{4}");

		/// <summary>
		/// Matches double date values, e.g. 1699/00
		/// </summary>
		private static readonly Regex DoubleDate = new Regex(@"\d{3,4}/\d{2}$");

		/// <summary>
		/// Full text date (including day and month), e.g. 5 MAY 2014
		/// </summary>
		private static readonly Regex FullTextDate = new Regex(@"\d{1,2}\s+[A-Z]{3,}\s+\d{1,4}");

		/// <summary>
		/// Short gregorian month, e.g. JAN, FEB
		/// </summary>
		private static readonly Regex ShortGregorianMonths = new Regex(@"\b(JAN|FEB|MAR|APR|MAY|JUN|JUL|AUG|SEP|OCT|NOV|DEC)\b");

		/// <summary>
		/// Long gregorian month, e.g. NOVEMBER
		/// </summary>
		private static readonly Regex LongGregorianMonths = new Regex(@"\b(JANUARY|FEBRUARY|MARCH|APRIL|MAY|JUNE|JULY|AUGUST|SEPTEMBER|OCTOBER|NOVEMBER|DECEMBER)\b");

		/// <summary>
		/// Short republican month, e.g. PLUV
		/// </summary>
		private static readonly Regex ShortFrenchMonths = new Regex(@"\b(VEND|BRUM|FRIM|NIVO|PLUV|VENT|GERM|FLOR|PRAI|MESS|THER|FRUC|COMP)\b");

		/// <summary>
		/// Long republican month, e.g. MESSIDOR
		/// </summary>
		private static readonly Regex LongFrenchMonths = new Regex(@"\b(VENDEMIAIRE|BRUMAIRE|FRIMAIRE|NIVOSE|PLUVIOSE|VENTOSE|GERMINAL|FLOREAL|PRAIRIAL|MESSIDOR|THERMIDOR|FRUCTIDOR)\b");

		/// <summary>
		/// Short hebrew month, e.g. NSN, SVN
		/// </summary>
		private static readonly Regex ShortHebrewMonths = new Regex(@"\b(TSH|CSH|KSL|TVT|SHV|ADR|ADS|NSN|IYR|SVN|TMZ|AAV|ELL)\b");

		/// <summary>
		/// Long hebrew month, e.g. TEVET
		/// </summary>
		private static readonly Regex LongHebrewMonths = new Regex(@"\b(TISHRI|HESHVAN|KISLEV|TEVET|SHEVAT|ADAR|NISAN|IYAR|SIVAN|TAMMUZ|ELUL)\b");

		/// <summary>
		/// One instance per calendar, used for month and year arithmetic so that "end of period"
		/// values follow that calendar's month lengths.
		/// </summary>
		private static readonly Calendar GregorianCalendar = new GregorianCalendar();
		private static readonly Calendar HebrewCalendar = new HebrewCalendar();
		private static readonly Calendar JulianCalendar = new JulianCalendar();

		/// <summary>
		/// Fixed en-GB culture so that numeric dates read as dd/mm/yyyy and English month names
		/// parse whatever the user's culture is. Passing false ignores user overrides of that
		/// culture.
		/// </summary>
		private static readonly CultureInfo GBCultureInfo = new CultureInfo("en-GB", false);


		/// <summary>
		/// Entry point for decoding. It never throws: any exception is logged and the untouched
		/// input is returned as Text. An empty or whitespace input returns an empty CustomDate.
		/// </summary>
		internal static CustomDate GetDate(string data)
		{
			CustomDate date = new CustomDate();
			try
			{
				// Upper-casing is required because every keyword and month regex below matches
				// upper case only.
				var preparedData = data.ToUpperInvariant().Trim();
				if (String.IsNullOrEmpty(preparedData))
				{
					return date;
				}

				// A value that both starts with "@#D" and ends with "@" loses its first and last
				// character, so the escape text no longer sits in its outer @ pair.
				if (preparedData.StartsWith("@#D", StringComparison.OrdinalIgnoreCase) && preparedData.EndsWith("@", StringComparison.OrdinalIgnoreCase))
				{
					preparedData = preparedData.Substring(1, preparedData.Length - 2);
				}

				//no digits, so the date is kept as text
				if (!Number.IsMatch(preparedData))
				{
					// A text without any digit cannot hold a year, so it is stored verbatim,
					// upper-cased and trimmed.
					date.Text = preparedData;
					return date;
				}

				//Handling of Quarterly Format (Q1/2014 etc.)
				if (Quarterly.IsMatch(preparedData))
				{
					// The quarter is rewritten into an "ABT <month> <year>" text and parsed as a
					// single date, so a quarter never becomes a range.
					return ParseSingleDate(ParseQuarterly(preparedData));
				}

				//Handling of date ranges ("BET xxx AND xxx" or "xxx-xxx")
				var dateArray = preparedData.Split('-');
				// A dash counts as a range separator only with exactly two parts of more than four
				// characters each. "JAN 1900-FEB 1901" is a range, while "1900-1910" (4 characters
				// per side) falls through to single-date parsing.
				if ((RangeStart.IsMatch(preparedData) && RangeEnd.IsMatch(preparedData)) || (dateArray.Length == 2 && dateArray[0].Length > 4 && dateArray[1].Length > 4))
				{
					// The second argument selects splitting on '-' rather than on the BET/AND
					// keywords.
					return ParseDateRange(preparedData, dateArray.Length == 2);
				}

				return ParseSingleDate(preparedData);
			}
			catch (Exception e)
			{
				Logger.LogException(e);
				date.Text = data;
				Logger.LogInformation(Properties.Resources.GedcomDateParseDateInformation + data);
				return date;
			}
		}

		#region Methods related to ConvertGedcomDateToCustomDate (GEDCOM decoding)

		/// <summary>
		/// Parses a date range string into a CustomDate object.
		/// </summary>
		/// <param name="value">A string from a GEDCOM file, containing a date range.</param>
		/// <param name="dashSeparator">if set to <c>true</c> the range is separated by a dash.</param>
		/// <returns>The CustomDate, filled with the date.</returns>
		private static CustomDate ParseDateRange(string value, bool dashSeparator)
		{
			var date = new CustomDate();
			string startDate = string.Empty;
			string endDate = string.Empty;

			// Splitting "BET 1900 AND 1910" on the keywords leaves an empty leading element, which
			// the filter below drops.
			var values = dashSeparator ? value.Split('-') : Range.Split(value);

			for (int i = 0; i < values.Length; i++)
			{
				// The keywords are removed again because the dash split leaves them inside the
				// parts.
				values[i] = Range.Replace(values[i], string.Empty);
			} //remove boiler plate text (BET, AND)

			values = values.Where(s => !String.IsNullOrEmpty(s)).ToArray(); //removes empty array elements

			// With more than two parts, neither bound is taken and both stay empty.
			switch (values.Length)
			{
				case 1: //startDate only, no endDate
					startDate = values[0];
					break;
				case 2: //startDate and endDate
					startDate = values[0];
					endDate = values[1];
					break;
			}

			// Only the start of each parsed side is kept. A side like "1900", which alone would
			// span a whole year, contributes just 1 Jan 1900.
			date.StartDate = ParseSingleDate(startDate).StartDate;

			date.EndDate = ParseSingleDate(endDate).StartDate;

			// The result is always flagged as a range, even when only one side was found.
			date.IsDateRange = true;

			return date;
		}

		/// <summary>
		/// Parses a single date which is either gregorian (\@#DGREGORIAN@), hebrew (\@#DHEBREW@), french republican or julian (\@#DJULIAN@)
		/// </summary>
		/// <param name="value">The date string which has to be parsed</param>
		/// <returns>The date, filled into a CustomDate object.</returns>
		private static CustomDate ParseSingleDate(string value)
		{
			CustomDate outputDate = null;

			// The descriptor is read before it is removed from the text, because the calendar
			// parsers only see the stripped value.
			var dateDescriptor = ParseDateDescriptor(value);

			var preparedDate = Descriptor.Replace(value, string.Empty).Trim();

			// BEF and AFT name a single point, so month or year values are not widened into a
			// range for them.
			bool forceSingleDate = (dateDescriptor == SingleDateDescriptor.After) || (dateDescriptor == SingleDateDescriptor.Before);

			// The Julian check comes first, so a double date such as "1699/00" is always treated
			// as Julian, whatever month names it holds.
			if (JulianEscape.IsMatch(preparedDate) || DoubleDate.IsMatch(preparedDate))
			{
				outputDate = ParseJulianDate(preparedDate, forceSingleDate, dateDescriptor);
			}
			else if (ShortHebrewMonths.IsMatch(preparedDate) || LongHebrewMonths.IsMatch(preparedDate) || HebrewEscape.IsMatch(preparedDate))
			{
				outputDate = ParseHebrewDate(preparedDate, forceSingleDate, dateDescriptor);
			}
			else if (ShortFrenchMonths.IsMatch(preparedDate) || LongFrenchMonths.IsMatch(preparedDate))
			{
				outputDate = ParseFrenchRepublicanDate(preparedDate, forceSingleDate, dateDescriptor);
			}
			else
			{
				outputDate = ParseGregorianDate(preparedDate, forceSingleDate, dateDescriptor);
			}

			// Any Text from a calendar parser means the value was not understood. The full
			// original value, including its descriptor, replaces that partial result.
			if (!String.IsNullOrWhiteSpace(outputDate.Text))
			{
				outputDate = new CustomDate();
				outputDate.Text = value;
				return outputDate;
			}

			// A descriptor is attached only to single dates, because a widened month or year
			// already carries the range flag.
			if (!outputDate.IsDateRange)
			{
				outputDate.Descriptor = dateDescriptor;
			}

			return outputDate;
		}

		/// <summary>
		/// Parses the date.
		/// </summary>
		/// <param name="value">A string from a GEDCOM file, containing a single gregorian date.</param>
		/// <param name="forceSingleDate">check if we're parsing a date range or a single date</param>
		/// <param name="descriptor">The descriptor of the date; After moves the start to the end of the given period</param>
		/// <returns>The CustomDate, filled with the date.</returns>
		private static CustomDate ParseGregorianDate(string value, bool forceSingleDate = false, SingleDateDescriptor descriptor = SingleDateDescriptor.None)
		{
			var customDate = new CustomDate();
			customDate.CalendarDescriptor = CalendarDescriptor.GregorianCalendar;

			value = GregorianEscape.Replace(value, string.Empty).Trim();
			// Only a trailing B.C. marker counts. The flag is set explicitly in both branches so
			// the result never depends on the default.
			if (BeforeChrist.IsMatch(value))
			{
				value = BeforeChrist.Replace(value, string.Empty);
				customDate.IsStartBC = true;
			}
			else
			{
				customDate.IsStartBC = false;
			}
			value = value.Trim();

			//full numerical date
			if (FullNumericalDate.IsMatch(value))
			{
				value = FullNumericalDate.Match(value).ToString();
				// The en-GB culture makes "05/04/2014" read as 5 April 2014, not May 4.
				customDate.StartDate = DateTime.Parse(value, GBCultureInfo);
				return customDate;
			}

			//full text date with month name (d MMM yyyy)
			if (FullTextDate.IsMatch(value) && (ShortGregorianMonths.IsMatch(value) || LongGregorianMonths.IsMatch(value)))
			{
				value = FullTextDate.Match(value).ToString();
				// A four-letter "SEPT" is reduced to "SEP" before parsing.
				if (value.Contains("SEPT"))
				{
					value = value.Replace("SEPT", "SEP");
				}
				customDate.StartDate = DateTime.Parse(value, GBCultureInfo);
				return customDate;
			}

			// The split is on single spaces, so doubled spaces create extra parts and the value
			// misses the two-part and one-part cases.
			string[] values = value.Split(' ');
			value = value.Trim();

			//month and year (MMM yyyy)
			if (values.Length == 2)
			{
				var month = CalendarMonthHelper.StringToGregorianMonth(values[0].Trim());
				var yearString = values[1].Trim();
				// A month of 0 means the word was not a Gregorian month. The length check keeps
				// the year to at most four digits.
				if (month != 0 && yearString.Length <= 4)
				{
					var year = int.Parse(yearString, CultureInfo.InvariantCulture);
					customDate.StartDate = new DateTime(year, month, 1);
					// AFT moves the start to the last day of the month. For example, AFT MAR 1900
					// gives 31 Mar 1900 (1 Apr minus one day).
					if (descriptor == SingleDateDescriptor.After)
					{
						customDate.StartDate = GregorianCalendar.AddMonths(customDate.StartDate.Value, 1);
						customDate.StartDate = GregorianCalendar.AddDays(customDate.StartDate.Value, -1);
					}
					if (forceSingleDate)
					{
						return customDate;
					}
					customDate.IsDateRange = true;
					// The range spans the whole month. For example, MAR 1900 gives 1 Mar to 31 Mar
					// 1900, and FEB 1900 ends on 28 Feb.
					customDate.EndDate = GregorianCalendar.AddMonths(customDate.StartDate.Value, 1);
					customDate.EndDate = GregorianCalendar.AddDays(customDate.EndDate.Value, -1);
					return customDate;
				}
			}

			//year only (yyyy)
			if (values.Length == 1)
			{
				var yearString = values[0].Trim();
				if (yearString.Length <= 4)
				{
					var year = int.Parse(yearString, CultureInfo.InvariantCulture);
					customDate.StartDate = new DateTime(year, 1, 1);
					if (descriptor == SingleDateDescriptor.After)
					{
						// AFT 1900 gives 31 Dec 1900.
						customDate.StartDate = GregorianCalendar.AddYears(customDate.StartDate.Value, 1);
						customDate.StartDate = GregorianCalendar.AddDays(customDate.StartDate.Value, -1);
					}
					if (forceSingleDate)
					{
						return customDate;
					}
					customDate.IsDateRange = true;
					// The year range ends on 1 Jan of the following year. For example, 1900 gives
					// 1 Jan 1900 to 1 Jan 1901.
					customDate.EndDate = GregorianCalendar.AddYears(customDate.StartDate.Value, 1);
					return customDate;
				}
			}

			// Anything not matched stays as text, which ParseSingleDate replaces with the full
			// original input.
			customDate.Text = value;
			return customDate;
		}

		/// <summary>
		/// Parses the date.
		/// </summary>
		/// <param name="value">A string from a GEDCOM file, containing a single republican french date.</param>
		/// <param name="forceSingleDate">check if we're parsing a date range or a single date</param>
		/// <param name="descriptor">The descriptor of the date; After moves the start to the end of the given period</param>
		/// <returns>The CustomDate, filled with the date.</returns>
		private static CustomDate ParseFrenchRepublicanDate(string value, bool forceSingleDate = false, SingleDateDescriptor descriptor = SingleDateDescriptor.None)
		{
			CustomDate customDate = new CustomDate();
			var originalValue = value;
			customDate.CalendarDescriptor = CalendarDescriptor.FrenchRepublicanCalendar;

			value = FrenchEscape.Replace(value, string.Empty); //clean value string from french republican identifiers
			value = value.Trim();

			string[] array = value.Split(' ');

			//dd MMM yyyy
			if (array.Length == 3)
			{
				var day = int.Parse(array[0].Trim(), CultureInfo.InvariantCulture);
				var month = CalendarMonthHelper.StringToFrenchMonth(array[1].Trim());
				var year = int.Parse(array[2].Trim(), CultureInfo.InvariantCulture);
				// Only republican years 1 to 13 and days up to 30 are converted here.
				if (month != 0 && year <= 13 && day <= 30)
				{
					customDate.StartDate = FrenchDateHelper.FrenchToDateTime(year, month, day);
					return customDate;
				}
			}

			//MMM yyyy
			if (array.Length == 2)
			{
				var month = CalendarMonthHelper.StringToFrenchMonth(array[0].Trim());
				var year = int.Parse(array[1].Trim(), CultureInfo.InvariantCulture);
				var lastDay = 30;
				if (month != 0)
				{
					if (month == 13)
					{
						// The thirteenth, complementary month has 6 days in years 3, 7 and 11 and
						// 5 days otherwise. That is its last day for the range end.
						lastDay = (year == 3 || year == 7 || year == 11) ? 6 : 5;
					}
					customDate.StartDate = FrenchDateHelper.FrenchToDateTime(year, month, 1);
					if (descriptor == SingleDateDescriptor.After)
					{
						// A year above 13 under AFT is returned as text and not converted.
						if (year > 13)
						{
							var textDate = new CustomDate();
							textDate.Text = value;
							return textDate;
						}
						// AFT moves the start to the last day of the month: day 30, or day 5 or 6
						// of month 13.
						customDate.StartDate = FrenchDateHelper.FrenchToDateTime(year, month, lastDay);
					}
					if (forceSingleDate)
					{
						return customDate;
					}
					customDate.IsDateRange = true;
					// The month range ends on day 30, or on day 5 or 6 for month 13.
					customDate.EndDate = FrenchDateHelper.FrenchToDateTime(year, month, lastDay);
					return customDate;
				}
			}

			//yyyy
			if (array.Length == 1)
			{
				var year = int.Parse(array[0].Trim(), CultureInfo.InvariantCulture);
				var lastDay = 5;
				// Years outside 1 to 13 fall through to the malformed-date text.
				if (year > 0 && year <= 13)
				{
					customDate.StartDate = FrenchDateHelper.FrenchToDateTime(year, 1, 1);
					if (year == 3 || year == 7 || year == 11)
					{
						lastDay = 6;
					}
					if (descriptor == SingleDateDescriptor.After)
					{
						// AFT on a year sets the start to the last complementary day of that year.
						// For example, AFT 3 gives year 3, month 13, day 6.
						customDate.StartDate = FrenchDateHelper.FrenchToDateTime(year, 13, lastDay);
					}
					if (forceSingleDate)
					{
						return customDate;
					}
					customDate.IsDateRange = true;
					// The year range ends on the last complementary day of that same year.
					customDate.EndDate = FrenchDateHelper.FrenchToDateTime(year, 13, lastDay);
					return customDate;
				}
			}

			// The original value, including any escape, is logged and kept as text.
			Logger.LogInformation(Properties.Resources.GedcomDateMalformatedDate + originalValue);
			customDate.Text = originalValue;
			return customDate;
		}

		/// <summary>
		/// Parses the date.
		/// </summary>
		/// <param name="value">A string from a GEDCOM file, containing a single hebrew date.</param>
		/// <param name="forceSingleDate">check if we're parsing a date range or a single date</param>
		/// <param name="descriptor">The descriptor of the date; After moves the start to the end of the given period</param>
		/// <returns>The CustomDate, filled with the date.</returns>
		private static CustomDate ParseHebrewDate(string value, bool forceSingleDate = false, SingleDateDescriptor descriptor = SingleDateDescriptor.None)
		{
			CustomDate customDate = new CustomDate();
			string temporaryString = value;
			customDate.CalendarDescriptor = CalendarDescriptor.HebrewCalendar;
			value = HebrewEscape.Replace(value, string.Empty);
			value = value.Trim();

			var array = value.Split(' ');

			//dd MMM yyyy
			if (array.Length >= 3)
			{
				var day = int.Parse(array[0].Trim(), CultureInfo.InvariantCulture);
				var month = CalendarMonthHelper.StringToHebrewMonth(array[1].Trim());
				var year = int.Parse(array[2].Trim(), CultureInfo.InvariantCulture);
				// The year is limited to four digits, and the day to 30 because Hebrew months have
				// 29 or 30 days.
				if (month != 0 && array[2].Trim().Length <= 4 && day <= 30)
				{
					// The month number must be valid in the HebrewCalendar numbering for that
					// year. Otherwise the DateTime constructor throws, and GetDate turns the input
					// into text.
					customDate.StartDate = new DateTime(year, month, day, HebrewCalendar);
					return customDate;
				}
			}

			//MMM yyyy
			if (array.Length == 2)
			{
				var month = CalendarMonthHelper.StringToHebrewMonth(array[0].Trim());
				var year = int.Parse(array[1].Trim(), CultureInfo.InvariantCulture);
				if (month != 0 && array[1].Trim().Length <= 4)
				{
					customDate.StartDate = new DateTime(year, month, 1, HebrewCalendar);
					if (descriptor == SingleDateDescriptor.After)
					{
						// Month and year steps use HebrewCalendar, so the period ends follow
						// Hebrew month and year lengths.
						customDate.StartDate = HebrewCalendar.AddMonths(customDate.StartDate.Value, 1);
						customDate.StartDate = HebrewCalendar.AddDays(customDate.StartDate.Value, -1);
					}
					if (forceSingleDate)
					{
						return customDate;
					}
					customDate.IsDateRange = true;
					customDate.EndDate = HebrewCalendar.AddMonths(customDate.StartDate.Value, 1);
					customDate.EndDate = HebrewCalendar.AddDays(customDate.EndDate.Value, -1);
					return customDate;
				}
			}

			//yyyy
			if (array.Length == 1)
			{
				var year = int.Parse(array[0].Trim(), CultureInfo.InvariantCulture);
				if (array[0].Trim().Length <= 4)
				{
					customDate.StartDate = new DateTime(year, 1, 1, HebrewCalendar);
					if (descriptor == SingleDateDescriptor.After)
					{
						customDate.StartDate = HebrewCalendar.AddYears(customDate.StartDate.Value, 1);
						customDate.StartDate = HebrewCalendar.AddDays(customDate.StartDate.Value, -1);
					}
					if (forceSingleDate)
					{
						return customDate;
					}
					customDate.IsDateRange = true;
					// As with Gregorian years, the range ends on the first day of the next Hebrew
					// year.
					customDate.EndDate = HebrewCalendar.AddYears(customDate.StartDate.Value, 1);
					return customDate;
				}
			}

			Logger.LogInformation(Properties.Resources.GedcomDateMalformatedDate + temporaryString);
			customDate.Text = temporaryString;
			return customDate;
		}

		/// <summary>
		/// Parses the date.
		/// </summary>
		/// <param name="value">A string from a GEDCOM file, containing a single julian date</param>
		/// <param name="forceSingleDate">check if we're parsing a date range or a single date</param>
		/// <param name="descriptor">The descriptor of the date; After moves the start to the end of the given period</param>
		/// <returns>The CustomDate, filled with the date.</returns>
		private static CustomDate ParseJulianDate(string value, bool forceSingleDate = false, SingleDateDescriptor descriptor = SingleDateDescriptor.None)
		{
			var customDate = new CustomDate();
			var temporaryString = value;

			//double date, e.g. 1699/00
			if (DoubleDate.IsMatch(value))
			{
				// For a double date only the part before the last '/' is kept. For example,
				// "1699/00" becomes "1699".
				value = value.Substring(0, value.LastIndexOf('/'));
			}

			customDate.CalendarDescriptor = CalendarDescriptor.JulianCalendar;
			value = JulianEscape.Replace(value, string.Empty);
			value = value.Trim();

			var array = value.Split(' ');

			//dd MMM yyyy
			if (array.Length >= 3)
			{
				var day = int.Parse(array[0].Trim(), CultureInfo.InvariantCulture);
				var month = CalendarMonthHelper.StringToJulianMonth(array[1].Trim());
				var year = int.Parse(array[2].Trim(), CultureInfo.InvariantCulture);
				// Day up to 31 and a four-digit year at most. Other values fall through to the
				// later checks.
				if (month != 0 && array[2].Trim().Length <= 4 && day <= 31)
				{
					// The values are interpreted as Julian and stored as the equivalent DateTime.
					customDate.StartDate = new DateTime(year, month, day, JulianCalendar);
					return customDate;
				}
			}

			//MMM yyyy
			if (array.Length == 2)
			{
				var month = CalendarMonthHelper.StringToJulianMonth(array[0].Trim());
				var year = int.Parse(array[1].Trim(), CultureInfo.InvariantCulture);
				if (month != 0 && array[1].Trim().Length <= 4)
				{
					customDate.StartDate = new DateTime(year, month, 1, JulianCalendar);
					if (descriptor == SingleDateDescriptor.After)
					{
						customDate.StartDate = JulianCalendar.AddMonths(customDate.StartDate.Value, 1);
						customDate.StartDate = JulianCalendar.AddDays(customDate.StartDate.Value, -1);
					}
					if (forceSingleDate)
					{
						return customDate;
					}
					customDate.IsDateRange = true;
					customDate.EndDate = JulianCalendar.AddMonths(customDate.StartDate.Value, 1);
					customDate.EndDate = JulianCalendar.AddDays(customDate.EndDate.Value, -1);
					return customDate;
				}
			}

			//yyyy
			if (array.Length == 1)
			{
				var year = int.Parse(array[0].Trim(), CultureInfo.InvariantCulture);
				if (array[0].Trim().Length <= 4)
				{
					customDate.StartDate = new DateTime(year, 1, 1, JulianCalendar);
					if (descriptor == SingleDateDescriptor.After)
					{
						customDate.StartDate = JulianCalendar.AddYears(customDate.StartDate.Value, 1);
						customDate.StartDate = JulianCalendar.AddDays(customDate.StartDate.Value, -1);
					}
					if (forceSingleDate)
					{
						return customDate;
					}
					customDate.IsDateRange = true;
					// The Julian year range ends on 1 Jan of the following Julian year.
					customDate.EndDate = JulianCalendar.AddYears(customDate.StartDate.Value, 1);
					return customDate;
				}
			}

			Logger.LogInformation(Properties.Resources.GedcomDateMalformatedDate + temporaryString);
			customDate.Text = temporaryString;
			return customDate;
		}

		/// <summary>
		/// Decodes the given descriptor to the enum
		/// </summary>
		/// <param name="value">A string from a GEDCOM file, containing a particular descriptor.</param>
		/// <returns>The matching <c>SingleDateDescriptor</c></returns>
		private static SingleDateDescriptor ParseDateDescriptor(string value)
		{
			// Only the first descriptor keyword in the text is considered.
			if (Descriptor.IsMatch(value))
			{
				var dateDescriptor = Descriptor.Match(value).ToString().ToUpperInvariant();

				switch (dateDescriptor)
				{
					case "ABT":
						return SingleDateDescriptor.About;
					case "BEF":
						return SingleDateDescriptor.Before;
					case "AFT":
						return SingleDateDescriptor.After;
					case "CAL":
						return SingleDateDescriptor.Calculated;
					case "EST":
						return SingleDateDescriptor.Estimated;
					case "INT":
						return SingleDateDescriptor.Interpreted;
				}
			}
			// None is returned whenever no case above applies.
			return SingleDateDescriptor.None;
		}

		/// <summary>
		/// Converts the quarterly format (e.g. Q1/2014) into a date string
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns>The parsed date string</returns>
		private static string ParseQuarterly(string value)
		{
			// Each quarter is mapped to its middle month marked ABT. For example, "Q1/2014"
			// becomes "ABT FEB 2014".
			if (value.Contains("Q1/") || value.Contains("1Q/"))
			{
				return "ABT FEB " + Quarterly.Replace(value, string.Empty);
			}
			if (value.Contains("Q2/") || value.Contains("2Q/"))
			{
				return "ABT MAY " + Quarterly.Replace(value, string.Empty);
			}
			if (value.Contains("Q3/") || value.Contains("3Q/"))
			{
				return "ABT AUG " + Quarterly.Replace(value, string.Empty);
			}
			if (value.Contains("Q4/") || value.Contains("4Q/"))
			{
				return "ABT NOV " + Quarterly.Replace(value, string.Empty);
			}

			// Unreachable for values that passed the Quarterly regex.
			return string.Empty;
		}

		#endregion

		/// <summary>
		/// Checks which people in a family tree are living and which dead.
		/// </summary>
		/// <param name="people">A collection of all people in the family tree.</param>
		internal static void CheckLiving(PeopleCollection people)
		{
			//Looking at each person, we count all dates of the person and the relatives which are too old for a living person.
			//If any such date is found, the person is marked as dead.
			foreach (Person personItem in people)
			{
				//a little help for the decision process whether a person is living or not
				int maxLivingYear = DateTime.Now.Year - MyFamilyTree.Properties.Settings.Default.MaxGedcomAge;
				// This is a second, wider limit used for the parents' births.
				int maxLivingYear2 = DateTime.Now.Year - 2 * MyFamilyTree.Properties.Settings.Default.MaxGedcomAge;

				//first filter is the individual
				int livingCount = personItem.AllFacts.Where(fact => fact != null).Where(fact => fact.FactDate.StartDate.HasValue).Select(fact => new { fact, date = fact.FactDate }).Where(a => ((a.date.StartDate.Value.Year * (a.date.IsStartBC ? -1 : 1)) < maxLivingYear)).Select(a => a.fact).Count();

				//second filter is the marriage of the children
				livingCount += personItem.NaturalChildren.SelectMany(child => child.SpouseRelationships, (child, srel) => new { child, srel }).Where(a => a.srel.Marriage.FactDate.StartDate.HasValue).Select(a => new { a, date = a.srel.Marriage.FactDate }).Where(b => ((b.date.StartDate.Value.Year * (b.date.IsStartBC ? -1 : 1)) < maxLivingYear)).Select(b => b.a.srel).Count();

				//third filter is the marriage of the parents
				livingCount += personItem.NaturalParents.SelectMany(parent => parent.SpouseRelationships, (parent, srel) => new { parent, srel }).Where(a => a.srel.Marriage.FactDate.StartDate.HasValue).Select(a => new { a, date = a.srel.Marriage.FactDate }).Where(b => ((b.date.StartDate.Value.Year * (b.date.IsStartBC ? -1 : 1)) < maxLivingYear - 16)).Select(b => b.a.srel).Count();

				//fourth filter is the children
				livingCount += personItem.NaturalChildren.Where(child => child.Birth.FactDate.StartDate.HasValue).Select(child => new { child, date = child.Birth.FactDate }).Where(a => ((a.date.StartDate.Value.Year * (a.date.IsStartBC ? -1 : 1)) < maxLivingYear + 16)).Select(a => a.child).Count();

				//fifth filter is the parents
				livingCount += personItem.NaturalParents.Where(parent => parent.Birth.FactDate.StartDate.HasValue).Select(parent => new { parent, date = parent.Birth.FactDate }).Where(a => ((a.date.StartDate.Value.Year * (a.date.IsStartBC ? -1 : 1)) < maxLivingYear2 - 12)).Select(a => a.parent).Count();

				//sixth filter is the spouse
				livingCount += personItem.Spouses.Where(spouse => spouse.Birth.FactDate.StartDate.HasValue).Select(spouse => new { spouse, date = spouse.Birth.FactDate }).Where(a => ((a.date.StartDate.Value.Year * (a.date.IsStartBC ? -1 : 1)) < maxLivingYear - 5)).Select(a => a.spouse).Count();

				//seventh filter is the sibling
				livingCount += personItem.NaturalSiblings.Where(sibling => sibling.Birth.FactDate.StartDate.HasValue).Select(sibling => new { sibling, date = sibling.Birth.FactDate }).Where(a => ((a.date.StartDate.Value.Year * (a.date.IsStartBC ? -1 : 1)) < maxLivingYear - 40)).Select(a => a.sibling).Count();

				// This only ever marks people as dead and never sets IsLiving back to true.
				// Thresholds: with MaxGedcomAge 100 and current year 2000, a person is dead if
				// their own fact falls before 1900, a child's marriage before 1900, a parent's
				// marriage before 1884, a child's birth before 1916, a parent's birth before 1788,
				// a spouse's birth before 1895 or a sibling's birth before 1860. B.C. years are
				// negated, so they always qualify.
				if (livingCount > 0)
				{
					personItem.IsLiving = false;
				}
			}
		}

		/// <summary>
		/// Adds the given GEDCOM time (or time range, separated by '|') to the date.
		/// </summary>
		/// <param name="customDate">The date.</param>
		/// <param name="time">The time string.</param>
		internal static void GetTime(CustomDate customDate, string time)
		{
			if (String.IsNullOrEmpty(time))
			{
				return;
			}

			var times = time.Split('|');

			var startTime = ParseTime(times[0]);
			// The time is added as ticks on top of the date. With no date, the result is that time
			// on 1 Jan 0001.
			customDate.StartDate = customDate.StartDate.HasValue ? new DateTime(customDate.StartDate.Value.Ticks + startTime.Ticks) : new DateTime(startTime.Ticks);

			// The end time is applied only when a '|' separated second part exists.
			if (times.Length > 1)
			{
				var endTime = ParseTime(times[1]);
				customDate.EndDate = customDate.EndDate.HasValue ? new DateTime(customDate.EndDate.Value.Ticks + endTime.Ticks) : new DateTime(endTime.Ticks);
			}
		}

		/// <summary>
		/// Parses a time string (HH:mm, HH:mm:ss or HH:mm:ss.fs).
		/// </summary>
		/// <param name="timeString">The time string.</param>
		/// <returns>The parsed time.</returns>
		private static TimeSpan ParseTime(string timeString)
		{
			// A one-character placeholder such as "-", which ConvertCustomDateToGedcomTime writes
			// for a missing side, reads as zero time.
			if (timeString.Length == 1)
			{
				return new TimeSpan();
			}

			// Hours and minutes are required; seconds, with or without a fraction, may follow
			// (hh:mm[:ss[.fs]]).
			var parts = timeString.Split(':');
			var hours = int.Parse(parts[0], CultureInfo.InvariantCulture);
			var minutes = int.Parse(parts[1], CultureInfo.InvariantCulture);
			var seconds = parts.Length > 2 ? double.Parse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture) : 0d;

			return new TimeSpan(hours, minutes, 0).Add(TimeSpan.FromSeconds(seconds));
		}

		#region Methods related to writing Gedcom Dates (ConvertCustomDateToGedcomDate/Time)

		/// <summary>
		/// Gets the GEDCOM keyword of a date descriptor.
		/// </summary>
		/// <param name="descriptor">The name of the descriptor.</param>
		/// <returns>The GEDCOM keyword</returns>
		private static string GetGedcomDateDescriptor(string descriptor)
		{
			// The input is an enum value name, matched case-insensitively. Unknown names give no
			// keyword.
			switch (descriptor.ToUpperInvariant())
			{
				case "NONE":
					return string.Empty;
				case "ABOUT":
					return "ABT";
				case "BEFORE":
					return "BEF";
				case "AFTER":
					return "AFT";
				case "CALCULATED":
					return "CAL";
				case "ESTIMATED":
					return "EST";
				case "INTERPRETED":
					return "INT";
			}
			return string.Empty;
		}

		/// <summary>
		/// Gets the gedcom date for output.
		/// </summary>
		/// <param name="date">The date.</param>
		/// <returns>The GEDCOM date string</returns>
		internal static string ConvertCustomDateToGedcomDate(CustomDate date)
		{
			var output = string.Empty;

			if (date.IsDateRange)
			{
				if ((!date.StartDate.HasValue) && (!date.EndDate.HasValue))
				{
					if (!String.IsNullOrWhiteSpace(date.Text))
					{
						return string.Format("{0}", date.Text);
					}
					return string.Empty;
				}

				// A missing side is written as "--". An empty descriptor leaves extra spaces
				// between the parts. Trim removes only the outer ones.
				output = string.Format(GBCultureInfo, @"BET {0} {1} {2} AND {3} {4} {5}", GetGedcomDateDescriptor(date.StartDateDescriptor.ToString()), date.StartDate.HasValue ? date.StartDate.Value.ToString("dd MMM yyyy", GBCultureInfo).ToUpperInvariant() : "--", (date.IsStartBC && date.StartDate.HasValue) ? "B.C." : "", GetGedcomDateDescriptor(date.EndDateDescriptor.ToString()), date.EndDate.HasValue ? date.EndDate.Value.ToString("dd MMM yyyy", GBCultureInfo).ToUpperInvariant() : "--", (date.IsEndBC && date.EndDate.HasValue) ? "B.C." : string.Empty).Trim();

				if (date.IsEndBC || date.IsStartBC || !date.StartDate.HasValue || !date.EndDate.HasValue)
				{
					return string.Format(GBCultureInfo, "{0}", output);
				}
				return output;
			}

			// Undated text is written back unchanged.
			if (!date.StartDate.HasValue && !String.IsNullOrWhiteSpace(date.Text))
			{
				return string.Format("{0}", date.Text);
			}

			output = string.Format(GBCultureInfo, @"{0} {1} {2}", GetGedcomDateDescriptor(date.Descriptor.ToString()), date.StartDate.HasValue ? date.StartDate.Value.ToString("dd MMM yyyy", GBCultureInfo).ToUpperInvariant() : "--", (date.IsStartBC && date.StartDate.HasValue) ? "B.C." : string.Empty).Trim();

			if (date.IsStartBC || !date.StartDate.HasValue)
			{
				return string.Format(GBCultureInfo, "{0}", output);
			}
			return output;
		}

		/// <summary>
		/// Gets the gedcom time
		/// </summary>
		/// <param name="date">The date.</param>
		/// <returns>The GEDCOM time string</returns>
		internal static string ConvertCustomDateToGedcomTime(CustomDate date)
		{
			string output;

			if (date.IsDateRange)
			{
				// Milliseconds are written as ".fff", which ParseTime drops again when they are
				// zero.
				output = string.Format(CultureInfo.InvariantCulture, @"{0}|{1}", (date.StartDate.HasValue) ? date.StartDate.Value.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture).ToUpperInvariant() : "-", (date.EndDate.HasValue) ? date.EndDate.Value.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture).ToUpperInvariant() : "-");

				// Midnight on both sides, or a missing side with midnight on the other, is taken
				// to mean no time, so nothing is written.
				if (output == "00:00:00.000|00:00:00.000" || output == "00:00:00.000|-" || output == "-|00:00:00.000" || output == "-|-")
				{
					return string.Empty;
				}
				return output;
			}

			output = ((date.StartDate.HasValue) ? date.StartDate.Value.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture).ToUpperInvariant() : string.Empty);
			// A single date at midnight is treated as having no time.
			if (output == "00:00:00.000")
			{
				return string.Empty;
			}
			return output;
		}
		#endregion
	}
}
