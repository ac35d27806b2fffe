/*
 * Maps a culture name string to the flow direction of its script, so right-to-left languages lay
 * out mirrored.
 */
using System;
using System.Globalization;
using System.Windows;

namespace Telvozo.MyFamilyTree
{
    /*********************************************************************************/

    public class LanguageFlowDirectionConverter : ConverterMarkupExtension<LanguageFlowDirectionConverter>
    {
        /*********************************************************/
        #region Convert

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string CultureName = value as string;

            // CreateSpecificCulture turns a neutral name such as "ar" into a specific culture
            // before IsRightToLeft is read. A value that is not a string became null on the line
            // above before reaching this call.
            bool is_rtl = CultureInfo.CreateSpecificCulture(CultureName).TextInfo.IsRightToLeft;

            if (!is_rtl)
            {
                return FlowDirection.LeftToRight;
            }
            else
            {
                return FlowDirection.RightToLeft;
            }
        }

        #endregion
        /*********************************************************/
    }
}
