/*
 * A WPF user control that lists file attachments for the whole family or for the current person,
 * depending on Mode, and lets the user add them (file dialog, drag and drop, scanner), open, print
 * and delete them. The control is its own DataContext. Its computed properties read shared state
 * from Data.Instance on every get, so Update must raise PropertyChanged after each change for the
 * bindings to re-read them. AddAttachments and DeleteAttachment change the family or person
 * collections and save attachment tags, then call Update and set the list selection again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LocalizedResources = Telvozo.MyFamilyTreeLocalization.Properties.Resources;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Interaction logic for AttachmentViewer.xaml
    /// </summary>
    public partial class AttachmentViewer : INotifyPropertyChanged
    {
        #region "Enums"

        public enum AttachmentView
        {
            Family,
            Person
        }

        #endregion

        #region "Properties"

        /// <summary>
        /// Built fresh on each read. Family mode returns AllAttachments when AttachmentCollection
        /// exists. Person mode returns a new list from ToList, so changing the returned list leaves
        /// the person's collection untouched. Any other case yields an empty list, never null.
        /// </summary>
        public List<Attachment> Attachments
        {
            get
            {
                if(Mode == AttachmentView.Family && Data.Instance.Family.AttachmentCollection != null)
                {
                    return Data.Instance.Family.AllAttachments;
                }
                else if(Mode == AttachmentView.Person && Data.Instance.People.Current != null)
                {
                    return Data.Instance.People.Current.Attachments.ToList();
                }
                else
                {
                    return new List<Attachment>();
                }
            }
        }

        /// <summary>
        /// Rebuilds Attachments on every read. In person mode with no current person, that list is
        /// empty, so this is false.
        /// </summary>
        public bool HasAttachments
        {
            get
            {
                return Attachments.Count > 0;
            }
        }

        public AttachmentView Mode
        {
            get;
            set;
        }
        
        /// <summary>
        /// Items in the list box are the Attachment objects bound through Attachments, so the cast
        /// holds for any non-null selection.
        /// </summary>
        private Attachment SelectedAttachment
        {
            get
            {
                if (AttachmentsListBox.SelectedItem != null)
                {
                    return (Attachment)AttachmentsListBox.SelectedItem;
                }
                return null;
            }
        }        

        public bool IsReadOnly
        {
            get
            {
                // Read-only only applies in Person mode, when no person is current or that person
                // is read-only; family mode is never read-only here.
                return (Mode == AttachmentView.Person && (Data.Instance.People.Current == null || Data.Instance.People.Current.IsReadOnly));
            }
        }

        /// <summary>
        /// A private current person hides printing even when files exist. With no current person,
        /// HasAttachments is already false in person mode because Attachments is empty, so the menu
        /// stays hidden.
        /// </summary>
        public bool ShowPrintMenu
        {
            get
            {
                if (Mode == AttachmentView.Person)
                {
                    if (Data.Instance.People.Current == null) return HasAttachments;
                    if (Data.Instance.People.Current.IsPrivate) return false;
                }
                return HasAttachments;
            }
        }

        /// <summary>
        /// Preview depends on the selected file's full path passing Photo.IsValidImageFile, not
        /// only on something being selected.
        /// </summary>
        public bool IsPreviewAvailable
        {
            get
            {
                if (SelectedAttachment == null) return false;
                return Photo.IsValidImageFile(SelectedAttachment.FullyQualifiedPath);
            }
        }

        /// <summary>
        /// Both conditions must hold: WIA 2.0 is installed and OSInfo reports Vista.
        /// </summary>
        public bool CanScanAttachment
        {
            get { return WIAHelper.IsWIA20Installed() && OSInfo.RunningOnVista; }
        }

        #endregion

        #region "Constructors"

        public AttachmentViewer()
        {
            InitializeComponent();
            // Bindings in the XAML resolve against this control's own properties.
            DataContext = this;
            // In person mode the shown files follow the current person, refreshed as on showing.
            Data.Instance.People.CurrentChanged += (sender, e) => { if (Mode == AttachmentView.Person && IsVisible) UserControl_IsVisibleChanged(sender, default(DependencyPropertyChangedEventArgs)); };
        }
        #endregion

        #region "Methods"
        /// <summary>
        /// Runs on both showing and hiding. The first item is selected only when the application's
        /// current view is one of the two attachment views and the list is not empty.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Update();
            if (HasAttachments)
            {
                if (ApplicationViewManager.Instance.CurrentView == ApplicationViewManager.ApplicationView.PersonAttachmentsView)
                {
                    AttachmentsListBox.SelectedIndex = 0;
                }
                if (ApplicationViewManager.Instance.CurrentView == ApplicationViewManager.ApplicationView.FamilyAttachmentView)
                {
                    AttachmentsListBox.SelectedIndex = 0;
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Only a double click opens the file; single clicks just select.
        /// </summary>
        void Attachment_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                ViewAttachment();
            }
        }

        /// <summary>
        /// The edited attachment is selected again before Update, so the refreshed list keeps the
        /// user on the item whose tags changed.
        /// </summary>
        private void FileTagsEditor_OnTagsUpdated(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            AttachmentsListBox.SelectedItem = e.NewValue;
            Update();
        }

        private void AttachmentListBox_SelectionChanged(object sender, EventArgs e)
        {
            // The preview panel reads IsPreviewAvailable, which follows the selection.
            OnPropertyChanged("IsPreviewAvailable");
        }

        private void AttachmentListBoxBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            OpenFileChooser();
        }

        /// <summary>
        /// Drops that carry no file list give null from GetData. The empty array then makes
        /// AddAttachments add nothing and only refresh.
        /// </summary>
        private void AttachmentsListBox_Drop(object sender, DragEventArgs e)
        {
            var fileNames = new List<string>();
            fileNames.AddRange(e.Data.GetData(DataFormats.FileDrop, true) as string[] ?? new string[0]);
            AddAttachments(fileNames);
            e.Handled = true;
        }

        private void AttachmentsListBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                DeleteAttachment();
            }
        }

        private void OpenAttachment_Click(object sender, RoutedEventArgs e)
        {
            ViewAttachment();
        }

        private void ScanAttachment_Click(object sender, RoutedEventArgs e)
        {
            ScanAttachment();
        }

        private void AddAttachment_Click(object sender, RoutedEventArgs e)
        {
            OpenFileChooser();
        }

        private void DeleteAttachment_Click(object sender, RoutedEventArgs e)
        {
            DeleteAttachment();
        }

        private void LoadAttachment_Click(object sender, RoutedEventArgs e)
        {
            ViewAttachment();
        }

        private void PrintAttachment_Click(object sender, RoutedEventArgs e)
        {
            PrintSingleAttachment();
        }

        /// <summary>
        /// A null result means the dialog was cancelled, so nothing is added.
        /// </summary>
        private void OpenFileChooser()
        {
            string[] fileNames;
            List<string> filePaths;
            fileNames = FileDialog.ShowDialog(FileDialog.FileDialogMode.OpenMultiple, FileDialog.FileType.Attachments, LocalizedResources.Dialogs_Open, string.Empty);
            if (fileNames == null) return;
            filePaths = new List<string>();
            filePaths.AddRange(fileNames);
            AddAttachments(filePaths);
        }

        /// <summary>
        /// Null or empty names are skipped. Read-only mode returns before any attachment is
        /// created. Each new attachment saves its properties once on creation. Person mode then
        /// adds the person's Id as a tag and saves again, so the stored tags link the file to that
        /// person.
        /// </summary>
        private void AddAttachments(IEnumerable<string> fileNames)
        {
            if (IsReadOnly) return;
            foreach (string fileName in fileNames.Where(fileName => !String.IsNullOrEmpty(fileName)))
            {
                var attachment = new Attachment(fileName);
                attachment.SaveProperties();

                switch (Mode)
                {
                    case AttachmentView.Family:
                        Data.Instance.Family.AttachmentCollection.Add(attachment);
                        break;
                    case AttachmentView.Person:
                        // Current is non-null here, because IsReadOnly is true when no person is
                        // current and that returned earlier.
                        Person current = Data.Instance.People.Current;
                        attachment.Tags.Add(current.Id);
                        attachment.SaveProperties();
                        current.Attachments.Add(attachment);
                        break;
                }
            }
            Update();
            // Selects the last entry of the refreshed list.
            if (AttachmentsListBox.Items.Count > 0)
            {
                AttachmentsListBox.SelectedIndex = AttachmentsListBox.Items.Count - 1;
            }
        }

        /// <summary>
        /// The attachment and its index are captured before the confirmation dialog. The dialog
        /// defaults to No, so only an explicit Yes deletes.
        /// </summary>
        private void DeleteAttachment()
        {
            if (SelectedAttachment == null) return;
            if (IsReadOnly) return;
            var attachment = SelectedAttachment;
            int index = AttachmentsListBox.SelectedIndex;

            MessageBoxResult result = MessageBox.WPFMessageBox.Show(Application.Current.MainWindow,
                string.Format(CultureInfo.CurrentCulture, LocalizedResources.MessageBoxes_ConfirmDeleteFile, SelectedAttachment.FileName),
                LocalizedResources.MessageBoxes_Delete, MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.No);
            if (result != MessageBoxResult.Yes) return;

            switch (Mode)
            {
                case AttachmentView.Family:
                    // Family mode removes the file from the family collection and from every
                    // person holding it, except read-only people, who keep it.
                    if (Data.Instance.Family.AttachmentCollection.Contains(attachment))
                    {
                        Data.Instance.Family.AttachmentCollection.Remove(attachment);
                    }
                    foreach (var p in Data.Instance.People.Where(p => p.Attachments.Contains(attachment) && !p.IsReadOnly))
                    {
                        p.Attachments.Remove(attachment);
                        p.OnPropertyChanged("Attachments");
                    }
                    // The file on disk is deleted only when its relative path no longer appears
                    // among the family's attachment names. A file still referenced elsewhere, such
                    // as by a read-only person, survives.
                    if (!Data.Instance.Family.AllAttachmentNames.Contains(attachment.RelativePath))
                    {
                        attachment.Delete();
                    }
                    break;
                // Current is non-null here for the same IsReadOnly reason as in AddAttachments.
                case AttachmentView.Person:
                    Person person = Data.Instance.People.Current;
                    person.Attachments.Remove(attachment);
                    // Removing the person's Id and saving stops the stored tags from linking the
                    // file back to this person.
                    if (attachment.Tags.Contains(person.Id))
                    {
                        attachment.Tags.Remove(person.Id);
                        attachment.SaveProperties();
                    }
                    if (!Data.Instance.Family.AllAttachmentNames.Contains(attachment.RelativePath))
                    {
                        attachment.Delete();
                    }
                    person.OnPropertyChanged("Attachments");
                    break;
            }

            // Keeps the selection near the removed row. Example: five items with index 4 removed
            // leaves four, Count equals index, so 3 is selected. With index 2 removed, Count 4
            // differs, so 2 is selected, which is the item that followed. Removing the only item
            // gives Count 0 equal to index 0, so the selection becomes -1 (cleared).
            Update();
            if (AttachmentsListBox.Items.Count > 0 && AttachmentsListBox.Items.Count != index)
            {
                AttachmentsListBox.SelectedIndex = index;
            }
            else if (AttachmentsListBox.Items.Count == index)
            {
                AttachmentsListBox.SelectedIndex = index - 1;
            }
        }

        private void ViewAttachment()
        {
            if (SelectedAttachment == null) return;
            // Opening goes through FoldersManager.LoadViewingFile with the attachment's full path.
            FoldersManager.LoadViewingFile(SelectedAttachment.FullyQualifiedPath);
        }

        /// <summary>
        /// Raises a change for every computed property, since none of them store a value or notify
        /// by themselves.
        /// </summary>
        private void Update()
        {
            OnPropertyChanged("Attachments");
            OnPropertyChanged("ShowPrintMenu");
            OnPropertyChanged("IsPreviewAvailable");
            OnPropertyChanged("HasAttachments");
            OnPropertyChanged("IsReadOnly");
        }

        private void PrintSingleAttachment()
        {
            if (SelectedAttachment == null) return;
            WIAHelper.PrintSingleDocument(SelectedAttachment.FullyQualifiedPath);
        }

        private void ScanAttachment()
        {
            // A null or empty scan result is dropped by the filter in AddAttachments, leaving only
            // the refresh.
            string filePath = WIAHelper.ScanDocument();
            var filePaths = new List<string> {filePath};
            AddAttachments(filePaths);
        }

        private void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, and raising it is skipped.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
