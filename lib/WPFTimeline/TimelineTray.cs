using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace WPFTimeline
{
	/// <summary>
	/// A time line: its main band shows the events around <see cref="CurrentDateTime"/>, which
	/// stands in the middle, between <see cref="MinDateTime"/> and <see cref="MaxDateTime"/>. The
	/// band fills the tray's first row.
	/// </summary>
	public class TimelineTray : Grid
	{
		public static readonly DependencyProperty CurrentDateTimeProperty = DependencyProperty.Register("CurrentDateTime", typeof(DateTime), typeof(TimelineTray),
			new FrameworkPropertyMetadata(DateTime.Today, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnCurrentDateTimeChanged, CoerceCurrentDateTime));

		private readonly List<TimelineEvent> _events = new List<TimelineEvent>();

		private DateTime _minDateTime = DateTime.MinValue;

		private DateTime _maxDateTime = DateTime.MaxValue;

		public TimelineTray()
		{
			MainBand = new TimelineBand(this);
			Children.Add(MainBand);
		}

		/// <summary>
		/// The band that draws the events.
		/// </summary>
		public TimelineBand MainBand { get; private set; }

		/// <summary>
		/// The events on the time line, in date order once <see cref="ResetEvents"/> has set them.
		/// </summary>
		public List<TimelineEvent> TimelineEvents
		{
			get { return _events; }
		}

		/// <summary>
		/// The date in the middle of the band; kept between <see cref="MinDateTime"/> and
		/// <see cref="MaxDateTime"/>.
		/// </summary>
		public DateTime CurrentDateTime
		{
			get { return (DateTime)GetValue(CurrentDateTimeProperty); }
			set { SetValue(CurrentDateTimeProperty, value); }
		}

		public DateTime MinDateTime
		{
			get { return _minDateTime; }
			set
			{
				_minDateTime = value;
				CoerceValue(CurrentDateTimeProperty);
			}
		}

		public DateTime MaxDateTime
		{
			get { return _maxDateTime; }
			set
			{
				_maxDateTime = value;
				CoerceValue(CurrentDateTimeProperty);
			}
		}

		private static object CoerceCurrentDateTime(DependencyObject d, object value)
		{
			var tray = (TimelineTray)d;
			var date = (DateTime)value;
			if (date < tray.MinDateTime)
				return tray.MinDateTime;
			return date > tray.MaxDateTime ? tray.MaxDateTime : date;
		}

		private static void OnCurrentDateTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((TimelineTray)d).MainBand.InvalidateVisual();
		}

		/// <summary>
		/// Removes all events.
		/// </summary>
		public void ClearEvents()
		{
			_events.Clear();
		}

		/// <summary>
		/// Replaces the events with the given ones, in date order.
		/// </summary>
		public void ResetEvents(IEnumerable<TimelineEvent> events)
		{
			_events.Clear();
			_events.AddRange(events);
			_events.Sort();
		}

		/// <summary>
		/// Draws the events at their dates and rows as they are now.
		/// </summary>
		public void RefreshEvents()
		{
			MainBand.InvalidateVisual();
		}

		/// <summary>
		/// Reads the events' pictures afresh and draws the band again.
		/// </summary>
		public void Reload()
		{
			MainBand.ClearImages();
			MainBand.InvalidateVisual();
		}
	}
}
