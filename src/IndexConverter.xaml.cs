/*
 * Turns a zero-based int index into a one-based number for display, so index 0 shows as 1.
 */
using System;
using System.Globalization;

namespace Telvozo.MyFamilyTree
{
  public class IndexConverter : ConverterMarkupExtension<IndexConverter>
  {
    public override object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      return ((int)value + 1);
    }
  }
}
