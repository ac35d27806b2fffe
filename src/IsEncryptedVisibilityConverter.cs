/*
 * Shows an element only when the open family file has a ".cfm" extension, ignoring the bound
 * value. Each call also sets or clears the taskbar overlay to match.
 */
using System;
using System.Windows;

namespace Telvozo.MyFamilyTree
{
    /*********************************************************************************/

    public class IsEncryptedVisibilityConverter : ConverterMarkupExtension<IsEncryptedVisibilityConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string fileName = Data.Instance.Family.FullyQualifiedFileName;
            // The extension check ignores case, so "TREE.CFM" counts; an empty or whitespace name
            // counts as not matching.
            if (!string.IsNullOrWhiteSpace(fileName) && fileName.EndsWith(".cfm", StringComparison.OrdinalIgnoreCase))
            {
                TaskBarManager.ShowSecureOverlay();

                return Visibility.Visible;
            }
            TaskBarManager.ClearOverlay();

            return Visibility.Collapsed;
        }
    }
}
