using System;

namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// A span of dates, open at either end when a date is missing.
	/// </summary>
	internal sealed class DateRange
	{
		public DateTime? startdate;
		public DateTime? endDate;

		/// <summary>
		/// True when the event's date falls within the range, ends included.
		/// </summary>
		public bool IsInRange(OnThisDayEvent onThisDayEvent)
		{
			return (!startdate.HasValue || onThisDayEvent.Date >= startdate.Value)
				&& (!endDate.HasValue || onThisDayEvent.Date <= endDate.Value);
		}
	}
}
