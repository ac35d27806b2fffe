/*
 * Widens a combo box to its bound double plus 20, so 130.0 gives 150.0; any other value gives 150.
 */
using System;
using System.Globalization;

namespace Telvozo.MyFamilyTree
{
    public class ComboBoxWidthConverter : ConverterMarkupExtension<ComboBoxWidthConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double)
            {
                return (double)value + 20;
            }
            // This fallback is a boxed int, not a double.
            return 150;
        }
    }
}
