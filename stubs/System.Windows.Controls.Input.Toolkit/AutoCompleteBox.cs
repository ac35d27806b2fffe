// Stands in for the WPF Toolkit's AutoCompleteBox: an editable combo box over ItemsSource that,
// once MinimumPrefixLength characters are typed, completes the text to the first matching item
// and selects it; it raises TextChanged.
using System.Windows;

namespace System.Windows.Controls
{
	public class AutoCompleteBox : ComboBox
	{
		public static readonly RoutedEvent TextChangedEvent = EventManager.RegisterRoutedEvent("TextChanged", RoutingStrategy.Bubble,
			typeof(RoutedEventHandler), typeof(AutoCompleteBox));

		public static readonly DependencyProperty MinimumPrefixLengthProperty = DependencyProperty.Register("MinimumPrefixLength", typeof(int), typeof(AutoCompleteBox),
			new PropertyMetadata(1));

		static AutoCompleteBox()
		{
			TextProperty.OverrideMetadata(typeof(AutoCompleteBox), new FrameworkPropertyMetadata(string.Empty, OnTextChanged));
		}

		public AutoCompleteBox()
		{
			IsEditable = true;
		}

		/// <summary>
		/// The number of characters to type before the text is completed.
		/// </summary>
		public int MinimumPrefixLength
		{
			get { return (int)GetValue(MinimumPrefixLengthProperty); }
			set { SetValue(MinimumPrefixLengthProperty, value); }
		}

		public event RoutedEventHandler TextChanged
		{
			add { AddHandler(TextChangedEvent, value); }
			remove { RemoveHandler(TextChangedEvent, value); }
		}

		private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var box = (AutoCompleteBox)d;
			box.IsTextSearchEnabled = box.Text.Length >= box.MinimumPrefixLength;
			box.RaiseEvent(new RoutedEventArgs(TextChangedEvent));
		}
	}
}
