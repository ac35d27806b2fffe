/*
 * Lets the user view, add, filter, delete and export the LDS ordinance facts of the person
 * currently selected in the shared people list. The editor grid is bound to that person's LDSFacts
 * only while this view is the current application view. When the view is hidden, or the current
 * person changes while it is not visible, pending edits are committed and the grid is unbound.
 * Filtering is debounced: each filter text change restarts a 35 ms deferred action, which parses
 * the text into the FactFilter and refreshes the grid's default collection view. The fact type to
 * add is held in the add button's CommandParameter, which the combo box updates.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// Presents a UI that allows the user to add or edit LDS ordinance data for this person.
	/// </summary>
	public sealed partial class PersonLDSEventView
	{
		/// <summary>
		/// Debounce interval for filtering. Each keystroke restarts it, so the filter runs only
		/// after typing pauses for 35 ms.
		/// </summary>
		private readonly TimeSpan _delay;
		private readonly FactFilter _filter;

		/// <summary>
		/// Default view over the current person's LDSFacts. It stays null until the grid is first
		/// bound, and until then Filter does nothing.
		/// </summary>
		private ListCollectionView _collection;
        private DeferredAction _deferredAction;

	/// <summary>
	/// Constructor
	/// </summary>
	public PersonLDSEventView()
	{
        this._delay = TimeSpan.FromMilliseconds(35);
		this._filter = new FactFilter();
		this.InitializeComponent();
		// Until the user picks from the combo box, the add button targets the box's first item.
		// The label and CommandParameter must be set here so AddNewLDSEvent always has a type to
		// read.
		this.LDSEventAddButton.Content = Telvozo.MyFamilyTreeLocalization.Properties.Resources.PersonDetails_Add + Environment.NewLine + ((EnumPair)this.LDSEventComboBox.Items[0]).LocalizedDescription;
        this.LDSEventAddButton.CommandParameter = (EnumPair)this.LDSEventComboBox.Items[0];
        this.EventColumnsPicker.ItemsSource = new ColumnPickerViewModelCollection(this.PersonEventEditorGrid.Columns);
		this.PeopleList.PeopleListView.ItemsSource = new ListCollectionView(Data.Instance.People);
		Data.Instance.People.CurrentChanged += this.PeopleOnCurrentChanged;
        Data.Instance.Family.NewFamilyLoaded += this.Family_NewFamilyLoaded;
	}

		private void Family_NewFamilyLoaded(object sender, DataContentChangedEventArgs e)
		{
			this.PeopleList.FilterTextBox.Text = string.Empty;
		}

		/// <summary>
		/// A visible view rebinds to the new current person. A hidden view drops its binding so the
		/// grid does not keep the previous person's facts.
		/// </summary>
		private void PeopleOnCurrentChanged(object sender, EventArgs e)
		{
			if (this.IsVisible)
			{
				this.UpdatePersonEventEditorItemsSource();
			}
			else
			{
				this.PersonEventEditorGrid.CommitEdit();
				this.PersonEventEditorGrid.ItemsSource = null;
            }
		}

		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			Data.Instance.People.OnContentChanged();
			ApplicationViewManager.Instance.ShowDiagramView();
		}

		private void LDSEventAddButton_Click(object sender, RoutedEventArgs e)
		{
			this.AddNewLDSEvent();
		}

		private void PersonEventEditorGrid_CurrentCellChanged(object sender, EventArgs e)
		{
			this.PersonEventEditorGrid.BeginEdit();
		}

		private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (ApplicationViewManager.Instance.CurrentView == ApplicationViewManager.ApplicationView.PersonLDSEvent)
			{
				this.UpdatePersonEventEditorItemsSource();
			}
			else
			{
				this.PersonEventEditorGrid.CommitEdit();
				this.PersonEventEditorGrid.ItemsSource = null;
			}
		}

		private void LDSFactsComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Setting SelectedIndex to -1 at the end of this handler raises the event again. This
			// guard stops that second call from adding another fact.
			if (this.LDSEventComboBox.SelectedIndex == -1)
				return;

			if (this.LDSEventAddButton != null)
			{
				this.LDSEventAddButton.Content = Telvozo.MyFamilyTreeLocalization.Properties.Resources.PersonDetails_Add + Environment.NewLine + ((EnumPair)this.LDSEventComboBox.SelectedItem).LocalizedDescription;
				this.LDSEventAddButton.CommandParameter = this.LDSEventComboBox.SelectedItem;
			}
			this.AddNewLDSEvent();
			this.LDSEventComboBox.SelectedIndex = -1;
		}

		private void DeleteButton_Click(object sender, RoutedEventArgs e)
		{
			if (this.PersonEventEditorGrid.SelectedItems == null)
				return;

			if (Data.Instance.People.Current.IsReadOnly)
				return;

			// Keeps each fact that is unselected or not deletable, then replaces the collection's
			// contents with them. For example, with facts {A,B,C}, A and B selected and B not
			// deletable, the result is {B,C}.
			ObservableCollection<Fact> selectedFacts = new ObservableCollection<Fact>();
			foreach (Fact existingFact in Data.Instance.People.Current.LDSFacts.Where(this.IsNotSelectedAndCanDelete))
			{
				selectedFacts.Add(existingFact);
			}
			Data.Instance.People.Current.LDSFacts.Clear();
			Data.Instance.People.Current.LDSFacts.AddRange(selectedFacts);

			GarbageCollectorHelper.CollectGarbage();
		}

		private bool IsNotSelectedAndCanDelete(Fact existingFact)
		{
			return !this.PersonEventEditorGrid.SelectedItems.Contains(existingFact) || !existingFact.IsDeletable;
		}

		private void ExportCSV_Click(object sender, RoutedEventArgs e)
		{
			this.CreateCSVFile();
		}

		private void DataGrid_Standard_Sorting(object sender, DataGridSortingEventArgs e)
		{
			// Ctrl+click clears the sort direction on every column. Marking the event handled
			// stops the grid from applying a new sort.
			if (Keyboard.Modifiers == ModifierKeys.Control)
			{
				// SortDirection of null is the 'reset' value for a column.
				foreach (DataGridColumn column in this.PersonEventEditorGrid.Columns)
				{
					column.SortDirection = null;
				}
				e.Handled = true;
			}
			GarbageCollectorHelper.CollectGarbage();
		}

		private void EventFilter_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (e != null)
			{
				this.DeferUpdateFilter();
			}
		}

		private void UpdatePersonEventEditorItemsSource()
		{
			this.PersonEventEditorGrid.CommitEdit();
			this.PersonEventEditorGrid.ItemsSource = Data.Instance.People.Current.LDSFacts;
			// The grid filters through the default view of its source, and Filter relies on this
			// field being set.
			this._collection = CollectionViewSource.GetDefaultView(this.PersonEventEditorGrid.ItemsSource) as ListCollectionView;
			this._collection.Filter = this._filter.FilterCallback;
			// Setting the text to empty when it is already empty would not raise TextChanged. In
			// that case ClearFilter schedules the filter directly.
			this.ClearFilter();
		}

		private void ClearFilter()
		{
			if (string.IsNullOrEmpty(this.EventFilter.Text))
			{
				this.DeferUpdateFilter();
			}
			else
			{
				this.EventFilter.Text = string.Empty;
			}
		}

		private void Filter(string filterText)
		{
			if (this._collection == null)
				return;

			// A ListCollectionView cannot refresh while an add or edit transaction is open. Those
			// transactions are cancelled first, which discards the uncommitted changes.
			if (this._collection.IsAddingNew)
			{
				this._collection.CancelNew();
			}
			if (this._collection.IsEditingItem)
			{
				this._collection.CancelEdit();
			}
			this._filter.Parse(filterText);
			this._collection.Refresh();
		}

		private void DeferUpdateFilter()
		{
			if (this._deferredAction == null)
			{
				// The action is created once and reads EventFilter.Text when it runs, so it always
				// filters on the latest text.
				this._deferredAction = DeferredAction.Create(() => this.Filter(this.EventFilter.Text));
			}
			if (this.EventFilter != null)
			{
				this._deferredAction.Defer(this._delay);
			}
		}

		private void CreateCSVFile()
		{
			string[] filePathAndName = FileDialog.ShowDialog(FileDialog.FileDialogMode.Save, FileDialog.FileType.Csv, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Dialogs_Export, string.Empty);
			// A null result or an empty path ends the export. Only the first returned path is
			// used.
			string filePath = (filePathAndName != null ? filePathAndName[0] : null);
			if (String.IsNullOrEmpty(filePath))
				return;
			CSVReport.CreateCSVFile(this.PersonEventEditorGrid, filePath, false);
		}

	private void AddNewLDSEvent()
	{
		EnumPair item = (EnumPair)this.LDSEventAddButton.CommandParameter;
		string tag = item.Description;
		Person currentPerson = Data.Instance.People.Current;
		// The tag chooses the fact subclass. Baptism and confirmation share one class, and
		// endowment and initiatory share another. A tag that matches no case adds nothing, but the
		// content-changed notification below still fires.
		switch (tag)
		{
			case LDSBaptismFact.BaptismTag:
			case LDSBaptismFact.ConfirmationTag:
				LDSBaptismFact baptism = new LDSBaptismFact(tag);
				currentPerson.LDSFacts.Add(baptism);
				break;
			case LDSEndowmentFact.EndowmentTag:
			case LDSEndowmentFact.InitiatoryTag:
				LDSEndowmentFact endowment = new LDSEndowmentFact(tag);
				currentPerson.LDSFacts.Add(endowment);
				break;
			case LDSChildSealingFact.ChildSealingTag:
				LDSChildSealingFact childSealing = new LDSChildSealingFact(tag);
				currentPerson.LDSFacts.Add(childSealing);
				break;
			case LDSSpouseSealingFact.SpouseSealingTag:
				LDSSpouseSealingFact spouseSealing = new LDSSpouseSealingFact(tag);
				currentPerson.LDSFacts.Add(spouseSealing);
				break;
		}
		Data.Instance.People.Current.LDSFacts.OnContentChanged();
	}
	}
}
