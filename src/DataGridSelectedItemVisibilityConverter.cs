using System;
using System.Windows;
using System.Globalization;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Converter to determine if a button's visibility should be visible or collapsed based on if an element is selected
    /// </summary>
    public class DataGridSelectedItemVisibilityConverter : ConverterMarkupExtension<DataGridSelectedItemVisibilityConverter>
    {
        /// <summary>
        /// Any non-null selected item shows the element; null collapses it, removing its layout
        /// space.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value == null) ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
