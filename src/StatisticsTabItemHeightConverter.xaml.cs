/*
 * Sizes the statistics tab from the main window's current height by reserving 200 units for the
 * rest of the window, with a floor of 50.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace Telvozo.MyFamilyTree
{
  public class StatisticsTabItemHeightConverter : ConverterMarkupExtension<StatisticsTabItemHeightConverter>
  {
    public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      try
      {
        // Design mode, a height that is zero, infinite or NaN, and any exception such as a missing
        // main window all fall back to 200.
        if (DesignerProperties.GetIsInDesignMode(new System.Windows.DependencyObject()))
        {
          return 200.0;
        }
        double actualHeight = (System.Windows.Application.Current as System.Windows.Application).MainWindow.ActualHeight;
        if (actualHeight == 0)
        {
          return 200.0;
        }
        if (double.IsInfinity(actualHeight))
        {
          return 200.0;
        }
        if (double.IsNaN(actualHeight))
        {
          return 200.0;
        }
        // For example, a height of 600 gives 400, and a height of 220 gives 50.
        return Math.Max(50, actualHeight - 200);
      }
      catch
      {
        return 200.0;
      }
    }
  }
}
