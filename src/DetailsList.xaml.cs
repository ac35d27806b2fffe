/*
 * Keeps a people list and the application's current person in step in both directions, and filters
 * the list as text is typed. Filter text changes go through DeferUpdateFilter, which queues
 * UpdateFilter on a single lazily built DeferredAction. Arrow-key moves are not committed while
 * the key is held; KeyUp commits them instead. _ignoreSelection is shared by the selection and key
 * handlers to skip one selection event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Interaction logic for DetailsList.xaml
    /// </summary>
    public sealed partial class DetailsList
    {
        readonly TimeSpan _delay = TimeSpan.FromMilliseconds(35);
        bool _ignoreSelection;
        DeferredAction _deferredAction;
        bool _useLargeDelay;

        public DetailsList()
        {
            // Set before InitializeComponent so selection events raised while the XAML loads do
            // not change the current person.
            _ignoreSelection = true;

            InitializeComponent();
            Data.Instance.People.CurrentChanged += PeopleOnCurrentChanged;

            _ignoreSelection = false;
        }

        void FamilyDataButton_Click(object sender, RoutedEventArgs e)
        {
            ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.FamilyData;
        }

        void PeopleListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var newSelection = (Person)((ListBox)sender).SelectedItem;
            // Any skipped event clears _ignoreSelection, so the flag suppresses at most one event;
            // while Up or Down is held, PeopleListView_KeyUp commits the selection instead.
            if (_ignoreSelection 
                || Keyboard.IsKeyDown(Key.Down) || Keyboard.IsKeyDown(Key.Up)
                || newSelection == null)
            {
                _ignoreSelection = false;
                return;
            }

            if (Data.Instance.People.Current != newSelection)
                Data.Instance.People.Current = newSelection;
        }

        void PeopleListView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Subtracts 189 in fixed widths, e.g. a 400-wide filter box gives 211, never below 80.
            NameColumn.Width = Math.Max(80, FilterTextBox.ActualWidth - 18 - 26 - 40 - 40 - 30 - 35);
        }

        void FilterTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (e != null)
            {
                DeferUpdateFilter();
            }
        }

        void UpdateFilter(string filterText)
        {
            PeopleListView.FilterList(filterText);

            // Guarded because Items[0] would fail on an empty list.
            if (PeopleListView.IsVisible && PeopleListView.HasItems)
            {
                PeopleListView.UpdateLayout();
                PeopleListView.ScrollIntoView(PeopleListView.Items[0]);
            }

            GarbageCollectorHelper.CollectGarbage();
        }

        void ClearFilter()
        {
            if (!String.IsNullOrEmpty(FilterTextBox.Text))
                FilterTextBox.Text = String.Empty;
        }

        void DeferUpdateFilter()
        {
            if (_deferredAction == null)
            {
                Action action = null;
                // The lambda reads FilterTextBox.Text when it runs, so the latest text is
                // filtered, not the text at creation.
                action = () => UpdateFilter(FilterTextBox.Text);
                _deferredAction = DeferredAction.Create(action);
            }

            // do nothing at design-time
            if (FilterTextBox == null)
                return;

            if (!_useLargeDelay)
            {
                _deferredAction.Defer(_delay);
                return;
            }

            _deferredAction.Defer(TimeSpan.FromMilliseconds(450));
            _useLargeDelay = false;
        }

        void PeopleOnCurrentChanged(object sender, EventArgs e)
        {
            // The list follows a current person chosen elsewhere (Back/Next, the chart); one the
            // filter hides is left unselected.
            PeopleListView.SelectedItem = Data.Instance.People.Current;
            // A person hidden by the filter leaves SelectedItem null, so there is nothing to
            // scroll to.
            if (PeopleListView.SelectedItem != null)
                PeopleListView.ScrollIntoView(PeopleListView.SelectedItem);
        }
        
        void PeopleListView_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                // Releasing an arrow key commits whatever the list moved to while the key was
                // down.
                _ignoreSelection = false;

                var newSelection = (Person)((ListBox)sender).SelectedItem;
                if (newSelection == null)
                    return;

                Data.Instance.People.Current = newSelection;
            }
        }
    }
}
