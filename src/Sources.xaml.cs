using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Linq;
using LocalizedResources = Telvozo.MyFamilyTreeLocalization.Properties.Resources;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Interaction logic for Sources.xaml
    /// </summary>
    public sealed partial class Sources : UserControl
    {
        /// <summary>
        /// Constructor 
        /// </summary>
        public Sources()
        {
            // Must be called before any UI elements are accessed 
            InitializeComponent();
            // The lists show the family's sources and repositories; the selected source is the
            // current one.
            DataContext = Data.Instance;
        }

        /// <summary>
        /// Invoked when the Add Repository button is clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddRepositoryButton_Click(object sender, RoutedEventArgs e)
        {
            // The new repository is selected in the combo box, which raises SelectionChanged and
            // so enables the Delete button.
            AddRepository();
        }

        /// <summary>
        /// Invoked when the Delete Repository button is clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeleteRepositoryButton_Click(object sender, RoutedEventArgs e)
        {
            // This acts on the repository named by the current source, not on the combo box
            // selection.
            DeleteRepository();
        }

        /// <summary>
        /// Invoked when the Cancel button is clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Adds and deletes take effect on Data.Instance immediately, so leaving the screen
            // here does not undo them.
            ApplicationViewManager.Instance.ShowDiagramView();
        }

        /// <summary>
        /// Invoked when the Add Source button is clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddSourceButton_Click(object sender, RoutedEventArgs e)
        {
            // The "+" Border's MouseDown also routes here. Its MouseButtonEventArgs derives from
            // RoutedEventArgs, so the same handler fits both.
            AddSource();
        }

        /// <summary>
        /// Invoked when the Delete Source button is clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeleteSourceButton_Click(object sender, RoutedEventArgs e)
        {
            DeleteSource();
        }

        /// <summary>
        /// Invoked when the Export button is clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExportSourcesButton_Click(object sender, RoutedEventArgs e)
        {
            ExportSourceReport();
        }

        /// <summary>
        /// Invoked when the Sources ListBox has a keystroke.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SourcesListBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Check for delete key
            if (e.Key == Key.Delete)
            {
                DeleteSource();
            }
            else if (e.Key == Key.OemPlus)
            {
                // Key.OemPlus is the main-keyboard plus key. The numeric keypad's Add key is a
                // different Key value and is not handled.
                AddSource();
            }
        }

        /// <summary>
        /// An edit of the current source's fields marks the sources changed, so Close asks to save it.
        /// </summary>
        private void SourceFields_SourceUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            Data.Instance.Sources.OnContentChanged();
        }

        /// <summary>
        /// An edit of the chosen repository's fields marks the repositories changed.
        /// </summary>
        private void RepositoryFields_SourceUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            Data.Instance.Repositories.OnContentChanged();
            e.Handled = true;
        }

        /// <summary>
        /// Invoked when a different Repository is selected.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SourceRepositoryComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Enable the delete repository button only when something is selected
            DeleteRepositoryButton.IsEnabled = SourceRepositoryComboBox.SelectedIndex >= 0;
        }

        /// <summary>
        /// Invoked when the Sources ListBox is made visible.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SourcesListBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // No change can be raised when there is no current source, for example when the
            // collection is empty.
            if (Data.Instance.Sources.Current != null)
            {
                // This runs whenever the list is shown or hidden, because e.NewValue is not
                // checked. It raises a change on the current source so its bindings re-read it.
                Data.Instance.Sources.Current.OnPropertyChanged("Source.Source");
            }
        }

        /// <summary>
        /// Add a repository.
        /// </summary>
        private void AddRepository()
        {
            // Add a blank repository
            Repository repository = new Repository(string.Empty, string.Empty);

            // Add it to the collection
            Data.Instance.Repositories.Add(repository);

            // Make sure lists properly detect a content change
            Data.Instance.Repositories.OnContentChanged();

            // Put it in the edit mode
            SourceRepositoryComboBox.SelectedItem = repository;
        }

        /// <summary>
        /// Delete a repository
        /// </summary>
        private static void DeleteRepository()
        {
            // Get repository
            Repository repository = Data.Instance.Repositories.Find(Data.Instance.Sources.Current.Repository);

            // Set the source reference to empty
            Data.Instance.Sources.Current.Repository = string.Empty;

            // Make sure they selected one
            if (repository == null)
            {
                // No repository matches the current source's reference, so there is nothing to
                // delete.
                return;
            }

            // Make sure repository isn't being used
            if (IsRepositoryReferenced(repository))
            {
                // The current source's reference was cleared above, so only other sources that
                // still name this repository block the delete. In that case it returns without a
                // message.
                return;
            }

            // Confirm remove
            MessageBoxResult result = MessageBox.WPFMessageBox.Show(LocalizedResources.Sources_ConfirmDeleteRepository, LocalizedResources.Sources_Repository, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);

            // Ensure confirm
            if (result != MessageBoxResult.Yes)
            {
                // Any answer other than Yes leaves the repository in place.
                return;
            }

            // Remove it
            Data.Instance.Repositories.Remove(repository);

            // Make sure lists properly detect a content change
            Data.Instance.Repositories.OnContentChanged();

            // Make sure there still is one
            if (Data.Instance.Repositories.Count > 0)
            {
                // Set the first repository
                Data.Instance.Repositories.Current = Data.Instance.Repositories[0];
            }
        }

        /// <summary>
        /// Determines if repository used in the source document.
        /// </summary>
        /// <param name="repositoryToRemove">Repository to remove.</param>
        /// <returns>True if a source refers to the repository.</returns>
        private static bool IsRepositoryReferenced(Repository repositoryToRemove)
        {
            // Determine if the repository is in use. 
            int count = Data.Instance.Sources.Where(s => s.Repository == repositoryToRemove.Id).Count();
            // Sources hold the repository's Id as a string, so the match is on Id, not on the
            // Repository object.
            return count > 0;
        }

        /// <summary>
        /// Add a source.
        /// </summary>
        private void AddSource()
        {
            // Add a blank source
            Source source = new Source(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);

            // Add it to the collection
            Data.Instance.Sources.Add(source);

            // Make sure lists properly detect a content change
            Data.Instance.Sources.OnContentChanged();

            // Put it in the edit mode
            SourcesListBox.SelectedItem = source;
        }

        /// <summary>
        /// Delete a source
        /// </summary>
        private static void DeleteSource()
        {
            // Get the selected source
            Source source = Data.Instance.Sources.Current;

            // Check it
            if (source == null)
            {
                // With no current source there is nothing to delete, and no message is shown.
                return;
            }

            // Make sure source isn't being used
            if (IsSourceReferenced(source))
            {
                // The message names the source by its ShortTitle, formatted with the current
                // culture.
                MessageBox.WPFMessageBox.Show(string.Format(CultureInfo.CurrentCulture, LocalizedResources.Sources_UnableToDelete, source.ShortTitle), LocalizedResources.Sources_Source, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // Confirm remove
            MessageBoxResult result = MessageBox.WPFMessageBox.Show(LocalizedResources.Sources_ConfirmDelete, LocalizedResources.Sources_Source, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);

            // Ensure confirm
            if (result != MessageBoxResult.Yes)
            {
                // Any answer other than Yes leaves the source in place.
                return;
            }

            // Remove it
            Data.Instance.Sources.Remove(source);

            // Make sure lists properly detect a content change
            Data.Instance.Sources.OnContentChanged();

            // Make sure there still is one
            if (Data.Instance.Sources.Count > 0)
            {
                // Set the first source
                Data.Instance.Sources.Current = Data.Instance.Sources[0];
            }
        }

        /// <summary>
        /// Determines if source used in the document.
        /// </summary>
        /// <param name="sourceToRemove">Source to remove.</param>
        /// <returns>True if a citation refers to the source.</returns>
        private static bool IsSourceReferenced(Source sourceToRemove)
        {
            // Starts true, so with no people at all the source counts as unreferenced and may be
            // deleted.
            bool noReference = true;

            // Make sure there are no citations of the source.
            foreach (Person person in Data.Instance.People)
            {
                // Stop scanning people as soon as one reference has been found; a single citation
                // is enough to block deletion.
                if (!noReference)
                {
                    break;
                }

                // Check facts and LDS facts
                int count = (from f in person.Facts.SelectMany(f => f.Citations.Citations) where f.Source == sourceToRemove.Id select f).Count();
                // LDS facts carry their own citations and count the same as ordinary facts.
                count += (from f in person.LDSFacts.SelectMany(f => f.Citations.Citations) where f.Source == sourceToRemove.Id select f).Count();

                // Check names  
                foreach (Name n in person.Names.Names)
                {
                    // Citations on each of the person's names also keep the source from being
                    // deleted.
                    count += n.Citations.Citations.Where(c => c.Source == sourceToRemove.Id).Count();
                }

                // Check the spouses
                foreach (SpouseRelationship spouseRelationship in person.SpouseRelationships)
                {
                    // Check marriage
                    if (spouseRelationship.Marriage != null)
                    {
                        // Marriage can be null for a spouse relationship without one, and is then
                        // skipped.
                        count += spouseRelationship.Marriage.Citations.Citations.Where(c => c.Source == sourceToRemove.Id).Count();
                    }

                    // Check divorce
                    if (spouseRelationship.Divorce != null)
                    {
                        // Divorce can be null, and is then skipped.
                        count += spouseRelationship.Divorce.Citations.Citations.Where(c => c.Source == sourceToRemove.Id).Count();
                    }
                }

                // Count is reset for each person, so this reflects only the current person. The
                // loop stops at the first person with any citation, so the flag never flips back
                // to true after a hit.
                noReference = count == 0;
            }

            // Don't allow deletion
            return !noReference;
        }

        /// <summary>
        /// Invokes the source report export user interface.
        /// </summary>
        private static void ExportSourceReport()
        {
            ApplicationViewManager.Instance.CurrentAction = ApplicationViewManager.ApplicationAction.Exporting;
            ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.SourceReport;
        }
    }
}
