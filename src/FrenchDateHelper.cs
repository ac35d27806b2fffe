using System;
using System.Globalization;

namespace Telvozo.MyFamilyTree
{
   /// <summary>
   /// Provides methods for converting day-month-year DateTimes to the French Revolutionary Calendar and back.
   /// </summary>
   public static class FrenchDateHelper
   {
      private const int DaysPerYear = 365;
      private const int DaysPerMonth = 30;

      /// <summary>
      /// Converts the specified DateTime to the French Revolutionary Calendar.
      /// </summary>
      /// <returns>A string with French revolutionary calendar date</returns>
      public static string DateTimeToFrench(DateTime date)
      {
         // Dates before the first day of year 1 or after the end of the calendar's use give an
         // empty string.
         if (date < new DateTime(1792, 9, 22) || date > new DateTime(1806, 1, 1))
            return String.Empty;
            
         long ticksToBeConverted = date.Ticks;
         long ticksStartOfCalendar = new DateTime(1792, 9, 22).Ticks;
         // Subtracting ticks gives the time since the start, and TimeSpan.Days drops any partial
         // day, so the time of day never changes the result.
         long days = ticksToBeConverted - ticksStartOfCalendar;
         TimeSpan difference = new TimeSpan(days);
         
         int totalDays = difference.Days;

         int year = 1;
         
         string shortMonth;

         if (totalDays >= DaysPerYear)
         {
            do
            {
               totalDays -= DaysPerYear;
               // Years 3, 8 and 11 have 366 days, so one extra day is removed after each of them.
               if (year == 3 || year == 8 || year == 11)
                  totalDays--;
               year++;
            }
            while (totalDays >= 366 || (totalDays >= DaysPerYear && year != 3 && year != 8 && year != 11));
         }

         int month = 1;

         if (totalDays > DaysPerMonth)
         {
            do
            {
               totalDays -= DaysPerMonth;
               month++;
            }
            while (totalDays >= DaysPerMonth && month <= 12);
         }

         shortMonth = CalendarMonthHelper.ShortFrenchMonths[month - 1];

         // The thirteenth entry is used for the days left over after month 12.
         if (month == 12 && totalDays != 0)
            shortMonth = CalendarMonthHelper.ShortFrenchMonths[12];

         return String.Format(CultureInfo.InvariantCulture, string.Empty, totalDays, shortMonth, year);
      }

      /// <summary>
      /// Converts the specified French Revolutionary Calendar day, month, year to a DateTime.
      /// </summary>
      public static DateTime FrenchToDateTime(int year, int month, int day)
      {
         DateTime first = new DateTime(1792, 9, 22);

         // Any input out of range returns the default DateTime, 1 January of year 1, as the empty
         // result.
         if (year < 1 || year > 13)
            return new DateTime();

         if (month < 1 || month > 13)
            return new DateTime();

         if (day < 1 || day > DaysPerMonth)
            return new DateTime();

         int totalDays = 0;

         // Each of the leap years 3, 8 and 11 that comes before the given year adds one day.
         if (year > 3)
            totalDays++;

         if (year > 8)
            totalDays++;

         if (year > 11)
            totalDays++;

         // For example, year 5, month 2, day 3 gives 1 + 4*365 + 30 + 2 = 1493 days.
         totalDays += (year - 1) * DaysPerYear;

         if (month > 1)
            totalDays += (month - 1) * DaysPerMonth;

         totalDays += day - 1;

         return first.AddDays(totalDays);
      }
   }
}
