/*
 * Turns a backup view enum value into a Visibility or a bool by comparing the value's name with
 * the converter parameter string. Several elements bound to the same view can each pass their own
 * name, and each shows only while its name is the current view.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace Telvozo.MyFamilyTree
{
    /*********************************************************************************/

    public class BackupViewConverter : ConverterMarkupExtension<BackupViewConverter>
    {
        /*********************************************************/

        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            BackupViewManager.BackupView view = (BackupViewManager.BackupView)value;

            // The comparison is ordinal and case-sensitive against the enum member name, so the
            // parameter must spell it exactly; a null parameter never matches and yields false.
            bool isVisible = view.ToString() == (string)parameter;

            switch (targetType.ToString())
            {
                case "System.Windows.Visibility":
                    return isVisible ? Visibility.Visible : Visibility.Collapsed;

                case "System.Boolean":
                    return isVisible;

                // default
                default:
                    // For any other target type the binding target is left unchanged rather than
                    // given a wrong type.
                    return Binding.DoNothing;
            }

        }
    }
}
