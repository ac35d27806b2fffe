/*
 * Supplies the short date pattern to use and ignores the bound value. The "(L)" setting selects
 * the current culture's pattern; any other setting is returned as the pattern itself.
 */
using System;
using Telvozo.MyFamilyTreeLocalization.Properties;
using System.Globalization;

namespace Telvozo.MyFamilyTree
{
    /*********************************************************************************/

    public class DateStringFormatConverter : ConverterMarkupExtension<DateStringFormatConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (Settings.Default.ShortDateTimeFormat == "(L)")
            {
                // CurrentCulture decides the pattern here, not the culture argument passed to the
                // converter.
                return ((System.Globalization.CultureInfo.CurrentCulture).DateTimeFormat).ShortDatePattern;
            }
            else
            {
                return Settings.Default.ShortDateTimeFormat;
            }

        }
    }
}
