/*
 * Ignores the bound value and maps the saved DisplayZoom setting to a scale factor: a setting of 1
 * gives 1.25 and a setting of 2 gives 1.5.
 */
using System;
using System.Globalization;

namespace Telvozo.MyFamilyTree
{
  public class ZoomConverter : ConverterMarkupExtension<ZoomConverter>
  {
    public override object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      int displayZoom = Telvozo.MyFamilyTree.Properties.Settings.Default.DisplayZoom;

      switch (displayZoom)
      {
        case 1:
          return 1.25;
        case 2:
          return 1.5;
        // Any other setting, including 0, means no scaling.
        default:
          return 1.0;
      }
    }
  }
}
