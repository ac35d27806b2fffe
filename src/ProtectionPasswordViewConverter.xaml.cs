/*
 * Compares the name of the bound ProtectionPasswordView value with the string converter parameter.
 * It answers Visible or Collapsed for Visibility targets and true or false for Boolean targets,
 * and returns Binding.DoNothing for any other target type.
 */
using System;
using System.Globalization;

namespace Telvozo.MyFamilyTree
{
  public class ProtectionPasswordViewConverter : ConverterMarkupExtension<ProtectionPasswordViewConverter>
  {
    public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      var modelView = (ProtectionPasswordViewManager.ProtectionPasswordView)value;

      string target = targetType.ToString();

      // The target is matched by its full type name, so a nullable bool target falls through to
      // DoNothing.
      if (target == "System.Windows.Visibility")
      {
        if (modelView.ToString() == (string)parameter)
        {
          return System.Windows.Visibility.Visible;
        }
        else
        {
          return System.Windows.Visibility.Collapsed;
        }
      }
      if (target == "System.Boolean")
      {
        return modelView.ToString() == (string)parameter;
      }

      return System.Windows.Data.Binding.DoNothing;
    }
  }
}
