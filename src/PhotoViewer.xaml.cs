/*
 * Runs a user control that lists photos either for the whole family or for the current person, as
 * chosen by Mode, and lets the user add, scan, delete, view, print, show and edit them. The
 * control is its own DataContext, so XAML bindings read computed properties such as Photos,
 * HasPhotos and ShowPrintMenu, which are rebuilt on every get from the shared Data.Instance store.
 * Update raises change notifications so bindings re-read those properties after each change.
 * Actions work on the selected list box item, write to the family collection or the current
 * person, then call Update and reselect an item. Image edits write a new file and repoint the
 * photo, keeping its first path so Restore can return to it.
 */
using System;

using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using System.Linq;

using Telvozo.MyFamilyTreeLocalization;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Interaction logic for PhotoViewer.xaml
    /// </summary>
    public partial class PhotoViewer : UserControl, INotifyPropertyChanged
    {
        #region Private Fields

        /// <summary>
        /// Backing store for Mode; it defaults to Family until something sets it.
        /// </summary>
        private PhotoView _mode;

        #endregion

        #region Public Fields

        /// <summary>
        /// Rebuilt on every get, so a binding sees changes only after Update raises the change
        /// notification. In person mode the result is a ToList copy, so adding to or removing from
        /// it would not touch the person; changes go through person.Photos.
        /// </summary>
        public List<Photo> Photos
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                switch (Mode)
                {
                    case PhotoView.Family:
                        // With no family photo collection loaded, an empty list is returned
                        // instead, so HasPhotos and the callers that loop over it never see null.
                        return (Data.Instance.Family.PhotoCollection != null) ?
                            Data.Instance.Family.AllPhotos : new List<Photo>();
                    case PhotoView.Person:
                        // Returns an empty list when no person is current.
                        return (Data.Instance.People.Current != null) ?
                            Data.Instance.People.Current.Photos.ToList() : new List<Photo>();
                    default:
                        return new List<Photo>();
                }
            }
        }

        /// <summary>
        /// Calls Photos, so each read rebuilds the whole list.
        /// </summary>
        public bool HasPhotos
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Photos.Count > 0; }
        }

        public enum PhotoView
        {
            Family, Person

        }

        /// <summary>
        /// Setting this raises no notification; the list and the template selector follow the new
        /// mode only on the next Update.
        /// </summary>
        public PhotoView Mode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _mode; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _mode = value; }
        }

        /// <summary>
        /// Null when nothing is selected; the cast assumes the list box holds only Photo items.
        /// </summary>
        Photo SelectedPhoto
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (PhotosListBox.SelectedItem != null) ? (Photo)PhotosListBox.SelectedItem : null; }
        }

        public bool IsPersonMode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (Mode == PhotoView.Person); }
        }

        public bool IsReadOnly
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Only person mode can be read-only: with no current person or a read-only one;
                // the family view is never read-only here.
                return Mode == PhotoView.Person && (Data.Instance.People.Current == null || Data.Instance.People.Current.IsReadOnly);
            }
        }

        /// <summary>
        /// Decides whether print commands are offered. Family mode needs photos plus printing
        /// support. Person mode also hides printing for a private current person.
        /// </summary>
        public bool ShowPrintMenu
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                switch (Mode)
                {
                    case PhotoView.Family:
                        if (HasPhotos)
                        {
                            return (CanPrintPhotos);
                        }
                        return false;
                    case PhotoView.Person:
                        // Operators group as (current is set and private) or no photos, so either
                        // case hides the menu. For example, a private person with three photos
                        // gives true on the left and hides the menu, while a public person with
                        // zero photos gives true on the right.
                        if ((Data.Instance.People.Current != null) &&
                            (Data.Instance.People.Current.IsPrivate) || !HasPhotos)
                        {
                            return false;
                        }

                        return CanPrintPhotos;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Printing depends only on WIA 2.0 being installed, as reported by WIAHelper.
        /// </summary>
        public bool CanPrintPhotos
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return WIAHelper.IsWIA20Installed(); }
        }

        public bool CanScanPhoto
        {
            // Scanning also needs OSInfo.RunningOnVista to be true, so it can be unavailable even
            // where printing is offered.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return WIAHelper.IsWIA20Installed() && OSInfo.RunningOnVista; }
        }

        #endregion

        /// <summary>
        /// PhotoViewer View Model ctor
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PhotoViewer()
        {
            // Must run before DataContext is set and before any handler touches PhotosListBox,
            // which InitializeComponent creates.
            InitializeComponent();

            // Bind DataContext to this instance
            DataContext = this;
            // In person mode the shown photos follow the current person, refreshed as on showing.
            Data.Instance.People.CurrentChanged += (sender, e) => { if (IsPersonMode && IsVisible) UserControl_IsVisibleChanged(sender, default(DependencyPropertyChangedEventArgs)); };
        }

        #region Event handlers

        /// <summary>
        /// Refreshes bindings when the control is shown or hidden, and is also called from the
        /// CurrentChanged handler with a default args value, which this method never reads.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UserControl_IsVisibleChanged(
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "It is actually disposed after it is shown")]object sender,
            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "There is no reason to validate Microsoft System.Windows code. It is guaranteed to be correct.")]
            DependencyPropertyChangedEventArgs e)
        {
            Update();

            // The first photo is auto-selected only in the two photo views, so the same control
            // hosted in other views keeps whatever selection it had.
            if (HasPhotos)
            {
                switch (ApplicationViewManager.Instance.CurrentView)
                {
                    case ApplicationViewManager.ApplicationView.FamilyPhotosView:
                    case ApplicationViewManager.ApplicationView.PersonPhotosAndStoryView:
                        PhotosListBox.SelectedIndex = 0;
                        break;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Photo_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // check for double-click
            if (e.ClickCount == 2)
            {
                ViewPhoto();
            }
        }

        /// <summary>
        /// Selects the item the tags editor reports as changed, then refreshes bindings so its new
        /// tags are shown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FileTagsEditor_OnTagsUpdated(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            PhotosListBox.SelectedItem = e.NewValue;
            Update();
        }

        /// <summary>
        /// Any mouse button press on the border opens the file chooser; read-only mode is enforced
        /// later in AddPhotos.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PhotoListBoxBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            OpenFileChooser();
        }

        #endregion

        #region File Handling

        /// <summary>
        /// Present user with options and open a new file
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenFileChooser()
        {
            // Present user with an open file dialog and process result
            var fileNames = FileDialog.ShowDialog(FileDialog.FileDialogMode.OpenMultiple,
                                                  FileDialog.FileType.Images, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Dialogs_Open, string.Empty);
            // When the dialog returns null, nothing is added and Update does not run.
            if (fileNames != null)
            {
                var openFiles = new List<string>();
                openFiles.AddRange(fileNames);
                AddPhotos(openFiles);
            }
        }

        #endregion

        #region UI Event Handlers

        /// <summary>
        /// Add the dropped files as photos
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PhotosListBox_Drop([SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "It is passed to AddPhoto")]object sender, DragEventArgs e)
        {
            // Stays empty when the drop carries no file list, and AddPhotos is still called, which
            // refreshes and reselects the last item.
            var openFiles = new List<string>();

            // The second argument allows conversion to the file drop format; a non-file payload
            // makes the as-cast yield null.
            var droppedFiles = e.Data.GetData(DataFormats.FileDrop, true) as string[];
            if (droppedFiles != null)
            {
                openFiles.AddRange(droppedFiles);
            }

            AddPhotos(openFiles);
            e.Handled = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PhotosListBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Delete still asks for confirmation inside DeletePhoto.
            if (e.Key == Key.Delete)
            {
                DeletePhoto();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenPhoto_Click(object sender, RoutedEventArgs e)
        {
            // Open photo if selected
            ViewPhoto();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddPhoto_Click(object sender, RoutedEventArgs e)
        {
            OpenFileChooser();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ScanPhoto_Click(object sender, RoutedEventArgs e)
        {
            ScanPhoto();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DeletePhoto_Click(object sender, RoutedEventArgs e)
        {
            DeletePhoto();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadPhoto_Click(object sender, RoutedEventArgs e)
        {
            ViewPhoto();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SlideShow_Click(object sender, RoutedEventArgs e)
        {
            StartSlideShow();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TouchShow_Click(object sender, RoutedEventArgs e)
        {
            StartTouchShow();
        }

        #endregion

        #region Image Editing Event Handlers

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RotateClockwise_Click(object sender, RoutedEventArgs e)
        {
            // RotateFlipType.Rotate90FlipNone turns the image 90 degrees clockwise; the
            // anticlockwise handler below uses Rotate270FlipNone. The resource string describes
            // the edit and is passed on to the temp file name.
            ApplyRotationTransform(Properties.Resources.ImageEditor_RotatedClockwise90Degrees, RotateFlipType.Rotate90FlipNone);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RotateAntiClockwise_Click(object sender, RoutedEventArgs e)
        {
            ApplyRotationTransform(Properties.Resources.ImageEditor_RotatedAntiClockwise90Degrees, RotateFlipType.Rotate270FlipNone);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Invert_Click(object sender, RoutedEventArgs e)
        {
            // The four color handlers differ only in the description and the ColorMatrix taken
            // from ImageManipulations.Instance.
            ApplyColorTransform(Properties.Resources.ImageEditor_NegativeApplied, ImageManipulations.Instance.InversionMatrix);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Sepia_Click(object sender, RoutedEventArgs e)
        {
            ApplyColorTransform(Properties.Resources.ImageEditor_SepiaToneApplied, ImageManipulations.Instance.SepiaToneMatrix);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BlackWhite_Click(object sender, RoutedEventArgs e)
        {
            ApplyColorTransform(Properties.Resources.ImageEditor_BlackAndWhiteApplied, ImageManipulations.Instance.BlackWhiteMatrix);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Greyscale_Click(object sender, RoutedEventArgs e)
        {
            ApplyColorTransform(Properties.Resources.ImageEditor_GreyscaleApplied, ImageManipulations.Instance.GreyScaleMatrix);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Restore_Click(object sender, RoutedEventArgs e)
        {
            // Restores the selected photo to the path recorded before its first edit; photos never
            // edited are left unchanged.
            if (PhotosListBox.SelectedItem != null)
            {
                Photo photo = (Photo)PhotosListBox.SelectedItem;
                RestorePhoto(photo);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NoPrimaryButton_Click(object sender, RoutedEventArgs e)
        {
            RemovePrimaryPhoto();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PrimaryButton_Click(object sender, RoutedEventArgs e)
        {
            SetPrimaryPhoto();
        }

        #endregion

        #region Printing Event Handlers

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PrintPhoto_Click(object sender, RoutedEventArgs e)
        {
            PrintSinglePhoto();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PrintAlbumn_Click(object sender, RoutedEventArgs e)
        {
            PrintPhotoAlbum();
        }

        #endregion

        #region Add/Remove Photo

        /// <summary>
        /// Add a range of file names to the Photos collection
        /// </summary>
        /// <param name="fileNames">Collection of file names to add</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void AddPhotos(IEnumerable<string> fileNames)
        {
            // In person mode IsReadOnly is also true when no person is current, so this guard
            // keeps the later person branch from dereferencing null.
            if (IsReadOnly)
            {
                return;
            }
            // Null and empty names are skipped, which covers a scan that yields no file. Invalid
            // image files are skipped silently.
            foreach (string fileName in fileNames.Where(fileName => !string.IsNullOrEmpty(fileName)))
            {
                if (Photo.IsValidImageFile(fileName))
                {
                    var photo = new Photo(fileName);
                    // Saves the new photo's properties before it is placed; in person mode they
                    // are saved again after the person's id is added to its tags.
                    photo.SaveProperties();
                    switch (Mode)
                    {
                        case PhotoView.Family:
                            Data.Instance.Family.PhotoCollection.Add(photo);
                            break;
                        case PhotoView.Person:
                            var person = Data.Instance.People.Current;
                            // Count is checked on each pass, so only the first photo added to a
                            // person who had none becomes the avatar. For example, adding three
                            // files to a person with zero photos marks only the first.
                            if(person.Photos.Count == 0)
                            {
                                photo.IsAvatar = true;
                            }
                            photo.Tags.Add(person.Id);
                            photo.SaveProperties();
                            person.Photos.Add(photo);
                            // Clears the stored primary image path after each add.
                            person.PrimaryImage = string.Empty;
                            break;
                    }
                }
            }

            // Update runs even when nothing was added, then the last list item is selected, which
            // after a successful add is usually the newest photo.
            Update();
            if (PhotosListBox.Items.Count > 0)
            {
                PhotosListBox.SelectedIndex = PhotosListBox.Items.Count - 1;
            }
        }

        /// <summary>
        /// Delete selected photo
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DeletePhoto()
        {
            // Both guards run before the confirmation box, so nothing is asked when there is no
            // selection or the view is read-only.
            if (SelectedPhoto == null)
            {
                return;
            }

            if (IsReadOnly)
            {
                return;
            }

            var photo = SelectedPhoto;
            // Saved before removal so the selection can be placed next to where the deleted photo
            // was.
            var currentIndex = PhotosListBox.SelectedIndex;

            var result = MessageBox.WPFMessageBox.Show(
                Application.Current.MainWindow,
                string.Format(CultureInfo.CurrentCulture, Telvozo.MyFamilyTreeLocalization.Properties.Resources.MessageBoxes_ConfirmDeleteFile, SelectedPhoto.FileName),
                Telvozo.MyFamilyTreeLocalization.Properties.Resources.MessageBoxes_Delete, MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.No);
            // The box defaults to No, so any answer other than Yes cancels the delete.
            if (result != MessageBoxResult.Yes)
            {
                return;
            }

            switch (Mode)
            {
                case PhotoView.Family:
                    if (Data.Instance.Family.PhotoCollection.Contains(photo))
                    {
                        Data.Instance.Family.PhotoCollection.Remove(photo);
                    }

                    // In family mode the photo is also unlinked from every person who holds it,
                    // except read-only people, and their primary image is cleared.
                    foreach (Person p in Data.Instance.People.Where(p => (p.Photos.Contains(photo) && !p.IsReadOnly)))
                    {
                        p.Photos.Remove(photo);
                        p.PrimaryImage = string.Empty;
                        p.OnPropertyChanged("ImageGUIDs");
                    }

                    // The file on disk is deleted only when the family's photo names no longer
                    // list its relative path.
                    if (!Data.Instance.Family.AllPhotoNames.Contains(photo.RelativePath))
                    {
                        // Photo is not in Family photos
                        photo.Delete();
                    }
                    break;
                case PhotoView.Person:
                    // Non-null here because the IsReadOnly guard returned early in person mode
                    // when no person was current.
                    var person = Data.Instance.People.Current;
                    person.Photos.Remove(photo);
                    // The person's id is removed from the photo's tags, and the change is saved,
                    // so the photo no longer points back to that person.
                    if (photo.Tags.Contains(person.Id))
                    {
                        photo.Tags.Remove(person.Id);
                        photo.SaveProperties();
                    }

                    if (!Data.Instance.Family.AllPhotoNames.Contains(photo.RelativePath))
                    {
                        // Photo is not in Family photos
                        photo.Delete();
                    }

                    person.PrimaryImage = string.Empty;
                    person.OnPropertyChanged("PrimaryImage");
                    break;
            }

            Update();

            // If the deleted item was last, the previous one is selected: three photos, delete
            // index 2, count becomes 2, so index 1 is selected. Otherwise the same index now holds
            // the next photo. Deleting the only photo gives count 0 equal to index 0, so the index
            // becomes -1 and the selection clears.
            if (PhotosListBox.Items.Count == currentIndex)
            {
                PhotosListBox.SelectedIndex = currentIndex - 1;
            }
            else if (PhotosListBox.Items.Count > 0)
            {
                PhotosListBox.SelectedIndex = currentIndex;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ViewPhoto()
        {
            if (SelectedPhoto == null)
            {
                return;
            }

            // Only the selected photo's full path is handed to FoldersManager.LoadViewingFile.
            FoldersManager.LoadViewingFile(SelectedPhoto.FullyQualifiedPath);
        }
        #endregion

        #region Slide Show / Touch Show

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartSlideShow()
        {
            var slideshow = new Slideshow();

            // Photos and Captions are filled in step, so caption n belongs to photo n.
            foreach(var photo in this.Photos)
            {
                slideshow.Photos.Add(photo.FullyQualifiedPath);
                slideshow.Captions.Add(photo.Title);
            }

            // The window is owned by the window hosting this control, and Start runs only after
            // Show.
            slideshow.Owner = Window.GetWindow(this);
            slideshow.Show();

            slideshow.Start();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartTouchShow()
        {
            var touchshow = new Touchshow();

            foreach (Photo photo in this.Photos)
            {
                touchshow.Photos.Add(photo.FullyQualifiedPath);
            }

            touchshow.Owner = Window.GetWindow(this);
            touchshow.Show();

            // Photos are loaded after the window is shown, matching the slideshow order.
            touchshow.LoadPhotos();
        }

        #endregion
            
        #region Update

        /// <summary>
        /// The raised names cover every computed property that bindings read, since none of them
        /// notify on their own. The template selector is then told whether the family or the person
        /// layout applies.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Update()
        {
            OnPropertyChanged("HasPhotos");
            OnPropertyChanged("Photos");
            OnPropertyChanged("SelectedPhoto");
            OnPropertyChanged("IsPersonMode");
            OnPropertyChanged("IsReadOnly");
            OnPropertyChanged("ShowPrintMenu");

            // TryFindResource returns null when no such resource is found, and the as-cast yields
            // null for another type, so the selector is simply left alone in those cases.
            var templateSelector = TryFindResource("photosTemplateSelector") as PhotoTemplateSelector;
            if (templateSelector != null)
            {
                templateSelector.IsFamily = !IsPersonMode;
            }
        }
        #endregion

        #region Printing
        /// <summary>
        /// Print selected photo
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PrintSinglePhoto()
        {
            if (SelectedPhoto == null)
            {
                return;
            }

            WIAHelper.PrintSingleDocument(SelectedPhoto.FullyQualifiedPath);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PrintPhotoAlbum()
        {
            WIA.CommonDialog dialog;
            WIA.Vector fileList;

            // Repeats the ShowPrintMenu checks without the private-person rule, so the album can
            // still print if this is reached directly.
            if (HasPhotos == false)
            {
                return;
            }

            if (CanPrintPhotos == false)
            {
                return;
            }

            // Both COM objects are created by class id and cast to the WIA.CommonDialog and
            // WIA.Vector types.
            dialog = (WIA.CommonDialog)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("{320afe72-5c8f-43b0-a5ca-5fc583b34408}")));
            fileList = (WIA.Vector)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("{F874310E-B6B7-47DC-BC84-B9E6B38F5903}")));

            foreach (var photo in this.Photos)
            {
                // Each path is boxed into an object so it can be passed by ref to the vector's
                // Add.
                object path = photo.FullyQualifiedPath;
                fileList.Add(ref path, 0);
            }

            object files = fileList;
            // The whole list goes to the wizard as one object passed by ref.
            dialog.ShowPhotoPrintingWizard(ref files);
        }
        #endregion

        #region WIA Scanning
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ScanPhoto()
        {
            // The scanned file name goes through AddPhotos, so a null or empty result adds nothing
            // and the read-only guard still applies.
            string filename = WIAHelper.ScanDocument();
            var filenames = new List<string>();
            filenames.Add(filename);
            AddPhotos(filenames);
        }
        #endregion

        #region Set / Remove Primary Photo

        /// <summary>
        /// Remove the primary photo flag from all photos of the current person.
        /// </summary>
        private void RemovePrimaryPhoto()
        {
            // The other photos' avatar flags are cleared even though a selected item is required;
            // the selection itself is not used.
            Person person = Data.Instance.People.Current;

            if (person == null || person.Photos == null || PhotosListBox.SelectedItem == null)
            {
                return;
            }

            // Remove all previous avatar flags
            foreach (var photo in person.Photos)
            {
                photo.IsAvatar = false;
            }
            person.PrimaryImage = string.Empty;
        }

        /// <summary>
        /// Only one avatar is kept: every flag is cleared through RemovePrimaryPhoto before the
        /// selected photo is marked. Its full path becomes the person's primary image.
        /// </summary>
        private void SetPrimaryPhoto()
        {
            Person person = Data.Instance.People.Current;
            if (SelectedPhoto == null)
            {
                return;
            }

            // Nothing changes when no person is current.
            if (person != null)
            {
                RemovePrimaryPhoto();
                SelectedPhoto.IsAvatar = true;
                person.PrimaryImage = SelectedPhoto.FullyQualifiedPath;
            }
        }

        #endregion

        #region Image Manipulation Handlers

        /// <summary>
        /// Apply pixel color/color space transformation
        /// </summary>
        /// <param name="matrix">Color transformation matrix</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyColorTransform(string description, ColorMatrix matrix)
        {
            if (SelectedPhoto == null)
            {
                return;
            }

            // The edit reads the current file and writes a new file; the source file is left in
            // place.
            var newFilePath = SelectedPhoto.GetTempFileName(description);
            ImageManipulations.ColorTransform(SelectedPhoto.FullyQualifiedPath, newFilePath, matrix);

            UpdatePhoto(SelectedPhoto, newFilePath);
        }

        /// <summary>
        /// Rotate image clockwise or anti-clockwise
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyRotationTransform(string description, RotateFlipType rotationType)
        {
            if (SelectedPhoto == null)
            {
                return;
            }

            var newFilePath = SelectedPhoto.GetTempFileName(description);

            ImageManipulations.Rotate(SelectedPhoto.FullyQualifiedPath, newFilePath, rotationType);
            UpdatePhoto(SelectedPhoto, newFilePath);
        }

        /// <summary>
        /// Repoints a photo at an edited file. OriginalFileName is set only on the first edit, so
        /// after several edits Restore still returns to the first path. Only the new file's name is
        /// kept, combined with the family's relative photos path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdatePhoto(Photo photo, string newFilePath)
        {
            if (string.IsNullOrEmpty(photo.OriginalFileName))
            {
                // The photo's relative path is what gets recorded here, so Restore later writes
                // that relative value back.
                photo.OriginalFileName = photo.RelativePath;
            }

            photo.RelativePath = Path.Combine(Data.Instance.Family.RelativePhotosPath, Path.GetFileName(newFilePath));

            photo.OnPropertyChanged("IsValid");
            // This notifies the current person only when one is set; in the family view no person
            // may be selected.
            if (Data.Instance.People.Current != null)
            {
                Data.Instance.People.Current.OnPropertyChanged("ImageGUIDs");
            }
            // Only Photos is notified here, not the full Update set, since the count of photos is
            // unchanged.
            OnPropertyChanged("Photos");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RestorePhoto(Photo photo)
        {
            // OriginalFileName is left set after restoring, so a later edit and restore still go
            // back to the same first file.
            if (!string.IsNullOrEmpty(photo.OriginalFileName))
            {
                photo.RelativePath = photo.OriginalFileName;
                photo.OnPropertyChanged("IsValid");
            }
        }
        #endregion

        #region PropertyChangedEventHandler

        /// <summary>
        /// Raised by Update and UpdatePhoto; XAML bindings subscribe to it because DataContext is
        /// this control.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnPropertyChanged(string propertyName)
        {
            // No handler is attached until bindings subscribe, so the event can be null and the
            // call is skipped.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
