using Telvozo.MyFamilyTreeLocalization.Properties;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WPFTimeline;

namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// Interaction logic for FamilyTimelineView.xaml
	/// </summary>
	public sealed partial class FamilyTimelineView : UserControl
	{
		/// <summary>
		/// A pastel green colour (hex code '03C03C').
		/// </summary>
		private const string PastelGreen = "#03C03C";

		/// <summary>
		/// A pastel red colour (hex code 'C23B22').
		/// </summary>
		private const string PastelRed = "#C23B22";

		/// <summary>
		/// A pastel yellow colour (hex code 'D0C722').
		/// </summary>
		private const string PastelYellow = "#D0C722";

		private bool _exportTree;

		/// <summary>
		/// Stop updating the timeline from the slider, if <c>true</c>.
		/// </summary>
		private bool updatingSlider;

		/// <summary>
		/// The earliest year shown on the timeline.
		/// </summary>
		private int _minimumYear;

		/// <summary>
		/// The latest year shown on the timeline.
		/// </summary>
		private int _maximumYear;

		/// <summary>
		/// Initialize a new instance of the FamilyTimelineView class.
		/// </summary>
		public FamilyTimelineView()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Occurs when a <see cref="CloseButton"/> is clicked.
		/// </summary>
		/// <param name="sender">The object that raised the event.</param>
		/// <param name="e">The event arguments.</param>
		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			ApplicationViewManager.Instance.ShowDiagramView();

			// The events are cleared on leaving; they are rebuilt from the family data the next
			// time the view is shown.
			timeline.ClearEvents();
			timeline.Reload();
		}

		/// <summary>
		/// Occurs when the <see cref="slider"/> values has changed.
		/// </summary>
		/// <param name="sender">The object that raised the event.</param>
		/// <param name="e">The event arguments.</param>
		private void SliderChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			if (this.timeline != null && !updatingSlider)
			{
				TimeSpan totalTime = (timeline.MaxDateTime - timeline.MinDateTime);

				// 9998 matches the slider's Maximum in the XAML, so the slider value maps linearly
				// onto whole days between MinDateTime and MaxDateTime; e.g. a value of 4999 over a
				// 20,000-day range gives 10,000 days. Changing one without the other skews the
				// mapping.
				double days = (e.NewValue * totalTime.Days) / 9998;
				try
				{
					timeline.CurrentDateTime = timeline.MinDateTime + new TimeSpan((int)days, 0, 0, 0);
				}
				catch
				{
					// Adding the day span can throw when the result passes the largest DateTime,
					// so the timeline is pinned to DateTime.MaxValue instead.
					timeline.CurrentDateTime = DateTime.MaxValue;
				}
			}
		}

		/// <summary>
		/// Occurs when the selected date of the date picker has changed.
		/// </summary>
		/// <param name="sender">The object that raised the event.</param>
		/// <param name="e">The event arguments.</param>
		private void DatePicker_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
		{
			if (this.timeline != null)
			{
				TimeSpan totalTime = (timeline.MaxDateTime - timeline.MinDateTime);
				TimeSpan diff = (timeline.CurrentDateTime - timeline.MinDateTime);

				// Inverse of the slider mapping: days since MinDateTime as a fraction of the whole
				// range, scaled to 0..9998. A range of zero days divides by zero and yields NaN or
				// infinity.
				double days = ((double)diff.Days / (double)totalTime.Days) * 9998;
				// The slider change below raises SliderChanged; this flag keeps that handler from
				// writing CurrentDateTime back while the date picker is driving it.
				updatingSlider = true;
				if (this.slider != null)
				{
					slider.Value = days;
				}

				updatingSlider = false;
			}
		}

		/// <summary>
		/// Occurs when the export button has been clicked.
		/// </summary>
		/// <param name="sender">The object that raised the event.</param>
		/// <param name="e">The event arguments.</param>
		private void ExportTimeline(object sender, RoutedEventArgs e)
		{
			_exportTree = true;

			ApplicationViewManager.Instance.CurrentAction = ApplicationViewManager.ApplicationAction.Exporting;

			ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.TimelineReport;
		}

		/// <summary>
		/// Occurs when the visibility of the <see cref="FamilyTimelineView"/> has changed.
		/// </summary>
		/// <param name="sender">The object that raised the event.</param>
		/// <param name="e">The event arguments.</param>
		private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if ( ApplicationViewManager.Instance.CurrentView == ApplicationViewManager.ApplicationView.FamilyTimeline )
			{
				// The view becomes visible again after an export report, and the flag skips
				// rebuilding the events in that case; it is cleared so the next showing rebuilds
				// normally.
				if ( _exportTree )
				{
					_exportTree = false;
					return;
				}

				// The band is resized before the events are built because RefreshTimeline reads
				// MainBar.Height to decide how many rows to use.
				ResizeMainTimelineBand();
				DisplayTimeline();
				timeline.Reload();
			}
		}

		/// <summary>
		/// Occurs when the <see cref="FamilyTimelineView"/> size has changed.
		/// </summary>
		/// <param name="sender">The object that raised the event.</param>
		/// <param name="e">The event arguments.</param>
		private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			if ( e.HeightChanged && ApplicationViewManager.Instance.CurrentView == ApplicationViewManager.ApplicationView.FamilyTimeline )
			{
				TimelineSizeChanged();
			}
		}

		/// <summary>
		/// Changes the row of the timeline's events so that events close to each other don't overlap.
		/// </summary>
		private void RefreshTimeline()
		{
			const int NUMBER_OF_TIME_SEGMENTS = 235;

			if ( timeline.TimelineEvents.Count > 0 )
			{
				// One row per 70 pixels of band height, never fewer than 5; e.g. a 420-pixel band
				// gives 6 rows.
				int timeSegments = (Math.Max((int)Math.Truncate(MainBar.Height.Value / 70), 5));
				long[] DrawLayers = new long[timeSegments];
				int i;
				long tempDate;

				double timeOffset = timeline.MainBand.Calculator.ColumnPixelWidth;
				TimeSpan span = timeline.MainBand.Calculator.ColumnTimeWidth;
				// Pixels per tick, so a tick difference times this value gives a horizontal
				// distance in pixels.
				double SegmentsPerDay = timeOffset / span.Ticks;

				int counter = 0;

				//set the event rows
				foreach ( WPFTimeline.TimelineEvent ev in timeline.TimelineEvents )
				{
					// Rows hold the start ticks of their last event; an unused row holds 0, so any
					// event is far enough from it. The first row whose last event is more than 235
					// pixels back is taken; if none is, counter keeps its previous value.
					for ( i = 0; i < DrawLayers.Length; ++i )
					{
						tempDate = DrawLayers[i];
						double pixels = ( ev.StartDate.Ticks - tempDate ) * SegmentsPerDay;

						if ( pixels > NUMBER_OF_TIME_SEGMENTS ) //far enough from the row's last event, so use that row
						{
							counter = i;
							break;
						}
					}

					//If counter has reached the last row, reset to 0
					if ( counter >= timeSegments - 1 )
					{
						counter = 0;
					}

					DrawLayers[counter] = ev.StartDate.Ticks;

					//Update the event's appropriate row level
					ev.RowOverride = counter++;
				}
			}
		}

		/// <summary>
		/// Create a TimelineEvent object per individual item to be placed on the timeline.
		/// </summary>
		private void DisplayTimeline()
		{
			DateTime tempDate;

			_minimumYear = DateTime.Now.Year;
			_maximumYear = DateTime.MinValue.Year;

			List<TimelineEvent> tempEvents = new List<TimelineEvent>();

			foreach (Person person in Data.Instance.People)
			{
				//spouses
				foreach (SpouseRelationship spouseRelationship in person.SpouseRelationships)
				{
					TimelineEvent tEvent;

					// Only the male partner's relationship adds the marriage, so a couple's
					// marriage is not listed twice. Marriages with an imprecise date of more than
					// a month are left off.
					if
					(
						person.Biology.Gender == Gender.Male &&
						!spouseRelationship.Marriage.FactDate.SpansMoreThanOneMonth
					)
					{
						tempDate = (DateTime)spouseRelationship.Marriage.FactDate.StartDate;

						string desc = string.Format(CultureInfo.CurrentCulture, Telvozo.MyFamilyTreeLocalization.Properties.Resources.TimelineView_OnX,
										spouseRelationship.Marriage.FactDate.StartDate.Value.ToShortDateString());

						string tempName = string.Format(CultureInfo.CurrentCulture, Telvozo.MyFamilyTreeLocalization.Properties.Resources.TimelineView_XMarriedY,
										person.PrimaryName.FirstLast, spouseRelationship.RelationTo.PrimaryName.FirstLast);

						tEvent = new TimelineEvent("-1", desc, tempName, tempDate, 0);

						tempEvents.Add(tEvent);
					}
				}

				DateTime? oldFactDate;
				//events
				foreach (Fact fact in person.Facts)
				{
					// Facts dated over more than a month are left off, as they have no single
					// point on the timeline.
					if (!fact.FactDate.SpansMoreThanOneMonth)
					{
						string type = String.Empty;

						if ( fact.Tag == "AGE" )
						{
							type = "3492200";
						}
						else if ( fact.Tag == "RESI" )
						{
							type = "3492200";
						}

						oldFactDate = fact.FactDate.StartDate;
						DateTime date = oldFactDate.Value;

						string desc = fact.FactDateAndPlace;
						string name = string.Format(CultureInfo.CurrentCulture, Telvozo.MyFamilyTreeLocalization.Properties.Resources.TimelineView_XOfY, fact.LocalizedTag, person.PrimaryName.FirstLast);

						TimelineEvent tEvent = new TimelineEvent(type, desc, name, date, 0);
						tEvent.EventImage = person.PrimaryImage;
						tempEvents.Add(tEvent);
					}
				}
			}

			// Sorting puts the earliest event first and the latest last, which the year range
			// below depends on, and which RefreshTimeline needs to place events in date order.
			tempEvents.Sort();

			TimelineEvent firstEvent = tempEvents.FirstOrDefault();
			TimelineEvent lastEvent = tempEvents.LastOrDefault();

			_minimumYear = firstEvent != null ? firstEvent.StartDate.Year : DateTime.MinValue.Year;
			_maximumYear = lastEvent != null ? lastEvent.StartDate.Year : DateTime.Now.Year;

			// The range is only applied when it covers at least one day; with no events the years
			// fall back to DateTime.MinValue and the current year.
			if (new DateTime(_minimumYear, 1, 1) < new DateTime(_maximumYear, 12, 31))
			{
				timeline.MinDateTime = new DateTime(_minimumYear, 1, 1);

				timeline.MaxDateTime = new DateTime(_maximumYear, 12, 31);
			}

			timeline.ResetEvents(tempEvents);

			// Events must be laid out by the timeline before RefreshTimeline reads the band's
			// column widths and assigns rows.
			timeline.RefreshEvents();

			RefreshTimeline();
		}

		/// <summary>
		/// Resize the main timeline band based on this view's height.
		/// </summary>
		private void ResizeMainTimelineBand()
		{
			// 144 pixels are kept for the rest of the view; the height never goes below zero.
			MainBar.Height = new GridLength( Math.Max( ActualHeight - 144, 0 ) );
		}

		/// <summary>
		/// Occurs when the <see cref="timeline"/> size has changed.
		/// </summary>
		private void TimelineSizeChanged()
		{
			// ActualHeight can be NaN or infinite before layout, and a GridLength cannot be built
			// from those.
			if ( !Double.IsNaN( this.ActualHeight ) && !double.IsPositiveInfinity( this.ActualHeight ) )
			{
				ResizeMainTimelineBand();
			}

			this.DisplayTimeline();

			timeline.Reload();
		}
	}
}
