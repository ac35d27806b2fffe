using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Telvozo.MyFamilyTree
{
  /// <summary>
  /// This helper class provides helper methods for the various ways of
  /// specifying month names in the genealogy database.
  /// </summary>
  public static class CalendarMonthHelper
  {
    /// <summary>
    /// The month names in the Hebrew calendar.
    /// </summary>
    private static readonly Collection<string> LongHebrewMonthNames =
      new Collection<string> { "Tashrit", "Marcheshvan", "Kislev", "Tevet",
        "Shevat", "Adar", "Adar II", "Nisan", "Ivar", "Sivan", "Tammuz", "Av",
        "Ellul" };

    /// <summary>
    /// The short month names in the Hebrew calendar.
    /// </summary>
    private static readonly Collection<string> ShortHebrewMonthNames =
      new Collection<string> { "TS", "MS", "KS", "TS", "ST", "ADS", "ADR",
        "NSN", "IY", "SIV", "TMZ", "AV", "ELL" };

    /// <summary>
    /// The month names in the French Revolutionary calendar.
    /// </summary>
    private static readonly Collection<string> LongFrenchMonthNames =
      new Collection<string> { "Vendemiaire", "Brumaire", "Frimaire",
        "Nivose", "Pluviose", "Ventose", "Germinal", "Floreal",
        "Prairial", "Messidor", "Thermidor", "Fructidor", "Sansculottides" };

    /// <summary>
    /// The short month names in the French Revolutionary calendar.
    /// </summary>
    private static readonly Collection<string> ShortFrenchMonthNames =
      new Collection<string> { "VDM", "BRM", "FRM", "NVS", "PLV", "VNT",
        "GRM", "FLR", "PRL", "MSR", "THM", "FRC", "SNC" };

    /// <summary>
    /// Gets the names of the months of the Hebrew calendar.
    /// </summary>
    /// <value>The names of the months of the Hebrew calendar.</value>
    public static Collection<string> LongHebrewMonths
    {
      // Each property returns the shared static collection itself, not a copy, and
      // Collection<string> is writable, so any item a caller adds, removes or replaces is seen by
      // every later reader in the process.
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return LongHebrewMonthNames; }
    }

    /// <summary>
    /// Gets the short names of the months of the Hebrew calendar.
    /// </summary>
    /// <value>The short names of the months of the Hebrew calendar.</value>
    public static Collection<string> ShortHebrewMonths
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return ShortHebrewMonthNames; }
    }

    /// <summary>
    /// Gets the names of the months of the French Revolutionary calendar.
    /// </summary>
    /// <value>The names of the months of the French Revolutionary
    /// calendar.</value>
    public static Collection<string> LongFrenchMonths
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return LongFrenchMonthNames; }
    }

    /// <summary>
    /// Gets the short names of the months of the French Revolutionary
    /// calendar.
    /// </summary>
    /// <value>The short names of the months of the French Revolutionary
    /// calendar.</value>
    public static Collection<string> ShortFrenchMonths
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return ShortFrenchMonthNames; }
    }

    /// <summary>
    /// Converts a month name from the Hebrew calendar to a numeric
    /// representation.
    /// </summary>
    /// <param name='hebrewMonth'>The name of a Hebrew calendar month.</param>
    /// <returns>If the month cannot be found, or if there is an empty
    /// string is passed in as parameter, the function returns zero.
    /// Otherwise this function returns the one-based month value of the
    /// month in the Hebrew calendar, from one to thirteen.</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static int StringToHebrewMonth(string hebrewMonth)
    {
      // Input is upper-cased with the invariant culture so that matching does not depend on the
      // current culture's casing rules, and every case label below must be written in upper case
      // or it can never match. A null argument throws here instead of returning zero; an empty
      // string falls through to the final return and yields zero.
      hebrewMonth = hebrewMonth.ToUpperInvariant();
      switch (hebrewMonth)
      {
        // Each month accepts a full name and one shorter form. Unknown text, including the empty
        // string, reaches the return of zero after the switch.
        case "TASHRIT":
        case "TISH":
          return 1;
        case "MARCHESHVAN":
        case "MARCH":
          return 2;
        case "KISLEV":
        case "KIS":
          return 3;
        case "TEVET":
        case "TEVE":
          return 4;
        case "SHEVAT":
        case "SHEV":
          return 5;
        // The numbers follow LongHebrewMonthNames, as HebrewCalendar numbers a leap year's
        // months: plain "ADAR" and "ADAR1" give 6, "ADAR2" gives 7 and Nisan 8.
        case "ADAR1":
        case "ADA1":
          return 6;
        case "ADAR2":
        case "ADA2":
          return 7;
        case "ADAR":
        case "ADA":
          return 6;
        case "NISAN":
        case "NIS":
          return 8;
        case "IYAR":
        case "IYA":
          return 9;
        case "SIVAN":
        case "SIV":
          return 10;
        case "TAMMUZ":
        case "TAM":
          return 11;
        case "AV":
          return 12;
        case "ELLUL":
          return 13;
      }
      return 0;
    }

    /// <summary>
    /// Converts a month name from the French calendar to a numeric
    /// representation.
    /// </summary>
    /// <param name='frenchMonth'>The name of a French Revolutionary
    /// calendar month.</param>
    /// <returns>If the month cannot be found, or if there is an empty
    /// string is passed in as parameter, the function returns zero.
    /// Otherwise this function returns the one-based month value of the
    /// month in the French calendar - hence Vendemiaire is one and
    /// Fructidor is twelve.</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static int StringToFrenchMonth(string frenchMonth)
    {
      // The same casing rule applies here: labels are upper case and compared after invariant
      // upper-casing, so "vendemiaire" and "VENDEMIAIRE" both give 1. A null argument throws.
      frenchMonth = frenchMonth.ToUpperInvariant();
      switch (frenchMonth)
      {
        case "VENDEMIAIRE":
        case "VEND":
          return 1;   /// Vendemiaire
        case "BRUMAIRE":
        case "BRUM":
          return 2;   /// Brumaire
        case "FRIMAIRE":
        case "FRIM":
          return 3;   /// Frimaire
        case "NIVOSE":
        case "NIVO":
          return 4;   /// Nivose
        case "PLUVIOSE":
        case "PLUV":
          return 5;   /// Pluviose
        case "VENTOSE":
        case "VENT":
          return 6;   /// Ventose
        case "GERMINAL":
        case "GERM":
          return 7;   /// Germinal
        case "FLOREAL":
        case "FLOR":
          return 8;   /// Floreal
        case "PRAIRIAL":
        case "PRAI":
          return 9;   /// Prairial
        case "MESSIDOR":
        case "MESS":
          return 10;  /// Messidor
        case "THERMIDOR":
        case "THER":
          return 11;  /// Thermidor
        case "FRUCTIDOR":
        case "FRUC":
          return 12;  /// Fructidor
        // The thirteenth value covers the complementary days at the end of the year, so results
        // range from 1 to 13 even though the summary describes one to twelve.
        case "SANSCULOTTIDES":
        case "COMP":
          return 13;
      }
      return 0;
    }

    /// <summary>
    /// Converts a month name from the Gregorian calendar to a numeric
    /// representation.
    /// </summary>
    /// <param name='gregorianMonth'>The name of a Gregorian calendar
    /// month.</param>
    /// <returns>If the month cannot be found, or if an empty string is
    /// passed as parameter, the function returns zero.  Otherwise the
    /// function returns the one-based month value of the month in the
    /// Gregorian calendar - hence January is one and December is
    /// twelve.</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static int StringToGregorianMonth(string gregorianMonth)
    {
      // Calendar selection is the caller's job: "MARCH" is a Gregorian month here but is also
      // accepted by StringToHebrewMonth, where it returns 2, so the same text gives different
      // numbers in different calendars.
      gregorianMonth = gregorianMonth.ToUpperInvariant();
      switch (gregorianMonth)
      {
        case "JANUARY":
        case "JAN":
          return 1;   /// January
        case "FEBRUARY":
        case "FEB":
          return 2;   /// February
        case "MARCH":
        case "MAR":
          return 3;   /// March
        case "APRIL":
        case "APR":
          return 4;   /// April
        case "MAY":
          return 5;   /// May
        case "JUNE":
        case "JUN":
          return 6;   /// June
        case "JULY":
        case "JUL":
          return 7;   /// July
        case "AUGUST":
        case "AUG":
          return 8;   /// August
        // September has three accepted spellings; "SEPT" is the only four-letter short form in
        // this switch.
        case "SEPTEMBER":
        case "SEP":
        case "SEPT":
          return 9;   /// September
        case "OCTOBER":
        case "OCT":
          return 10;  /// October
        case "NOVEMBER":
        case "NOV":
          return 11;  /// November
        case "DECEMBER":
        case "DEC":
          return 12;  /// December
      }
      return 0;
    }

    /// <summary>
    /// Converts a month name from the Julian calendar to a numeric
    /// representation.
    /// </summary>
    /// <param name='julianMonth'>The name of a Julian calendar month.</param>
    /// <remarks>The names of the months in the Julian calendar are the same
    /// as in the Gregorian calendar.</remarks>
    /// <returns>If the month cannot be found, or if the empty string is
    /// passed in as parameter, the function returns zero.  Otherwise the
    /// function returns the one-based month value of the month in the
    /// Julian calendar - hence January is one and December is
    /// twelve.</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static int StringToJulianMonth(string julianMonth)
    {
      // Any change to the Gregorian names also changes Julian parsing, because the two calendars
      // share one name table.
      return StringToGregorianMonth(julianMonth);
    }
  }
}
