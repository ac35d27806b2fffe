/*
 * Shows an element only when the bound chart view's name equals the converter parameter, and
 * collapses it otherwise.
 */
namespace Telvozo.MyFamilyTree
{
    using System;
    using System.Windows;
    using System.Globalization;

    public class ChartVisibilityViewConverter : ConverterMarkupExtension<ChartVisibilityViewConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ChartViewManager.ChartView view = (ChartViewManager.ChartView)value;
            // The match is exact and case-sensitive, and a null parameter never matches, so the
            // element collapses.
            bool isValid = view.ToString() == (string)parameter;
            if (isValid == false)
                return Visibility.Collapsed;
            return Visibility.Visible;
        }
    }
}
