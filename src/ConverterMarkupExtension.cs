using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Base of the value converters: usable in XAML as a markup extension ({local:XConverter}) or
    /// as a resource, always handing out one shared instance per converter type.
    /// </summary>
    /// <typeparam name="T">The converter type itself.</typeparam>
    public abstract class ConverterMarkupExtension<T> : MarkupExtension, IValueConverter, IMultiValueConverter
        where T : class, new()
    {
        private static T _converter;

        /// <summary>
        /// Returns the single instance of the converter.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new T();
            }

            return _converter;
        }

        /// <summary>
        /// Converts a single value; a converter that does not override it produces no value.
        /// </summary>
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Converts a value back; a one-way converter leaves the source unchanged.
        /// </summary>
        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }

        /// <summary>
        /// Converts several values; a converter that does not override it produces no value.
        /// </summary>
        public virtual object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Converts a value back to several; a one-way converter leaves the sources unchanged.
        /// </summary>
        public virtual object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
