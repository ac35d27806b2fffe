using System;

namespace WPFTimeline
{
	/// <summary>
	/// One dated event shown on a <see cref="TimelineTray"/>.
	/// </summary>
	public class TimelineEvent : IComparable<TimelineEvent>
	{
		/// <param name="type">The kind of event, as the caller names it.</param>
		/// <param name="description">The second line shown under the title.</param>
		/// <param name="title">The first line shown beside the event's mark.</param>
		/// <param name="startDate">When the event happened.</param>
		/// <param name="rowOverride">The row of the band the event is drawn in, 0 being the top.</param>
		public TimelineEvent(string type, string description, string title, DateTime startDate, int rowOverride)
		{
			Type = type;
			Description = description;
			Title = title;
			StartDate = startDate;
			RowOverride = rowOverride;
		}

		public string Type { get; private set; }

		public string Description { get; private set; }

		public string Title { get; private set; }

		public DateTime StartDate { get; private set; }

		/// <summary>
		/// The row of the band the event is drawn in, 0 being the top.
		/// </summary>
		public int RowOverride { get; set; }

		/// <summary>
		/// The path of a picture drawn beside the event, or empty for none.
		/// </summary>
		public string EventImage { get; set; }

		/// <summary>
		/// Orders events by date, earliest first.
		/// </summary>
		public int CompareTo(TimelineEvent other)
		{
			return other == null ? 1 : StartDate.CompareTo(other.StartDate);
		}
	}
}
