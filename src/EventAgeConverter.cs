/*
 * Converts a CustomDate into text giving the age of the currently selected person at that date, as
 * years, months and days with localized unit words, with a "-" prefix when the event comes before
 * the birth. It reads the current person and their birth date from Data.Instance. If the value is
 * null, either date lacks a start date, or no person is selected, it returns an empty string.
 */
using System;
using System.Globalization;
using Telvozo.MyFamilyTreeLocalization.Properties;

namespace Telvozo.MyFamilyTree
{
  public class EventAgeConverter : ConverterMarkupExtension<EventAgeConverter>
  {
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      string age = string.Empty;
      string ageIndication = string.Empty;
      if (value != null)
      {
        // Any non-null value must be a CustomDate, or this cast throws.
        CustomDate eventDate = (CustomDate)value;
        if (eventDate.StartDate.HasValue && Data.Instance.People.Current != null)
        {
          DateTime eventDateValue = eventDate.StartDate.Value;
          bool eventIsBC = eventDate.IsStartBC;
          var currentPersonBirth = Data.Instance.People.Current.Birth.FactDate.StartDate;
          if (currentPersonBirth.HasValue) // can only have ages if the current person has a birth
          {
            DateTime birthDateValue = currentPersonBirth.Value;
            bool personIsBC = Data.Instance.People.Current.Birth.FactDate.IsStartBC;
            // When both dates are in the same era, the age is the direct difference between them.
            if (eventIsBC == personIsBC)
            {
              var birthAge = new DateDifference(birthDateValue, eventDateValue);
              age = string.Format(CultureInfo.CurrentCulture, "{0} {1} - {2} {3} - {4} {5}", birthAge.Years, Resources.DateCalculatorDialog_Years, birthAge.Months, Resources.DateCalculatorDialog_Months, birthAge.Days, Resources.DateCalculatorDialog_Days);
            }
            else
            {
              // The dates are in different eras and their values count away from year 1 in
              // opposite directions, so each date's offset from DateTime.MinValue is taken and the
              // parts are added.
              var eventDiff = new DateDifference(DateTime.MinValue, eventDateValue);
              var birthDiff = new DateDifference(DateTime.MinValue, birthDateValue);
              age = string.Format(CultureInfo.CurrentCulture, "{0} {1} - {2} {3} - {4} {5}", eventDiff.Years + birthDiff.Years, Resources.DateCalculatorDialog_Years, eventDiff.Months + birthDiff.Months, Resources.DateCalculatorDialog_Months, eventDiff.Days + birthDiff.Days, Resources.DateCalculatorDialog_Days);
            }

            // BC values count backwards, so a larger stored value means an earlier point in time.
            if (eventIsBC && personIsBC && eventDateValue > birthDateValue) // both BC, event before birth
            {
              ageIndication = "-";
            }
            if (!eventIsBC && !personIsBC && eventDateValue < birthDateValue) // both AD, event before birth
            {
              ageIndication = "-";
            }
            // Only a BC event with an AD birth is negative; an AD event with a BC birth stays
            // positive.
            if (eventIsBC && !personIsBC) // person's birthday is AD, event is BC
            {
              ageIndication = "-";
            }
          }
        }
      }
      if (string.IsNullOrEmpty(age))
      {
        return string.Empty;
      }
      return ageIndication + age;
    }
  }
}
