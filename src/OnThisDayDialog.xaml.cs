/*
 * Shows the events that fall on one calendar day, matching by month and day only, so any year
 * counts. The held date starts at the current time and moves a day at a time through the arrow
 * handlers. Each move, and each time the control becomes visible, rebuilds the list. A rebuild
 * merges entries from OnThisDayManager with the dated facts of every person in Data, sorts them
 * together, and updates the header.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using System.Windows.Media.Animation;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Interaction logic for OnThisDayDialog.xaml
    /// </summary>
    public sealed partial class OnThisDayDialog : UserControl
    {
        /// <summary>
        /// Only its month and day select events; the year matters only for the boundary checks when
        /// stepping.
        /// </summary>
        DateTime onThisDayDate;

        public OnThisDayDialog()
        {
            this.onThisDayDate = DateTime.Now;
            InitializeComponent();
            LoadEventsForSelectedDate();
            // The dialog is made once with the main window, so the family's events are read again
            // each time it is shown.
            IsVisibleChanged += (sender, e) => { if (IsVisible) LoadEventsForSelectedDate(); };
        }

        #region UI Handling
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            ApplicationViewManager.Instance.ShowDiagramView();
        }

        private void NextDay_MouseDown(object sender, RoutedEventArgs e)
        {
            // Stops at the last representable day, where AddDays(1) would throw
            // ArgumentOutOfRangeException.
            if (onThisDayDate.Date == DateTime.MaxValue.Date)
                return;

            onThisDayDate = onThisDayDate.AddDays(1);
            LoadEventsForSelectedDate();
        }

        private void PreviousDay_MouseDown(object sender, RoutedEventArgs e)
        {
            // Stops at the first representable day, where AddDays(-1) would throw in the same way.
            if (onThisDayDate.Date == DateTime.MinValue.Date)
                return;

            onThisDayDate = onThisDayDate.AddDays(-1);
            LoadEventsForSelectedDate();
        }

        private void OnHyperlinkRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            InternetHelper.SearchWeb(e.Uri.AbsoluteUri);
        }
        #endregion //UI Handling

        private void LoadEventsForSelectedDate()
        {
            // Clearing first keeps repeated loads from stacking duplicate entries.
            EventList.Items.Clear();

            List<OnThisDayEvent> events = null;

            int month = onThisDayDate.Month;
            int day = onThisDayDate.Day;
            // The day is compared only when the month matches, so a 29 February selection picks up
            // events dated 29 February in any year.
            events = OnThisDayManager.Instance.EventsList.Where(wikiEvent =>
                {
                    DateTime eventDate = wikiEvent.Date;

                    if (eventDate.Month == month)
                    {
                        DateTime compareDate = wikiEvent.Date;
                        return compareDate.Day == day;
                    }

                    return false;
                }).ToList();

            //consult people data for family events
            foreach (Person person in Data.Instance.People)
            {
                foreach (Fact fact in person.Facts)
                {
                    // A fact without a start date cannot be placed on a day, so it is skipped.
                    if (!fact.FactDate.StartDate.HasValue)
                        continue;

                    DateTime factDate = fact.FactDate.StartDate.Value;
                    if (factDate.Month != month || factDate.Day != day)
                        continue;

                    OnThisDayEvent familyEvent = new OnThisDayEvent();
                    familyEvent.IsFamilyEvent = true;
                    familyEvent.Date = fact.FactDate.StartDate.Value;
                    // Text is the fact tag, the localized Of word and the person's name, then
                    // optionally the In word and the place, ending with a period.
                    familyEvent.Description = String.Format("{0} {1} {2}", fact.LocalizedTag, MyFamilyTreeLocalization.Properties.Resources.Of, person.PrimaryName.FirstLast);
                    if (!String.IsNullOrWhiteSpace(fact.PlaceDetails.Description))
                        familyEvent.Description += String.Format(" {0} {1}", MyFamilyTreeLocalization.Properties.Resources.In, fact.PlaceDetails.Description);
                    familyEvent.Description += ".";
                    events.Add(familyEvent);
                }
            }

            // Sorting after the merge interleaves family facts with the other events by
            // OnThisDayEvent's own ordering, instead of leaving them at the end.
            events.Sort();

            foreach (OnThisDayEvent evt in events)
                EventList.Items.Add(evt);

            //update header
            EventsOnTitle.Text = String.Format(MyFamilyTreeLocalization.Properties.Resources.OnThisDay_EventsOnSpace, onThisDayDate.ToString("MMMM"), onThisDayDate.ToString("dd"));
        }
    }
}
