/*
 * Combines several bindings into one visibility: Visible if any Visibility value is Visible,
 * otherwise Collapsed, with non-Visibility values ignored.
 */
using System.Globalization;
using System.Linq;
using System.Windows;

namespace Telvozo.MyFamilyTree
{
  public class OrVisibilityMultiConverter : ConverterMarkupExtension<OrVisibilityMultiConverter>
  {
    public override object Convert(object[] values, System.Type targetType, object parameter, CultureInfo culture)
    {
      return values.OfType<Visibility>().Any(value => value == Visibility.Visible) ? Visibility.Visible : Visibility.Collapsed;
    }
  }
}
