using System;
using System.Globalization;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Converter to determine if a button's IsEnabled should be true or false based on if an element is selected
    /// </summary>
    public class ListBoxSelectedItemEnabledConverter : ConverterMarkupExtension<ListBoxSelectedItemEnabledConverter>
    {
        /// <summary>
        /// Any non-null value enables the control; null disables it.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value == null) ? false : true;
        }
    }
}
