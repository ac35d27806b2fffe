/*
 * Code-behind for a task grid bound to the default collection view of the shared task list, with
 * add, delete, CSV export and a text filter. Typing in the filter box schedules a deferred action
 * that parses the text into a TaskFilter and installs its callback as the view's filter. The
 * filter text is cleared when a new family loads, or when the control's visibility changes while
 * the tasks view is current, so a stale filter does not carry over.
 */
namespace Telvozo.MyFamilyTree
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Linq;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Data;
  using System.Windows.Input;
  using Telvozo.MyFamilyTreeLocalization.Properties;

  /// <summary>
  /// Interaction logic for TasksView.xaml
  /// </summary>
  public sealed partial class TasksView : UserControl
  {
    private readonly TaskFilter _filter;
    /// <summary>
    /// Both delays are 300 ms, so filtering waits the same time whether the box holds text or has
    /// just been emptied.
    /// </summary>
    private readonly TimeSpan _delay;
    private readonly TimeSpan _delay2;

    /// <summary>
    /// Created on the first text change and reused for every later keystroke.
    /// </summary>
    private DeferredAction _deferredAction;

    public TasksView()
    {
      _filter = new TaskFilter();
      _delay = TimeSpan.FromMilliseconds(300.0);
      _delay2 = TimeSpan.FromMilliseconds(300.0);
      InitializeComponent();

      TasksColumnsPicker.ItemsSource = new ColumnPickerViewModelCollection(TasksGrid.Columns);
      TasksGrid.ItemsSource = CollectionViewSource.GetDefaultView(Data.Instance.Tasks) as ListCollectionView;
      Data.Instance.Family.NewFamilyLoaded += this.OnNewFamilyLoaded;
    }

    private void OnNewFamilyLoaded(object sender, EventArgs e)
    {
      // Clearing the text raises TextChanged, which schedules a filter pass with empty text.
      if (!String.IsNullOrEmpty(this.TaskFilter.Text))
        this.TaskFilter.Text = String.Empty;
    }

    private void CloseButton_Click(object sender, RoutedEventArgs e)
    {
      // Listeners are notified of task edits before the view is left.
      Data.Instance.Tasks.OnContentChanged();
      ApplicationViewManager.Instance.ShowDiagramView();
    }

    private void ExportCSV_Click(object sender, RoutedEventArgs e)
    {
      CreateCSVFile();
    }

    private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      if (ApplicationViewManager.Instance.CurrentView == ApplicationViewManager.ApplicationView.Tasks)
      {
        if (!String.IsNullOrEmpty(this.TaskFilter.Text))
          this.TaskFilter.Text = string.Empty;
      }
    }

    private void AddButton_Click(object sender, RoutedEventArgs e)
    {
      Data.Instance.Tasks.Add(new Task());
      Data.Instance.Tasks.OnContentChanged();
    }

    private void DeleteButton_Click(object sender, RoutedEventArgs e)
    {
      IList selectedTasks = TasksGrid.SelectedItems;
      if (selectedTasks == null)
        return;
      ObservableCollection<Task> taskToKeep = new ObservableCollection<Task>();

      // The kept tasks are copied first because Where is lazy over the same collection that Clear
      // and AddRange then rewrite; enumerating it during those calls would break.
      foreach (Task newTask in Data.Instance.Tasks.Where(existingTask => !selectedTasks.Contains(existingTask)))
      {
        taskToKeep.Add(newTask);
      }

      Data.Instance.Tasks.Clear();
      Data.Instance.Tasks.AddRange(taskToKeep);

      GarbageCollectorHelper.CollectGarbage();
    }

    private void DataGrid_Standard_Sorting(object sender, DataGridSortingEventArgs e)
    {
      // Ctrl+click on a header clears every column's sort arrow and, by marking the event handled,
      // stops the grid from applying its own sort.
      if (Keyboard.Modifiers == ModifierKeys.Control)
      {
        foreach (DataGridColumn col in TasksGrid.Columns)
        {
          col.SortDirection = null;
        }
        e.Handled = true;
      }
      GarbageCollectorHelper.CollectGarbage();
    }

    private void TaskFilter_TextChanged(object sender, TextChangedEventArgs e)
    {
      if (e == null)
        return;

      if (_deferredAction == null)
      {
        _deferredAction = DeferredAction.Create(() => this.Filter(this.TaskFilter.Text));
      }
      _deferredAction.Defer(!String.IsNullOrEmpty(this.TaskFilter.Text) ? _delay : _delay2);
    }

    private void Filter(String filterText)
    {
      _filter.Parse(filterText);

      ListCollectionView itemView = CollectionViewSource.GetDefaultView(this.TasksGrid.ItemsSource) as ListCollectionView;
      // No filter is installed while a row is being edited or added, but the parsed text stays in
      // _filter for the next pass.
      if (itemView == null || itemView.IsEditingItem || itemView.IsAddingNew)
        return;

      itemView.Filter = _filter.FilterCallback;
      GarbageCollectorHelper.CollectGarbage();
    }

    private void CreateCSVFile()
    {
      string[] fileExport = FileDialog.ShowDialog(FileDialog.FileDialogMode.Save, FileDialog.FileType.Csv, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Dialogs_Export, String.Empty);
      // A null result or an empty first path skips the export; only the first returned path is
      // used.
      string filename = fileExport != null ? fileExport[0] : null;
      if (!String.IsNullOrEmpty(filename))
      {
        CSVReport.CreateCSVFile(this.TasksGrid, filename, false);
      }
    }
  }
}
