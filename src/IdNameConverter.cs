namespace Telvozo.MyFamilyTree
{
    #region Using directives

    using System;
    using System.Globalization;

    #endregion

    /// <summary>
    /// Declares the IdNameConverter class.
    /// </summary>
    public class IdNameConverter : ConverterMarkupExtension<IdNameConverter>
    {
        /// <summary>
        /// Initializes a new instance of the IdNameConverter class.
        /// </summary>
        public IdNameConverter()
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
            // Expects a string id. Any other non-null type makes the cast throw, and a null value
            // is passed straight to Find.
            Person person = Data.Instance.People.Find((string)value);
            if (person == null)
            {
                // An unknown id shows as blank text, not as an error.
                return string.Empty;
            }
            // Throws if the person found has no PrimaryName.
            return person.PrimaryName.FirstLast;
        }
    }
}
