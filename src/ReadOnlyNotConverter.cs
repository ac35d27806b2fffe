namespace Telvozo.MyFamilyTree
{
    #region Using directives

    using System;
    using System.Globalization;
    using System.Windows;

    #endregion

    /// <summary>
    /// Declares the ReadOnlyNotConverter class.
    /// </summary>
    public class ReadOnlyNotConverter : ConverterMarkupExtension<ReadOnlyNotConverter>
    {
        /// <summary>
        /// Initializes a new instance of the ReadOnlyNotConverter class.
        /// </summary>
        public ReadOnlyNotConverter()
        {
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The bound value is ignored and the current person's flag is returned inverted. This
            // throws if there is no current person. Like any converter, it only refreshes when the
            // binding re-evaluates.
            return Data.Instance.People.Current.IsReadOnly ? false : true;
        }
    }
}
