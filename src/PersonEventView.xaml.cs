/*
 * A user control for viewing, adding, deleting, filtering and exporting the current person's facts
 * in a data grid. The constructor fills the attribute and event pickers, wires up the people list
 * and the column picker, and subscribes to changes of the current person and to new families being
 * loaded. The grid is bound to the current person's Facts only while this view is the active one.
 * Otherwise, pending edits are committed and the grid's source is released. Filter text goes
 * through one shared deferred action, which cancels any open edit, reparses the filter and
 * refreshes the collection view. New facts take their type from each add button's
 * CommandParameter, which a combobox pick updates before adding.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using LocalizedResources = Telvozo.MyFamilyTreeLocalization.Properties.Resources;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Interaction logic for PersonEventView.xaml
    /// </summary>
    public sealed partial class PersonEventView : UserControl
    {
        /// <summary>
        /// Public constructor
        /// </summary>
        public PersonEventView()
        {
            // The named controls used below are only set once InitializeComponent has run, so it
            // must come first.
            InitializeComponent();

            // Fill comboboxes from the enumeration
            AttributeComboBox.ItemsSource = new Descriptors().AttributeDescriptors;
            // Items[0] requires the descriptor list to have at least one value. The buttons start out
            // adding the first type until a combobox pick replaces it.
            AttributeAddButton.Content = LocalizedResources.PersonDetails_Add + ((EnumPair)AttributeComboBox.Items[0]).LocalizedDescription;
            AttributeAddButton.CommandParameter = (EnumPair)AttributeComboBox.Items[0];
            EventComboBox.ItemsSource = new Descriptors().EventDescriptors;
            EventAddButton.Content = LocalizedResources.PersonDetails_Add + ((EnumPair)EventComboBox.Items[0]).LocalizedDescription;
            EventAddButton.CommandParameter = (EnumPair)EventComboBox.Items[0];

            // Fill the people list from Data's People
            PeopleList.PeopleListView.ItemsSource = new ListCollectionView(Data.Instance.People);

            // The picker is built over the grid's own column collection, which exists only after
            // the XAML has been loaded.
            EventColumnsPicker.ItemsSource = new ColumnPickerViewModelCollection(PersonEventEditorGrid.Columns);

            // Initialize a filter
            _filter = new FactFilter();

            // Programmatic filter debounce delay
            _delay = TimeSpan.FromMilliseconds(35);

            // Subscribe to current person changed
            Data.Instance.People.CurrentChanged += PeopleOnCurrentChanged;

            // Subscribe to new family loaded
            Data.Instance.Family.NewFamilyLoaded += Family_NewFamilyLoaded;
        }

        private void Family_NewFamilyLoaded(object sender, DataContentChangedEventArgs e)
        {
            // Clearing the search text means a search typed for the previous family does not carry
            // over to the new family's people list.
            PeopleList.FilterTextBox.Text = string.Empty;
        }

        private void PeopleOnCurrentChanged(object sender, EventArgs e)
        {
            // If PersonEventView is currently visible, then update ItemsSource at once, otherwise release it
            if (IsVisible)
                UpdatePersonEventEditorItemsSource();
            else
            {
                // The commit comes first so that an open cell edit is written to the previous
                // person's fact before the grid is detached.
                PersonEventEditorGrid.CommitEdit();
                PersonEventEditorGrid.ItemsSource = null;
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Notify that the people have changed and return to the diagram area
            Data.Instance.People.OnContentChanged();
            // OnContentChanged is raised before the view switches, so listeners see the edits made
            // here.
            ApplicationViewManager.Instance.ShowDiagramView();
        }

        private void EventAddButton_Click(object sender, RoutedEventArgs e)
        {
            AddNewEvent();
        }

        private void AttributeAddButton_Click(object sender, RoutedEventArgs e)
        {
            AddNewAttribute();
        }

        private void AttributeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Setting SelectedIndex back to -1 at the end raises this handler again, and this
            // guard makes that second call do nothing. Resetting the selection also means that
            // picking the same entry twice still adds two facts.
            if (AttributeComboBox.SelectedIndex != -1)
            {
                if (AttributeAddButton != null)
                {
                    AttributeAddButton.Content = LocalizedResources.PersonDetails_Add + ((EnumPair)AttributeComboBox.SelectedItem).LocalizedDescription;
                    AttributeAddButton.CommandParameter = (EnumPair)AttributeComboBox.SelectedItem;
                }
                // Example: picking an attribute entry changes the button to read the Add text plus
                // that entry's description, adds one fact of that type, and then clears the
                // combobox.
                AddNewAttribute();
                AttributeComboBox.SelectedIndex = -1;
            }
        }

        private void EventComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (EventComboBox.SelectedIndex != -1)
            {
                if (EventAddButton != null)
                {
                    EventAddButton.Content = LocalizedResources.PersonDetails_Add + ((EnumPair)EventComboBox.SelectedItem).LocalizedDescription;
                    EventAddButton.CommandParameter = (EnumPair)EventComboBox.SelectedItem;
                }
                // This works the same way as the attribute picker, but goes through AddNewEvent,
                // which may change the person's IsLiving instead of, or as well as, adding a fact.
                AddNewEvent();
                EventComboBox.SelectedIndex = -1;
            }
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            if (PersonEventEditorGrid.SelectedItems == null || Data.Instance.People.Current.IsReadOnly)
                return;

            // Keep the facts that are not selected or cannot be deleted
            var backups = new ObservableCollection<Fact>();
            // A fact survives if it is not selected, or if it cannot be deleted. Example: with
            // facts A, B and C, where B and C are selected and C is not deletable, A and C remain,
            // in their original order.
            var remainingFacts = Data.Instance.People.Current.Facts.Where(existingFact => !PersonEventEditorGrid.SelectedItems.Contains(existingFact) || !existingFact.IsDeletable);
            foreach (var item in remainingFacts)
            {
                // The lazy query reads Facts, so it is copied into backups before Clear runs.
                // Otherwise clearing would empty the query as well.
                backups.Add(item);
            }
            Data.Instance.People.Current.Facts.Clear();
            Data.Instance.People.Current.Facts.AddRange(backups);
            GarbageCollectorHelper.CollectGarbage();
        }

        private void ExportCSV_Click(object sender, RoutedEventArgs e)
        {
            CreateCSVFile();
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The choice depends on the view manager's current view rather than on the new value
            // of IsVisible.
            if (ApplicationViewManager.Instance.CurrentView == ApplicationViewManager.ApplicationView.PersonEvent)
            {
                UpdatePersonEventEditorItemsSource();
            }
            else
            {
                PersonEventEditorGrid.CommitEdit();
                PersonEventEditorGrid.ItemsSource = null;
            }
        }

        private void DataGrid_Standard_Sorting(object sender, DataGridSortingEventArgs e)
        {
            // Ctrl+click on a header clears the sort direction of all columns
            if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                foreach (var dataGridColumn in PersonEventEditorGrid.Columns)
                {
                    dataGridColumn.SortDirection = null;
                }

                // Marking the event handled stops the grid from applying its own sort for this
                // click.
                e.Handled = true;
            }

            GarbageCollectorHelper.CollectGarbage();
        }

        private void EventFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            // A call with null arguments does not trigger a filter update.
            if (e != null)
                DeferUpdateFilter();
        }

        private void PersonEventEditor_LostFocus(object sender, RoutedEventArgs e)
        {
            // Refresh the bound data when focus leaves the grid
            UpdateBoundData();
        }

        private void PersonEventEditorGrid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Mouse up, mouse leave and lost focus all send the same notifications, so values
            // derived from the facts refresh after cell edits.
            UpdateBoundData();
        }

        private void PersonEventEditorGrid_MouseLeave(object sender, MouseEventArgs e)
        {
            UpdateBoundData();
        }

        private void PersonEventEditorGrid_CurrentCellChanged(object sender, EventArgs e)
        {
            if (PersonEventEditorGrid != null)
                PersonEventEditorGrid.BeginEdit();
        }

        private void UpdatePersonEventEditorItemsSource()
        {
            PersonEventEditorGrid.CommitEdit();

            if (Data.Instance.People.Current != null)
            {
                PersonEventEditorGrid.ItemsSource = Data.Instance.People.Current.Facts;

                // The default view is shared by everything bound to this same Facts collection, so
                // the filter predicate applies to all of them.
                _collection = CollectionViewSource.GetDefaultView(PersonEventEditorGrid.ItemsSource) as ListCollectionView;
                if (_collection != null)
                    _collection.Filter = new Predicate<object>(_filter.FilterCallback);

                // Resetting the filter makes a newly bound person start with an empty filter.
                ClearFilter();
            }
        }

        private void ClearFilter()
        {
            // Setting an already empty text to empty would raise no TextChanged event, so the
            // update is deferred directly. Otherwise, clearing the text raises TextChanged, and
            // that defers the update.
            if (string.IsNullOrEmpty(EventFilter.Text))
            {
                DeferUpdateFilter();
            }
            else
            {
                EventFilter.Text = string.Empty;
            }
        }

        private void Filter(string filterText)
        {
            if (_collection != null)
            {
                // Cancel editing before filtering
                if (_collection.IsEditingItem)
                {
                    _collection.CancelEdit();
                }
                else if (_collection.IsAddingNew)
                {
                    _collection.CancelNew();
                }
                _filter.Parse(filterText);
                _collection.Refresh();
            }
        }

        private void DeferUpdateFilter()
        {
            if (_deferredAction == null)
            {
                // The action is created once and reused. The lambda reads EventFilter.Text when it
                // runs, not when it is deferred, so it filters on the latest text.
                _deferredAction = DeferredAction.Create(() => Filter(EventFilter.Text));
            }

            if (EventFilter != null)
                _deferredAction.Defer(_delay);
        }

        private void UpdateBoundData()
        {
            // Notify the bindings of the current person and of the selected fact's date
            Data.Instance.People.Current.OnPropertyChanged("BirthRelationship");
            Data.Instance.People.Current.OnPropertyChanged("DeathRelationship");
            Data.Instance.People.Current.OnPropertyChanged("ParentList");
            Data.Instance.People.Current.Birth.OnPropertyChanged("Description");
            Data.Instance.People.Current.Death.OnPropertyChanged("Description");
            if (PersonEventEditorGrid.SelectedItem != null)
                ((Fact)PersonEventEditorGrid.SelectedItem).FactDate.OnPropertyChanged("Year");
        }

        private void CreateCSVFile()
        {
            var selectedContents = FileDialog.ShowDialog(FileDialog.FileDialogMode.Save, FileDialog.FileType.Csv, LocalizedResources.Dialogs_Export, string.Empty);
            // A null dialog result ends the export. Otherwise, the first entry is used as the
            // path, and a null or empty path writes nothing.
            if (selectedContents == null)
                return;

            var fileName = selectedContents[0] == null ? null : selectedContents[0];

            if (!string.IsNullOrEmpty(fileName)) CSVReport.CreateCSVFile(PersonEventEditorGrid, fileName, false);
        }

        private void AddNewAttribute()
        {
            var pair = (EnumPair)AttributeAddButton.CommandParameter;
            // The tag comes from the pair's Description, not from its LocalizedDescription.
            var fact = new AttributeFact { Tag = pair.Description };
            Data.Instance.People.Current.Facts.Add(fact);
            // Listeners are notified after the fact has been added.
            Data.Instance.People.Current.Facts.OnContentChanged();
        }

        private void AddNewEvent()
        {
            var pair = (EnumPair)EventAddButton.CommandParameter;
            var fact = new AttributeFact { Tag = pair.Description };
            var person = Data.Instance.People.Current;

            // An existing single fact of this kind only marks the person as not living
            if (fact.Tag == "EVENT_TAG_1" && person.IsLiving && person.Facts.Count(f => f.Tag == "EVENT_TAG_4") == 1)
            {
                person.IsLiving = false;
                ClearFilter();
                return;
            }

            // For these two tags, a living person is marked as not living, and the fact is still
            // added below.
            if ((fact.Tag == "EVENT_TAG_2" || fact.Tag == "EVENT_TAG_3") && person.IsLiving)
            {
                person.IsLiving = false;
                // ClearFilter resets the filter text and schedules a refresh of the grid's view.
                ClearFilter();
            }

            person.Facts.Add(fact);
            person.Facts.OnContentChanged();
        }

        private readonly FactFilter _filter;
        /// <summary>
        /// The default view of the bound Facts collection. It is null until the first bind and is
        /// replaced on every rebind.
        /// </summary>
        private ListCollectionView _collection;
        private readonly TimeSpan _delay;
        /// <summary>
        /// This is created on the first filter request and then reused.
        /// </summary>
        private DeferredAction _deferredAction;
    }
}
