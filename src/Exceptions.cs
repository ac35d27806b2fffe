/*
 * Supplies WPF value converters that turn bound data values into display values, each deriving
 * from ConverterMarkupExtension so it can be used directly in markup. The text converters read the
 * language from LocalizationManager instead of the binding's culture argument, so their output
 * follows the application's UI language. When a value cannot be converted, the text converters
 * return an empty string and the image converter returns DependencyProperty.UnsetValue.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows;
using Telvozo.MyFamilyTreeLocalization;

namespace Telvozo.MyFamilyTree
{
    //implementation of IValueConverter for enum value localization
    public class EnumValueDescriptionConverter : ConverterMarkupExtension<EnumValueDescriptionConverter>
    {
        // return localized text for the name of the enum value
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any failure in the resource lookup is logged and turned into empty text, so the
            // binding shows a blank instead of throwing.
            try
            {
                // The enum member's name is itself the resource key, looked up for the current UI
                // culture.
                if (value is Enum)
                    return LocalizationManager.ResourceManager.GetString(value.ToString(),
                        LocalizationManager.CurrentUICulture);

                // Non-enum values, including null, produce empty text.
                return string.Empty;
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
                return string.Empty;
            }
        }
    }

    public class FirstNamePossessiveFormConverter : ConverterMarkupExtension<FirstNamePossessiveFormConverter>
    {
        // source: string
        // return possessive form of FirstName
        // + polish "u" with personal names :)
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return string.Empty; //child without parents

            if (string.IsNullOrEmpty(value.ToString()))
                return string.Empty; //child without parents

            // Polish appends "u " straight onto the name, so "Jan" becomes "Janu " with a trailing
            // space.
            if (LocalizationManager.CurrentUICulture.TwoLetterISOLanguageName == "pl")
                return value + "u ";

            // English appends a space and then the localized Of resource after the name.
            if (LocalizationManager.CurrentUICulture.TwoLetterISOLanguageName == "en")
                return value + " " + MyFamilyTreeLocalization.Properties.Resources.Of;

            // Any other UI language gets no possessive text at all.
            return string.Empty;
        }
    }

    public class ImageConverter : ConverterMarkupExtension<ImageConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string imageFilePath = value as string;
            // The converter parameter carries the decode width as text; a missing or non-numeric
            // parameter falls back to 0.
            string decodeWidthString = parameter as string;

            int decodeWidth;
            if (!int.TryParse(decodeWidthString, out decodeWidth))
                decodeWidth = 0;

            var thumbnail = PhotoThumbnailHelper.CaptureImageThumbnail(imageFilePath, decodeWidth, false);

            // UnsetValue lets the binding use its fallback value instead of showing a null image.
            if (thumbnail == null)
                return DependencyProperty.UnsetValue;

            return thumbnail;
        }
    }

    public class NotBoolToVisibilityConverter : ConverterMarkupExtension<NotBoolToVisibilityConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Convert.ToBoolean turns null into false, so null and false show the element and only
            // true collapses it.
            return System.Convert.ToBoolean(value, CultureInfo.InvariantCulture) ? Visibility.Collapsed : Visibility.Visible;
        }
    }

    public class NotConverter : ConverterMarkupExtension<NotConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast requires a bool value, and the same negation runs in both directions so
            // two-way bindings round-trip.
            return !(bool)value;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }
    }
}
