/*
 * Turns a password view enum value into a Visibility or a bool by comparing the value's name with
 * the converter parameter string. Several elements bound to the same view can each show only while
 * their parameter names the current view.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace Telvozo.MyFamilyTree
{
    /*********************************************************************************/

    public class PasswordViewConverter : ConverterMarkupExtension<PasswordViewConverter>
    {
        /*********************************************************/

        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            PasswordViewManager.PasswordView view = (PasswordViewManager.PasswordView)value;

            // The match is ordinal and case-sensitive on the enum member name; a null parameter
            // never matches, giving false.
            bool isVisible = view.ToString() == (string)parameter;

            switch (targetType.ToString())
            {
                case "System.Windows.Visibility":
                    return isVisible ? Visibility.Visible : Visibility.Collapsed;

                case "System.Boolean":
                    return isVisible;

                // default
                default:
                    // Other target types leave the binding target unchanged.
                    return Binding.DoNothing;
            }

        }
    }
}
