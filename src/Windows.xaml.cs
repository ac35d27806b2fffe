using System;
using System.Globalization;

namespace Telvozo.MyFamilyTree
{
  /// <summary>
  /// Converts three double values (extent width, offset, viewport width) to a boolean. Returns true if the extent width plus the offset is less than the viewport width.
  /// </summary>
  public class ScrollBarOnFarRightConverter : ConverterMarkupExtension<ScrollBarOnFarRightConverter>
  {
      #region Constructors

      public ScrollBarOnFarRightConverter()
      {
      }

      #endregion

      #region Methods

      public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
      {
          double extentWidth, offset, viewportWidth;

          // A missing array, a null entry or NaN in any slot yields false rather than an
          // exception; the indexing assumes at least three values.
          if (values != null && values[0] != null && !values[0].Equals(double.NaN) && values[1] != null && !values[1].Equals(double.NaN) && values[2] != null && !values[2].Equals(double.NaN))
          {
              // A value that fails to parse leaves its variable at zero, so the comparison still
              // runs.
              double.TryParse(values[0].ToString(), out extentWidth);
              double.TryParse(values[1].ToString(), out offset);
              double.TryParse(values[2].ToString(), out viewportWidth);

              // Rounding to two decimals keeps tiny layout fractions from flipping the result,
              // e.g. 99.996 and 100.004 both become 100.
              return Math.Round(extentWidth + offset, 2) < Math.Round(viewportWidth, 2);
          }
          else
          {
              return false;
          }
      }

      public override object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
      {
          // The conversion is one-way only.
          throw new NotSupportedException();
      }

      #endregion
  }
}
