/*
 * A WPF control that lists the people of the loaded family in an editable grid, with a text
 * filter, a statistics sidebar, deletion and CSV export. The constructor wraps
 * Data.Instance.People in a ListCollectionView whose Filter is the FamilyFilter callback. Typing
 * in FilterTextBox goes through DeferUpdateFilter, which after _delay runs Filter: Filter parses
 * the text into _filter and refreshes the view. When a new family loads, pending edits are
 * committed, the callback is attached again and the filter is cleared.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Telvozo.MyFamilyTree
{
	#region FamilyDataView

	public sealed partial class FamilyDataView : UserControl
	{
		/// <summary>
		/// Set to 35 ms in the constructor; the time a filter change waits before Filter runs.
		/// </summary>
		private readonly TimeSpan _delay;
		private readonly FamilyFilter _filter;

		private ListCollectionView _collection;
		private DeferredAction _deferredAction;


		public FamilyDataView()
		{
			_delay = TimeSpan.FromMilliseconds(35);

			_filter = new FamilyFilter();

			PrepareView(this);

			this.InitializeComponent();

			ColumnsPicker.ItemsSource = new ColumnPickerViewModelCollection(FamilyEditorGrid.Columns);

			Data.Instance.Family.NewFamilyLoaded += OnFamilyNewFamilyLoaded;

			FamilyEditorGrid.ItemsSource = new ListCollectionView(Data.Instance.People);

			// Fetches the view the grid displays, so that Filter and Refresh act on the rows
			// actually shown.
			_collection = CollectionViewSource.GetDefaultView(FamilyEditorGrid.ItemsSource) as ListCollectionView;

			_collection.Filter = _filter.FilterCallback;

			_collection.Refresh();

			StatisticsSidebar.FilterChanged += OnFilterChanged;
		}

		private void OnFamilyNewFamilyLoaded(object sender, EventArgs e)
		{
			FamilyEditorGrid.CommitEdit();

			// Sets the callback again before the filter is cleared, so the new family's rows pass
			// through the same FamilyFilter.
			_collection.Filter = _filter.FilterCallback;

			ClearFilter();
		}

		private void OnFilterChanged(object sender, FilterChangedEventArgs e)
		{
			// Sidebar text is copied only when it is non-empty and differs from the box. Setting
			// the box raises Filter_TextChanged, which schedules the filtering.
			if (String.IsNullOrEmpty(e.FilterText) == false)
			{
				if (FilterTextBox.Text != e.FilterText)
				{
					FilterTextBox.Text = e.FilterText;
				}
			}
		}

		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			Data.Instance.People.OnContentChanged();

			ApplicationViewManager.Instance.ShowDiagramView();
		}

		private void DeleteButton_Click(object sender, RoutedEventArgs e)
		{
			if (FamilyEditorGrid.SelectedItem != null)
			{
				MessageBoxResult result = MessageBox.WPFMessageBox.Show(
						MyFamilyTreeLocalization.Properties.Resources.PersonDetails_ConfirmDeletePerson,
						MyFamilyTreeLocalization.Properties.Resources.PersonDetails_Person,
						MessageBoxButton.YesNo,
						MessageBoxImage.Exclamation);

				if (result == MessageBoxResult.Yes)
				{
					Person person = (Person)FamilyEditorGrid.SelectedItem;

					Data.Instance.People.DeletePerson(person);

					GarbageCollectorHelper.CollectGarbage();
				}
			}
		}

		private void ExportCSV_Click(object sender, RoutedEventArgs e)
		{
			CreateCSVFile();
		}

		private void FamilyEditorGrid_MouseUp(object sender, MouseButtonEventArgs e)
		{
			UpdateBoundData();
		}

		private void FamilyEditorGrid_MouseLeave(object sender, MouseEventArgs e)
		{
			UpdateBoundData();
		}

		private void FamilyEditorGrid_LostFocus(object sender, RoutedEventArgs e)
		{
			UpdateBoundData();
		}

		private void DataGrid_Standard_Sorting(object sender, DataGridSortingEventArgs e)
		{
			// A Ctrl-click on a header clears every column's sort arrow. Marking the event handled
			// stops the grid from applying its own sort.
			if (Keyboard.Modifiers == ModifierKeys.Control)
			{
				foreach (DataGridColumn column in FamilyEditorGrid.Columns)
				{
					column.SortDirection = null;
				}
				e.Handled = true;
			}

			GarbageCollectorHelper.CollectGarbage();
		}

		private void Filter_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (e != null)
			{
				DeferUpdateFilter();
			}
		}

		private void Filter(string filterText)
		{
			// Refresh throws while an add or edit transaction is open on the view, so any open one
			// is cancelled first.
			if (_collection.IsAddingNew)
			{
				_collection.CancelNew();
			}

			if (_collection.IsEditingItem)
			{
				_collection.CancelEdit();
			}

			_filter.Parse(filterText);

			_collection.Refresh();

			StatisticsSidebar.UpdateControls(filterText);
		}

		private void ClearFilter()
		{
			// Setting an already empty Text raises no TextChanged, so the update is scheduled
			// directly. Otherwise, emptying the box triggers it through Filter_TextChanged.
			if (String.IsNullOrEmpty(FilterTextBox.Text))
			{
				DeferUpdateFilter();
			}
			else
			{
				FilterTextBox.Text = String.Empty;
			}
		}

		private void DeferUpdateFilter()
		{
			// The sidebar reflects the typed text at once; Filter updates it again after the
			// delay.
			StatisticsSidebar.UpdateControls(FilterTextBox.Text);

			if (_deferredAction == null)
			{
				// Created once and reused. The lambda reads FilterTextBox.Text when it runs, so it
				// filters on the latest text, not the text at creation.
				_deferredAction = DeferredAction.Create(() => Filter(FilterTextBox.Text));
			}

			if (FilterTextBox != null)
			{
				_deferredAction.Defer(_delay);
			}
		}

		private void UpdateBoundData()
		{
			// Raises change notifications for the selected person's computed display values so
			// their cells redraw after edits, then refreshes the sidebar.
			if (FamilyEditorGrid.SelectedItem == null)
			{
				return;
			}

			Person person = (Person)FamilyEditorGrid.SelectedItem;

			person.PrimaryName.OnPropertyChanged(nameof(Person.PrimaryName.DisplayName));
			person.Birth.OnPropertyChanged(nameof(Person.Birth.BirthDateString));
			person.OnPropertyChanged(nameof(Person.AgeDisplayString));
			person.OnPropertyChanged(nameof(Person.DisplayColor));
			person.OnPropertyChanged(nameof(Person.FamilyHeadLevel));
			person.OnPropertyChanged(nameof(Person.IdentificationLowercase));
			person.OnPropertyChanged(nameof(Person.TitlesDisplayString));
			person.OnPropertyChanged(nameof(Person.TagsDisplayString));
			person.OnPropertyChanged(nameof(Person.Biology.CategoryText));
			person.Biology.OnPropertyChanged(nameof(Person.Biology.CanChangeGender));

			StatisticsSidebar.Refresh();
		}

		private void CreateCSVFile()
		{
			string[] filter = FileDialog.ShowDialog(
					FileDialog.FileDialogMode.Save,
					FileDialog.FileType.Csv,
					MyFamilyTreeLocalization.Properties.Resources.Dialogs_Export,
					String.Empty);

			// Only the first returned path is used; a null array or an empty name means the dialog
			// was cancelled.
			string fileName = (filter != null) ? filter[0] : null;

			if (String.IsNullOrEmpty(fileName))
			{
				return;
			}

			CSVReport.CreateCSVFile(
					FamilyEditorGrid,
					fileName,
					true);
		}

		private void FamilyEditorGrid_CurrentCellChanged(object sender, EventArgs e)
		{
			// Moving to another cell puts it straight into edit mode.
			FamilyEditorGrid.BeginEdit();
		}
	}

	#endregion
}
