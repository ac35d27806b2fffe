/*
 * Scales a bound double by a factor parsed from the converter parameter with en-US number
 * formatting, so "0.5" halves a width.
 */
using System;

namespace Telvozo.MyFamilyTree
{
  public class WidthPercentageConverter : ConverterMarkupExtension<WidthPercentageConverter>
  {
    public override object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
    {
      double percent = double.Parse(parameter.ToString(), new System.Globalization.CultureInfo("en-US"));
      return ((double)value) * percent;
    }
  }
}
