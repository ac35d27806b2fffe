/*
 * Takes the date-status enum from whichever of four LDS ordinance fact types is bound and returns
 * that value's localized text, or an empty string for any other value.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Telvozo.MyFamilyTree
{
  [ValueConversion(typeof(Enum), typeof(string))]
  public class LDSDateStatusConverter : ConverterMarkupExtension<LDSDateStatusConverter>
  {
    public override object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // Any exception, for example from LocalizedValue, is logged and answered with an empty
      // string, so the binding shows nothing instead of failing.
      try
      {
        if (value is LDSBaptismFact)
        {
          return ((LDSBaptismFact)(value)).BaptismDateStatus.LocalizedValue();
        }
        else if (value is LDSEndowmentFact)
        {
          return ((LDSEndowmentFact)(value)).EndowmentDateStatus.LocalizedValue();
        }
        else if (value is LDSSpouseSealingFact)
        {
          return ((LDSSpouseSealingFact)(value)).SpouseSealingDateStatus.LocalizedValue();
        }
        else if (value is LDSChildSealingFact)
        {
          return ((LDSChildSealingFact)(value)).ChildSealingDateStatus.LocalizedValue();
        }
        else
        {
          // Null and unrelated types reach this branch.
          return string.Empty;
        }
      }
      catch (Exception e)
      {
        Logger.LogException(e);
        return string.Empty;
      }
    }
  }
}
