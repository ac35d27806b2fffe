using System.Windows;
using System.Windows.Controls;

namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// A text box for a date. The typed text is read like a GEDCOM date ("1950", "ABT 1950",
	/// "12 JAN 1950", "BET 1900 AND 1910" or a date in the user's format); text that holds no date
	/// is kept as free text.
	/// </summary>
	public class DateEditor : TextBox
	{
		public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(CustomDate), typeof(DateEditor),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

		private bool _updating;

		public CustomDate Value
		{
			get { return (CustomDate)GetValue(ValueProperty); }
			set { SetValue(ValueProperty, value); }
		}

		private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var editor = (DateEditor)d;
			if (editor._updating)
				return;
			editor._updating = true;
			editor.Text = e.NewValue == null ? string.Empty : ((CustomDate)e.NewValue).TextSummary;
			editor._updating = false;
		}

		protected override void OnTextChanged(TextChangedEventArgs e)
		{
			base.OnTextChanged(e);
			if (_updating)
				return;
			_updating = true;
			Value = GedcomDateHelper.GetDate(Text);
			_updating = false;
		}
	}
}
