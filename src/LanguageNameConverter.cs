/*
 * Turns a culture name string into that language's own native name for display.
 */
using System;
using System.Globalization;

namespace Telvozo.MyFamilyTree
{
    /*********************************************************************************/

    public class LanguageNameConverter : ConverterMarkupExtension<LanguageNameConverter>
    {
        /*********************************************************/

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string CultureName = value as string;

            // Two names are remapped before the lookup. "ar" is shown through "ar-EG", and "uk-UA"
            // shows the "ru-RU" native name. Every other name goes through CreateSpecificCulture.
            if (CultureName == "ar")
            {
                return new CultureInfo("ar-EG").NativeName;
            }
            else if (CultureName == "uk-UA")
            {
                return new CultureInfo("ru-RU").NativeName;
            }
            else
            {
                return CultureInfo.CreateSpecificCulture(CultureName).NativeName;
            }
        }
    }
}
