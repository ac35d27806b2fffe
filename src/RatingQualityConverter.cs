/*
 * Converts between the Quality enum and a fractional rating in quarter steps for a two-way
 * binding. ConvertBack picks the band a rating falls into, so the ratings 0.25, 0.5, 0.75 and 1.0
 * each return the same quality they came from.
 */
using System;
using System.Windows;

namespace Telvozo.MyFamilyTree
{
    /*********************************************************************************/
    #region Class RatingQualityConverter

    public class RatingQualityConverter : ConverterMarkupExtension<RatingQualityConverter>
    {
        /*********************************************************/
        #region Convert

        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Quality quality = (Quality)value;

            switch (quality)
            {
                case Quality.Blank:
                    // Blank gives null, meaning no rating. An enum value outside the listed
                    // members falls through to the null at the end.
                    return null;
                case Quality.Excellent:
                    return 1.0;
                case Quality.Good:
                    return 0.75;
                case Quality.Satisfactory:
                    return 0.5;
                case Quality.Weak:
                    return 0.25;
            }
            return null;
        }

        #endregion
        /*********************************************************/
        #region ConvertBack

        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double? rating;

            // A value that is not a boxed double becomes null here and maps to Blank.
            rating = value as double?;

            if (!rating.HasValue)
            {
                return Quality.Blank;
            }
            else if (rating.Value > 0.75)
            {
                return Quality.Excellent;
            }
            else if (rating.Value > 0.5)
            {
                return Quality.Good;
            }
            else if (rating.Value > 0.25)
            {
                return Quality.Satisfactory;
            }
            else if (rating.Value > 0.0)
            {
                return Quality.Weak;
            }
            else
            {
                return Quality.Blank;
            }
        }

        #endregion
        /*********************************************************/
    }

    #endregion
}
