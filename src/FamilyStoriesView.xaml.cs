/*
 * Shows the people collection as a name-sorted, filterable list and loads the chosen person into
 * the story editor. Before a new selection or a filter change takes effect, the editor is asked
 * whether unsaved changes may be left. If the user cancels, the previous person is reselected. A
 * shared flag marks selection changes the code makes itself, so that the selection handler skips
 * one event.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System;

namespace Telvozo.MyFamilyTree
{
    public sealed partial class FamilyStoriesView : UserControl
    {
        /// <summary>
        /// Set just before a code-driven selection change; the next SelectionChanged clears it and
        /// returns without prompting.
        /// </summary>
        bool programaticChange;

        public FamilyStoriesView()
        {
            InitializeComponent();

            var collectionView = new ListCollectionView(Data.Instance.People);
            collectionView.SortDescriptions.Add(new SortDescription("PrimaryName.FullName", ListSortDirection.Descending)); // Add initial sorting.
            StoriesListBox.ItemsSource = collectionView;
        }

        #region Events

        private void StoriesListView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Follows the filter box width less 50, never below 225: a 400-wide box gives 350, a
            // 250-wide box gives 225.
            NameColumn.Width = Math.Max(225, StoryFilterTextBox.ActualWidth - 50);
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Whenever the stories view becomes current, the filter is cleared and the first
            // person is selected if any exist.
            if (ApplicationViewManager.Instance.CurrentView == ApplicationViewManager.ApplicationView.FamilyStoryView)
            {
                StoryFilterTextBox.Text = string.Empty;
                if (Data.Instance.People.Count > 0)
                    StoriesListBox.SelectedIndex = 0;
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            if (StoryEditor.PromptToSave(MessageBoxButton.YesNoCancel))
                ApplicationViewManager.Instance.ShowDiagramView();
        }

        private void FilterTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (Visibility != Visibility.Visible)
                return;

            programaticChange = true;
            if (StoriesListBox.SelectedItem != null)
                StoriesListBox.SelectedItem = null;
            else
            {
                StoriesListBox.SelectedItem = null;
                // With nothing selected, setting null raises no event, so the handler is called
                // directly to consume the flag; otherwise it would swallow the next real
                // selection.
                StoriesListBox_SelectionChanged(null, null);
            }
            StoriesListBox.FilterList(StoryFilterTextBox.Text);
        }

        private void StoriesListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (programaticChange)
            {
                programaticChange = false;
                return;
            }
            if (Visibility != Visibility.Visible)
                return;
            if (StoryEditor.PromptToSave(MessageBoxButton.YesNoCancel))
            {
                StoryEditor.Person = (Person)StoriesListBox.SelectedItem;
                StoryEditor.Update();
            }
            else
            {
                // Cancel keeps the editor's person, and the flag stops the reselection from
                // prompting again.
                programaticChange = true;
                StoriesListBox.SelectedItem = StoryEditor.Person;
            }
        }
        #endregion
    }
}
