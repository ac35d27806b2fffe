using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Converter to get the appropriate background color based on the print status
    /// </summary>
    public class AncestorsPrintBackgroundColorConverter : ConverterMarkupExtension<AncestorsPrintBackgroundColorConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Printing drops the fill so the page background shows through; on screen the themed
            // light-blue brush, or null if absent, applies.
            if (ApplicationViewManager.Instance.CurrentAction == ApplicationViewManager.ApplicationAction.Printing)
                return Brushes.Transparent;
            return Application.Current.TryFindResource("BrushLightBlue");
        }
    }
}
