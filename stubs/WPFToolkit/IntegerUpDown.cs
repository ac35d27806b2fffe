// Stands in for the WPF Toolkit's IntegerUpDown: a text box holding a whole number between
// Minimum and Maximum; the Up and Down keys step it by one.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Microsoft.Windows.Controls
{
	public class IntegerUpDown : TextBox
	{
		public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(int?), typeof(IntegerUpDown),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));

		public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(int), typeof(IntegerUpDown),
			new PropertyMetadata(int.MinValue, OnRangeChanged));

		public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(int), typeof(IntegerUpDown),
			new PropertyMetadata(int.MaxValue, OnRangeChanged));

		public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble,
			typeof(RoutedPropertyChangedEventHandler<object>), typeof(IntegerUpDown));

		private bool _updatingText;

		public int? Value
		{
			get { return (int?)GetValue(ValueProperty); }
			set { SetValue(ValueProperty, value); }
		}

		public int Minimum
		{
			get { return (int)GetValue(MinimumProperty); }
			set { SetValue(MinimumProperty, value); }
		}

		public int Maximum
		{
			get { return (int)GetValue(MaximumProperty); }
			set { SetValue(MaximumProperty, value); }
		}

		public event RoutedPropertyChangedEventHandler<object> ValueChanged
		{
			add { AddHandler(ValueChangedEvent, value); }
			remove { RemoveHandler(ValueChangedEvent, value); }
		}

		private static object CoerceValue(DependencyObject d, object value)
		{
			var box = (IntegerUpDown)d;
			var number = (int?)value;
			if (!number.HasValue)
				return null;
			if (number.Value < box.Minimum)
				return box.Minimum;
			return number.Value > box.Maximum ? box.Maximum : number.Value;
		}

		private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			d.CoerceValue(ValueProperty);
		}

		private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var box = (IntegerUpDown)d;
			box.ShowValue();
			box.RaiseEvent(new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue, ValueChangedEvent));
		}

		private void ShowValue()
		{
			_updatingText = true;
			Text = Value.HasValue ? Value.Value.ToString(CultureInfo.CurrentCulture) : string.Empty;
			_updatingText = false;
		}

		/// <summary>
		/// Typed text sets the value once it reads as a whole number; an empty box clears it.
		/// </summary>
		protected override void OnTextChanged(TextChangedEventArgs e)
		{
			base.OnTextChanged(e);
			if (_updatingText)
				return;
			int number;
			if (string.IsNullOrWhiteSpace(Text))
				Value = null;
			else if (int.TryParse(Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out number))
				Value = number;
		}

		/// <summary>
		/// Leaving the box shows the value it holds, so text that was not a number (or was out of
		/// range) does not stay on screen.
		/// </summary>
		protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
		{
			base.OnLostKeyboardFocus(e);
			ShowValue();
		}

		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			base.OnPreviewKeyDown(e);
			if (e.Key == Key.Up || e.Key == Key.Down)
			{
				int step = e.Key == Key.Up ? 1 : -1;
				int current = Value ?? 0;
				if ((step > 0 && current < Maximum) || (step < 0 && current > Minimum))
					Value = current + step;
				e.Handled = true;
			}
		}
	}
}
