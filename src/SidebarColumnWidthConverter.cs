using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Globalization;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Converter turning view options into a column width appropriate for the size/maximization of the current app.  
    /// </summary>
    public class SidebarColumnWidthConverter : ConverterMarkupExtension<SidebarColumnWidthConverter>
    {
        /// <summary>
        /// Convert (into column width for the Grid) whether or not the app is running in the predetermined "maximized" mode
        /// and whether the current view is the Chart. 
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string para = parameter as string;
            // Full-screen mode hides both sidebars before the parameter is examined, so it
            // outranks every other rule.
            if (Properties.Settings.Default.Chart_FullScreenMode)
            {
                return 0d;
            }
            // The right sidebar gets a fixed 296 only in the Chart view, and is hidden elsewhere.
            if (para != null && para == "RightSidebar")
            {
                if (ApplicationViewManager.Instance.CurrentView == ApplicationViewManager.ApplicationView.Chart)
                {
                    return 296;
                }
                else
                {
                    return 0;
                }
            }
            else if (para != null && para == "LeftSidebar")
            {
                // The left sidebar takes unlimited width in the Chart view and none otherwise.
                if (ApplicationViewManager.Instance.CurrentView == ApplicationViewManager.ApplicationView.Chart)
                {
                    return double.PositiveInfinity;
                }
                else
                {
                    return 0d;
                }
            }
            // An unknown or missing parameter leaves the column width as it was.
            return Binding.DoNothing;
        }

        /// <summary>
        /// The same width, for a binding that also follows the full-screen setting: only the
        /// first value is passed on.
        /// </summary>
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(values[0], targetType, parameter, culture);
        }

        /// <summary>
        /// Widths are never pushed back to the settings or the view state.
        /// </summary>
        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
