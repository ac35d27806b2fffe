/*
 * Turns a bound value into text for a comma-separated export: booleans become "True" or an empty
 * string, strings pass through CSVSafeString, and anything else becomes an empty string.
 */
using System;
using System.Globalization;

namespace Telvozo.MyFamilyTree
{
  public class CSVConverter : ConverterMarkupExtension<CSVConverter>
  {
    public override object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      if (value is bool)
      {
        if ((bool)value)
        {
          return "True";
        }
        else
        {
          // False is written as an empty field rather than as "False".
          return string.Empty;
        }
      }
      else if (value is string)
      {
        return ((string)value).CSVSafeString();
      }
      return string.Empty;
    }
  }
}
