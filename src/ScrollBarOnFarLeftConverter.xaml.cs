/*
 * Reports whether a horizontal scroll offset has moved off the far left: offsets above zero give
 * true, and zero or null give false.
 */
using System;

namespace Telvozo.MyFamilyTree
{
  public class ScrollBarOnFarLeftConverter : ConverterMarkupExtension<ScrollBarOnFarLeftConverter>
  {
    public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      if (value == null)
      {
        return false;
      }

      double scroll_x = (double)value;

      return scroll_x > 0;
    }
  }
}
