/*
 * Picks the text brush for ancestor views: plain black while the application is printing,
 * otherwise the application's "BrushBlack" resource; the bound value is ignored.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Converter to get the appropriate font color based on the print status
    /// </summary>
    public class AncestorsPrintFontColorConverter : ConverterMarkupExtension<AncestorsPrintFontColorConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The lookup and cast run before the print check, so a missing resource yields null
            // and a non-SolidColorBrush resource throws, even while printing.
            SolidColorBrush normalColor = (SolidColorBrush)Application.Current.TryFindResource("BrushBlack");
            if (ApplicationViewManager.Instance.CurrentAction == ApplicationViewManager.ApplicationAction.Printing)
                return Brushes.Black;
            return normalColor;
        }
    }
}
