/*
 * Compares the name of the bound StoryView value with the string converter parameter. It answers
 * Visible or Hidden for Visibility targets and true or false for Boolean targets, and returns
 * Binding.DoNothing for any other target type.
 */
using System;
using System.Globalization;

namespace Telvozo.MyFamilyTree
{
  public class StoryViewConverter : ConverterMarkupExtension<StoryViewConverter>
  {
    public override object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      var modelView = (StoryViewManager.StoryView)value;

      string target = targetType.ToString();

      if (target == "System.Windows.Visibility")
      {
        bool result = modelView.ToString() == (string)parameter;

        if (result)
        {
          return System.Windows.Visibility.Visible;
        }
        else
        {
          // Hidden, unlike Collapsed, keeps the layout space of the non-matching view reserved.
          return System.Windows.Visibility.Hidden;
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
