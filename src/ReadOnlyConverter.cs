namespace Telvozo.MyFamilyTree
{
    #region Using directives

    using System;
    using System.Globalization;

    #endregion

    /// <summary>
    /// Declares the ReadOnlyConverter class.
    /// </summary>
    public class ReadOnlyConverter : ConverterMarkupExtension<ReadOnlyConverter>
    {
        /// <summary>
        /// Initializes a new instance of the ReadOnlyConverter class.
        /// </summary>
        public ReadOnlyConverter()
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
            // The bound value is ignored and the current person's IsReadOnly is returned
            // unchanged. The flag is read only when the binding converts, so a later change to it
            // does not update the target by itself.
            bool result;
            // Throws if People.Current is null.
            if (Data.Instance.People.Current.IsReadOnly)
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }
    }
}
