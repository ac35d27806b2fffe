using System.Windows;
using System.Windows.Controls;
using Telvozo.MyFamilyTreeLocalization.Properties;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// A dialog box that displays family properties.
    /// </summary>
    public sealed partial class PropertiesDialog : UserControl
    {
        #region Constructors

        /// <summary>
        /// Creates a new instance of the <see cref="PropertiesDialog"/> class.
        /// </summary>
        public PropertiesDialog()
        {
            InitializeComponent();
            this.DataContext = Data.Instance.Family;

            // The filter box lists every person in the family so any of them can be picked as home
            // person.
            this.FilterTextBox.FilterTextBox.ItemsSource = Data.Instance.Family.PeopleCollection;
            this.FilterTextBox.Reset();
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Handles the Click event of the CloseButton control.
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.FilterTextBox.Reset();
            ApplicationViewManager.Instance.ShowDiagramView();
        }

        /// <summary>
        /// Handles the Click event of the Add control.
        /// </summary>
        private void Add_Click(object sender, RoutedEventArgs e)
        {
            AddFamilyCrest();
        }

        /// <summary>
        /// Handles the Click event of the Edit control.
        /// </summary>
        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            AddFamilyCrest();
        }

        /// <summary>
        /// Handles the Click event of the Delete control.
        /// </summary>
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            // Ask the user for confirmation.
            MessageBoxResult result = MessageBox.WPFMessageBox.Show(Application.Current.MainWindow,
                string.Format(System.Globalization.CultureInfo.CurrentCulture, Telvozo.MyFamilyTreeLocalization.Properties.Resources.MessageBoxes_ConfirmDeleteFile, Data.Instance.Family.FamilyProperties.FamilyCrest.FileName),
                Telvozo.MyFamilyTreeLocalization.Properties.Resources.MessageBoxes_Delete, MessageBoxButton.YesNo,
                MessageBoxImage.Exclamation, MessageBoxResult.No);

            if (result == MessageBoxResult.Yes)
            {
                // The crest file is deleted only after the user answers Yes; No is the default
                // button.
                Data.Instance.Family.FamilyProperties.FamilyCrest.Delete();

                // Clearing the relative path detaches the deleted file from the family properties.
                Data.Instance.Family.FamilyProperties.FamilyCrest.RelativePath = string.Empty;
                // Both notifications are raised so bindings on the full path and on
                // FamilyCrestPath refresh; the image binds to FamilyCrestPath.
                Data.Instance.Family.FamilyProperties.OnPropertyChanged("FamilyCrest.FullPath");
                Data.Instance.Family.FamilyProperties.OnPropertyChanged("FamilyCrestPath");
            }
        }

        /// <summary>
        /// Handles the IsVisibleChanged event of the UserControl control.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // IsVisibleChanged fires on both show and hide, so the refresh runs only while the
            // file properties view is current.
            if (ApplicationViewManager.Instance.CurrentView == ApplicationViewManager.ApplicationView.FileProperties)
            {
                DisplayFileProperties();
                // Raising HomePerson makes the home person display re-read the stored id each time
                // the view opens.
                Data.Instance.Family.FamilyProperties.OnPropertyChanged("HomePerson");
            }
        }

        /// <summary>
        /// An edit of the family's or the author's properties marks the family changed, so Close
        /// asks to save it.
        /// </summary>
        private void Properties_SourceUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            Data.Instance.People.OnContentChanged();
        }

        /// <summary>
        /// Handles the AddHomePerson event of the FilterTextBox control.
        /// </summary>
        private void FilterTextBox_AddHomePerson(object sender, RoutedEventArgs e)
        {
            // Only a selected Person is accepted; no selection or another item type leaves the
            // home person unchanged.
            if (this.FilterTextBox.FilterTextBox.SelectedItem is Person)
            {
                Person person = (Person)this.FilterTextBox.FilterTextBox.SelectedItem;
                Data.Instance.Family.FamilyProperties.HomePersonId = person.Id;
                Data.Instance.Family.FamilyProperties.OnPropertyChanged("HomePerson");
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Displays the current file properties.
        /// </summary>
        private void DisplayFileProperties()
        {
            this.Created.Text = Data.Instance.Family.FileProperties.CreationDate.ToString();
            // Equal creation and last-saved dates are taken to mean the file has not been saved
            // yet, so the unsaved status text is shown instead of a date.
            this.LastSaved.Text = (Data.Instance.Family.FileProperties.CreationDate != Data.Instance.Family.FileProperties.LastSavedDate) ?
                Data.Instance.Family.FileProperties.LastSavedDate.ToString() : Telvozo.MyFamilyTreeLocalization.Properties.Resources.UnsavedStatus;
            // The size shown is that of the temporary data folder, formatted with units.
            this.DataSize.Text = FoldersManager.GetFolderSizeWithUnits(FoldersManager.Instance.TemporaryDataFolderPath, true);
        }

        /// <summary>
        /// Adds a family crest image to a family.
        /// </summary>
        private static void AddFamilyCrest()
        {
            // Prompt the user for an existing image file.
            string[] filenames = FileDialog.ShowDialog(FileDialog.FileDialogMode.Open, FileDialog.FileType.Images, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Dialogs_Open, string.Empty);
            // A null result means the dialog was cancelled; only the first chosen file is used.
            string filename = filenames != null ? filenames[0] : null;
            if (!string.IsNullOrEmpty(filename))
            {
                if (FileExtensions.IsImageFileSupported(filename))
                {
                    Photo photo = new Photo(filename);
                    // The crest is copied into a Crest folder of the data, so its relative path
                    // names a file that is there.
                    photo.Copy(filename, "Crest");
                    Data.Instance.Family.FamilyProperties.FamilyCrest = photo;
                }
            }
            // Raised even when nothing was chosen, on the family properties the image binds to, so
            // it re-reads the current crest path either way.
            Data.Instance.Family.FamilyProperties.OnPropertyChanged("FamilyCrestPath");
        }

        #endregion
    }
}
