using System;
using System.Windows;
using System.Globalization;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Converter to determine if a button's visibility should be visible or collapsed based on if an element is selected
    /// </summary>
    public class ListBoxSelectedItemVisibilityConverter : ConverterMarkupExtension<ListBoxSelectedItemVisibilityConverter>
    {
        /// <summary>
        /// Any non-null value counts as selected, so an empty selection collapses the element and
        /// frees its layout space.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value == null) ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
