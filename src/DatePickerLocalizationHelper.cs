/*
 * Clears the watermark text in every WPF DatePicker. A class handler on the Loaded event searches
 * each picker's visual tree for its DatePickerTextBox and empties the PART_Watermark content
 * control in that box's template.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Telvozo.MyFamilyTree
{
    public static class DatePickerLocalizationHelper
    {
        public static void LocalizeDatePickers()
        {
            // Call this before pickers load; it registers once for the DatePicker type, so every
            // instance created afterwards is covered too.
            EventManager.RegisterClassHandler(typeof(DatePicker), FrameworkElement.LoadedEvent, new RoutedEventHandler(DatePickerLoaded));
        }

        public static T GetChildOfType<T>(DependencyObject o) where T : DependencyObject
        {
            if (o == null) return default(T);
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(o); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(o, i);
                // Depth-first search that checks each child before descending into it, so the
                // first match in child order wins.
                var result = (child as T) ?? GetChildOfType<T>(child);
                if (result != null) return result;
            }
            return default(T);
        }

        public static void DatePickerLoaded(object sender, RoutedEventArgs e)
        {
            var dp = sender as DatePicker;
            if (dp != null)
            {
                var textBox = GetChildOfType<DatePickerTextBox>(dp);
                // Each lookup can fail, for example with a replaced template, and the picker is
                // then left unchanged.
                if (textBox == null) return;
                var cc = textBox.Template.FindName("PART_Watermark", textBox) as ContentControl;
                if (cc == null) return;
                cc.Content = string.Empty;
            }
        }
    }
}
