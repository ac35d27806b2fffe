/*
 * Maps any value that converts to bool onto WPF visibility: true shows the element, and false
 * collapses it, so it takes no layout space.
 */
using System;
using System.Globalization;
using System.Windows;

namespace Telvozo.MyFamilyTree
{
  public class BoolToVisibilityConverter : ConverterMarkupExtension<BoolToVisibilityConverter>
  {
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return System.Convert.ToBoolean(value, CultureInfo.InvariantCulture) ? Visibility.Visible : Visibility.Collapsed;
    }
  }
}
