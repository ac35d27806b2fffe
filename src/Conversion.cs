/*
 * Holds the property names that change notifications of CustomDate are raised with. Each value
 * comes from nameof, so renaming a CustomDate property renames its constant too, and a raised name
 * cannot drift from its property.
 */
namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// Names used when the model raises its change notifications.
	/// </summary>
	public static class Conversion
	{
		/// <summary>
		/// The property names of <see cref="CustomDate"/>.
		/// </summary>
		public static class PropertiesChanged
		{
			/// <summary>
			/// nameof gives only the simple member name, so this constant is "CalendarDescriptor",
			/// with no type prefix.
			/// </summary>
			public const string CalendarDescriptor = nameof(CustomDate.CalendarDescriptor);
			public const string Descriptor = nameof(CustomDate.Descriptor);
			public const string StartDateDescriptor = nameof(CustomDate.StartDateDescriptor);
			public const string EndDateDescriptor = nameof(CustomDate.EndDateDescriptor);
			public const string IsStartBC = nameof(CustomDate.IsStartBC);
			public const string IsEndBC = nameof(CustomDate.IsEndBC);
			public const string IsDateRange = nameof(CustomDate.IsDateRange);
			public const string StartDate = nameof(CustomDate.StartDate);
			public const string EndDate = nameof(CustomDate.EndDate);
			public const string Text = nameof(CustomDate.Text);
			public const string TextSummary = nameof(CustomDate.TextSummary);
		}
	}
}
