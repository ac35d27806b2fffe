namespace Telvozo.MyFamilyTree
{
    #region Using directives

    using System;
    using System.Globalization;
    using System.Windows;

    #endregion

    #region Class definition

    /// <summary>
    /// Declares the PrintViewConverter class.
    /// </summary>
    public class PrintViewConverter : ConverterMarkupExtension<PrintViewConverter>
    {
        /// <summary>
        /// Initializes a new instance of the PrintViewConverter class.
        /// </summary>
        public PrintViewConverter()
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
            // The input value is ignored. The result depends only on the application's current
            // action, so it refreshes only when the binding itself re-evaluates.
            ApplicationViewManager.ApplicationAction action = ApplicationViewManager.Instance.CurrentAction;
            if (action == ApplicationViewManager.ApplicationAction.Printing)
            {
                // Hidden rather than Collapsed keeps the element's space, so the layout does not
                // shift while printing.
                return Visibility.Hidden;
            }
            return Visibility.Visible;
        }
    }

    #endregion
}
