/*
 * Reports whether the bound value is a non-empty string; null and non-string values give false.
 */
using System;

namespace Telvozo.MyFamilyTree
{
  public class StringToBoolConverter : ConverterMarkupExtension<StringToBoolConverter>
  {
    public override object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
    {
      return !(string.IsNullOrEmpty(value as string));
    }
  }
}
