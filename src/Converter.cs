/*
 * WPF value converters that turn application state and model values into what XAML bindings show:
 * visibility, booleans, brushes, text and icons. Each derives from ConverterMarkupExtension<T> and
 * overrides Convert, and two also override ConvertBack. Several compare an enum's name with the
 * binding's string parameter. Others read shared singletons (ApplicationViewManager.Instance,
 * LocalizationManager.CurrentUICulture, Data.Instance.Sources) at conversion time, so their output
 * depends on that state when the binding is evaluated, not only on the bound value.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Globalization;
using Telvozo.MyFamilyTreeLocalization;
using System.Windows.Media.Animation;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Converts application view into boolean value for data binding
    /// </summary>
    public class ApplicationBoolViewConverter : ConverterMarkupExtension<ApplicationBoolViewConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ApplicationViewManager.ApplicationView view = (ApplicationViewManager.ApplicationView)value;

            // The match is on the enum member name, so the parameter must spell the member
            // exactly, including case; a null parameter gives false.
            return (view.ToString() == (string)parameter);
        }
    }

    /// <summary>
    /// Converts application view into visibility for data binding
    /// </summary>
    public class ApplicationVisibilityViewConverter : ConverterMarkupExtension<ApplicationVisibilityViewConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ApplicationViewManager.ApplicationView view; bool result;

            view = (ApplicationViewManager.ApplicationView)value;

            result = (view.ToString() == (string)parameter);

            // Hidden rather than Collapsed, so a non-matching element keeps its layout space.
            return result ? Visibility.Visible : Visibility.Hidden;
        }
    }

    /// <summary>
    /// Converts print font color for data binding
    /// </summary>
    public class PrintFontColorConverter : ConverterMarkupExtension<PrintFontColorConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The bound value is ignored and only the current action decides. Outside printing,
            // the brush is built from the application's "fontcolor" resource, which must be a
            // Color for the cast to succeed. While printing, black is used.
            if (ApplicationViewManager.Instance.CurrentAction != ApplicationViewManager.ApplicationAction.Printing)
            {
                return new SolidColorBrush((Color)Application.Current.TryFindResource("fontcolor"));
            }

            return Brushes.Black;
        }
    }


    /// <summary>
    /// Converts time slider year for data binding
    /// </summary>
    public class TimeSliderYearConverter : ConverterMarkupExtension<TimeSliderYearConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double year = (double)value;

            // Written as a negated comparison, so NaN also takes this branch. For example, -500
            // yields "500" followed by the localized BC text, while 1850 yields "1850".
            if (!(year >= 0))
            {
                return string.Format(CultureInfo.CurrentCulture, "{0} {1}", year * -1, MyFamilyTreeLocalization.Properties.Resources.BC);
            }
            else
            {
                return year.ToString(CultureInfo.CurrentCulture);
            }
        }
    }

    /// <summary>
    /// Converts gender to icon for data binding
    /// </summary>
    public class GenderToIconConverter : ConverterMarkupExtension<GenderToIconConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Male is the default icon, so any gender other than Female, including unset values,
            // shows the male image.
            Gender gender = (Gender)value; string imagePath = @"/MyFamilyTree;component/Images/Male.png";

            if (gender == Gender.Female) imagePath = @"/MyFamilyTree;component/Images/Female.png";

            return PhotoThumbnailHelper.CaptureImageThumbnail(imagePath, 16, true);
        }
    }

    /// <summary>
    /// Converts file name to icon for data binding
    /// </summary>
    public class FileNameToIconConverter : ConverterMarkupExtension<FileNameToIconConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The file name value is not used, and every item gets the same no-photo icon.
            return PhotoThumbnailHelper.CaptureImageThumbnail(@"/MyFamilyTree;component/Images/NoPhoto.png", 16, true);
        }
    }

    /// <summary>
    /// Converts first name into non-English possessive form
    /// </summary>
    public class NonEnglishFirstNamePossessiveFormConverter : ConverterMarkupExtension<NonEnglishFirstNamePossessiveFormConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && !string.IsNullOrEmpty(value.ToString()))
            {
                // Only cultures whose language is neither English nor Afrikaans get the localized
                // "of" word prefixed, so the value X becomes that word, a space, then X. Every
                // other case, including a null or empty name, yields an empty string.
                if (LocalizationManager.CurrentUICulture.TwoLetterISOLanguageName != "en" && LocalizationManager.CurrentUICulture.TwoLetterISOLanguageName != "af")
                {
                    return MyFamilyTreeLocalization.Properties.Resources.Of + " " + value;
                }
            }

            return string.Empty;
        }
    }

    /// <summary>
    /// Converts Enum to Visibility for data binding
    /// </summary>
    public class EnumToVisibilityConverter : ConverterMarkupExtension<EnumToVisibilityConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // An empty parameter yields UnsetValue, so the binding falls back to its default or
            // fallback value.
            if (string.IsNullOrEmpty(parameter.ToString()))
            {
                return DependencyProperty.UnsetValue;
            }

            // A value that is not a defined member of its enum, such as an out-of-range cast, also
            // yields UnsetValue.
            if (!Enum.IsDefined(value.GetType(), value))
            {
                return DependencyProperty.UnsetValue;
            }

            // The parameter is parsed as a member of the value's own enum type, and Enum.Parse
            // throws if the name is not a member.
            if (Enum.Parse(value.GetType(), parameter.ToString()).Equals(value))
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!string.IsNullOrEmpty(parameter.ToString()))
            {
                // Whatever the target pushes back, the source receives the member named by the
                // parameter, parsed as the binding's target type.
                return Enum.Parse(targetType, parameter.ToString());
            }
            else
            {
                return DependencyProperty.UnsetValue;
            }
        }
    }

    /// <summary>
    /// Converts merge view to visibility for data binding
    /// </summary>
    public class MergeViewConverter : ConverterMarkupExtension<MergeViewConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            MergeViewManager.MergeView view = (MergeViewManager.MergeView)value;

            bool result = (view.ToString() == (string)parameter);

            // The target type's full name selects the result: Visibility gets Visible or
            // Collapsed, Boolean gets the comparison, and any other type gets Binding.DoNothing,
            // which leaves the target unchanged.
            string typeName = targetType.ToString();

            if (typeName == "System.Windows.Visibility")
            {
                return result ? Visibility.Visible : Visibility.Collapsed;
            }

            if (typeName == "System.Boolean")
            {
                return result;
            }

            return Binding.DoNothing;
        }
    }

    /// <summary>
    /// Converts Source ID into the Source Record for data bindings
    /// </summary>
    public class SourceIdConverter : ConverterMarkupExtension<SourceIdConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string sourceId = (string)value;

            if (!string.IsNullOrEmpty(sourceId))
            {
                // The record is looked up by id in the shared Data.Instance.Sources collection,
                // and a null or empty id yields null without a lookup.
                return Data.Instance.Sources.Find(sourceId);
            }

            return null;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null source maps back to an empty id, matching Convert, which treats an empty id
            // as having no source.
            if (value == null)
            {
                return string.Empty;
            }

            return ((Source)value).Id;
        }
    }
}
