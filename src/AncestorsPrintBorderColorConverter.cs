using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Converter to get the appropriate border style based on the print status
    /// </summary>
    public class AncestorsPrintBorderColorConverter : ConverterMarkupExtension<AncestorsPrintBorderColorConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Printing uses a solid black border; on screen the themed gray brush is returned,
            // null when not found.
            if (ApplicationViewManager.Instance.CurrentAction == ApplicationViewManager.ApplicationAction.Printing)
                return Brushes.Black;
            return Application.Current.TryFindResource("BrushGray140");
        }
    }
}
