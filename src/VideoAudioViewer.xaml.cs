/*
 * Lists the audio and video files of either the whole family or the current person, plays the
 * selected one in an embedded player, and lets the user add, delete and open files. Every change
 * funnels through Update, which raises change notifications for the bound properties and reloads
 * the player from the list's selection. AudioVideo is rebuilt from the shared Data.Instance on
 * every read, so nothing is cached between calls. Adding and deleting edit both the in-memory
 * collections and each file's saved properties, and a deletion removes the file itself once no
 * name list still references it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Res = Telvozo.MyFamilyTreeLocalization.Properties.Resources;

namespace Telvozo.MyFamilyTree
{
    using MessageBox = MessageBox.WPFMessageBox;
    public partial class VideoAudioViewer : INotifyPropertyChanged
    {
        /// <summary>
        /// Chooses which collection the viewer lists: the family's files or the files of the
        /// current person.
        /// </summary>
        public enum AudioVideoView
        {
            Family,
            Person,
        }

        /// <summary>
        /// Starts as Family, the enum's zero value, until a caller sets Mode.
        /// </summary>
        private AudioVideoView mode;

        /// <summary>
        /// Builds a fresh list on each read. Family mode returns AllAudioVideo, and Person mode
        /// returns a copy of the current person's files. It falls back to an empty list when the
        /// needed source is null, so bindings never get null.
        /// </summary>
        public List<AudioVideo> AudioVideo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                switch (Mode)
                {
                    case AudioVideoView.Family:
                        if (Data.Instance.Family.AudioVideoCollection != null)
                        {
                            return Data.Instance.Family.AllAudioVideo;
                        }
                        break;
                    case AudioVideoView.Person:
                        if (Data.Instance.People.Current != null)
                        {
                            return Data.Instance.People.Current.AudioVideo.ToList();
                        }
                        break;
                }

                return new List<AudioVideo>();
            }
        }

        /// <summary>
        /// Calls the AudioVideo getter, so each read rebuilds the list.
        /// </summary>
        public bool HasAudioVideo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return AudioVideo.Count > 0;
            }
        }

        /// <summary>
        /// The setter raises no change notification, so bindings only see a new mode after Update
        /// runs, for example when visibility next changes.
        /// </summary>
        public AudioVideoView Mode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return mode;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                mode = value;
            }
        }

        /// <summary>
        /// Assumes the list box only holds AudioVideo items, since the cast would throw otherwise.
        /// </summary>
        private AudioVideo SelectedAudioVideo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (AudioVideoListBox.SelectedItem != null)
                {
                    return (AudioVideo)AudioVideoListBox.SelectedItem;
                }

                return null;
            }
        }

        public bool IsPersonMode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return Mode == AudioVideoView.Person;
            }
        }
        
        public bool IsReadOnly
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Read-only only in Person mode, when no person is current or that person is
                // read-only.
                return (Mode == AudioVideoView.Person) && (Data.Instance.People.Current == null || Data.Instance.People.Current.IsReadOnly);
            }
        }

        /// <summary>
        /// DataContext is the control itself, so the XAML binds directly to AudioVideo,
        /// HasAudioVideo, IsPersonMode and IsReadOnly.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public VideoAudioViewer()
        {
            InitializeComponent();
            DataContext = this;
            // In person mode the shown files follow the current person, refreshed as on showing.
            Data.Instance.People.CurrentChanged += (sender, e) => { if (Mode == AudioVideoView.Person && IsVisible) UserControl_IsVisibleChanged(sender, default(DependencyPropertyChangedEventArgs)); };
        }

        /// <summary>
        /// Runs both when the control is shown and when it is hidden. Update always runs, but the
        /// first file is only selected and loaded while visible and non-empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Update();

            if (HasAudioVideo && IsVisible)
            {
                AudioVideoListBox.SelectedIndex = 0;
                SetDisplayAudioVideo();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// Reselects the edited file before Update so the player keeps showing it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FileTagsEditor_OnTagsUpdated(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            AudioVideoListBox.SelectedItem = e.NewValue;
            Update();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Video_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a double-click opens the file; single clicks fall through.
            if (e.ClickCount == 2)
            {
                ViewAudioVideo();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AudioVideoListBoxBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            OpenFileChooser();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AudioVideoListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetDisplayAudioVideo();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AudioVideoListBox_Drop(object sender, DragEventArgs e)
        {
            // Dropping something other than files yields an empty list. AddAudioVideo then adds
            // nothing but still refreshes the view.
            List<string> dropFileNames = new List<string>();
            string[] droppedFiles = e.Data.GetData(DataFormats.FileDrop, true) as string[];
            if (droppedFiles != null)
            {
                dropFileNames.AddRange(droppedFiles);
            }
            AddAudioVideo(dropFileNames);
            e.Handled = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AudioVideoListBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                DeleteAudioVideo();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenAudioVideoButton_Click(object sender, RoutedEventArgs e)
        {
            ViewAudioVideo();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddAudioVideoButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileChooser();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DeleteAudioVideoButton_Click(object sender, RoutedEventArgs e)
        {
            DeleteAudioVideo();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadAudioVideoButton_Click(object sender, RoutedEventArgs e)
        {
            ViewAudioVideo();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowPropertiesMenuItem_Checked(object sender, RoutedEventArgs e)
        {
            UpdateUI();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowPropertiesMenuItem_UnChecked(object sender, RoutedEventArgs e)
        {
            UpdateUI();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenFileChooser()
        {
            // Returns null when the dialog is cancelled, in which case nothing is added.
            string[] dropFiles = FileDialog.ShowDialog(FileDialog.FileDialogMode.OpenMultiple, FileDialog.FileType.AudioVideo, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Dialogs_Open, string.Empty);
            if (dropFiles != null)
            {
                List<string> dropFileNames = new List<string>();
                dropFileNames.AddRange(dropFiles);
                AddAudioVideo(dropFileNames);
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddAudioVideo(IEnumerable<string> fileNames)
        {
            // This guard also covers Person mode with no current person, because IsReadOnly is
            // true then. The person branch below therefore always has a non-null Current.
            if (IsReadOnly)
            {
                return;
            }

            AudioVideo audioVideo;
            // Empty or null names are skipped, and unsupported extensions are dropped silently
            // without a message.
            foreach (string fileName in fileNames.Where(fileName => !string.IsNullOrEmpty(fileName)))
            {
                if (FileExtensions.IsAudioVideoFileSupported(fileName))
                {
                    // Create AudioVideo object
                    audioVideo = new AudioVideo(fileName);

                    // Save properties to associated meta file
                    audioVideo.SaveProperties();

                    switch (Mode)
                    {
                        case AudioVideoView.Family:
                            Data.Instance.Family.AudioVideoCollection.Add(audioVideo);
                            break;
                        case AudioVideoView.Person:
                            Person person = Data.Instance.People.Current;

                            // The person's Id becomes a tag, and the properties are saved a second
                            // time so the meta file includes it.
                            audioVideo.Tags.Add(person.Id);

                            // Save properties to associated meta file
                            audioVideo.SaveProperties();

                            person.AudioVideo.Add(audioVideo);
                            person.PrimaryImage = string.Empty;
                            break;
                    }                    
                }
            }
            
            Update();

            // Selects the last list item, which loads it into the player through SelectionChanged.
            // For example, with three items after adding, index 2 is selected.
            if (AudioVideoListBox.Items.Count > 0)
            {
                AudioVideoListBox.SelectedIndex = AudioVideoListBox.Items.Count - 1;
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DeleteAudioVideo()
        {
            // Nothing happens without a selection or while read-only.
            if (SelectedAudioVideo == null || IsReadOnly)
            {
                return;
            }

            // The file and its index are captured before the dialog, because the later removal and
            // Update change the list and its selection.
            AudioVideo audioVideoFile = SelectedAudioVideo;
            int currentIndex = AudioVideoListBox.SelectedIndex;

            // The dialog defaults to No, so dismissing it keeps the file.
            MessageBoxResult confirmResult = MessageBox.Show(Application.Current.MainWindow, string.Format(CultureInfo.CurrentCulture, Res.MessageBoxes_ConfirmDeleteFile, SelectedAudioVideo.FileName), Res.MessageBoxes_Delete, MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.No);
            if (confirmResult != MessageBoxResult.Yes)
            {
                return;
            }

            // Boot people out of the player
            AudioVideoPlayer.myMediaElement.Source = null;

            // Clears the player's source before any removal or file deletion.
            switch (Mode)
            {
                case AudioVideoView.Family:
                    if (Data.Instance.Family.AudioVideoCollection.Contains(audioVideoFile))
                    {
                        Data.Instance.Family.AudioVideoCollection.Remove(audioVideoFile);
                    }

                    PeopleCollection people = Data.Instance.People;
                    // Read-only people keep their reference to the file; only editable people are
                    // detached and notified.
                    var peopleWithThisAudioVideo = people.Where(p => p.AudioVideo.Contains(audioVideoFile) && !p.IsReadOnly);
                    foreach (Person owner in peopleWithThisAudioVideo)
                    {
                        owner.AudioVideo.Remove(audioVideoFile);
                        owner.PrimaryImage = string.Empty;
                        owner.OnPropertyChanged("AudioVideo");
                    }

                    // Delete the file when nothing references it any more
                    if (!Data.Instance.Family.AllAudioVideoNames.Contains(audioVideoFile.RelativePath))
                    {
                        audioVideoFile.Delete();
                    }
                    break;
                case AudioVideoView.Person:
                    Person person = Data.Instance.People.Current;
                    person.AudioVideo.Remove(audioVideoFile);

                    // Drops the person's Id tag and rewrites the meta file, so the file no longer
                    // names this person.
                    if (audioVideoFile.Tags.Contains(person.Id))
                    {
                        audioVideoFile.Tags.Remove(person.Id);
                        audioVideoFile.SaveProperties();
                    }

                    // Delete the file when nothing references it any more
                    if (!Data.Instance.Family.AllAudioVideoNames.Contains(audioVideoFile.RelativePath))
                    {
                        audioVideoFile.Delete();
                    }

                    person.PrimaryImage = string.Empty;
                    person.OnPropertyChanged("AudioVideo");
                    break;
            }

            // After the list shrinks, the same index selects the next file, or the previous one if
            // the last was deleted. With five files, deleting index 2 selects index 2 of the
            // remaining four, and deleting index 4 selects index 3. Deleting the only file leaves
            // zero items, so the index becomes -1 and the selection clears.
            Update();

            if (AudioVideoListBox.Items.Count > 0 && AudioVideoListBox.Items.Count != currentIndex)
            {
                AudioVideoListBox.SelectedIndex = currentIndex;
            }
            else if (AudioVideoListBox.Items.Count == currentIndex)
            {
                AudioVideoListBox.SelectedIndex = currentIndex - 1;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ViewAudioVideo()
        {
            // Pauses the embedded player before handing the file's full path to FoldersManager for
            // viewing outside this control.
            if (SelectedAudioVideo != null)
            {
                AudioVideoPlayer.myMediaElement.Pause();
                FoldersManager.LoadViewingFile(SelectedAudioVideo.FullyQualifiedPath);
            }
        }

        /// <summary>
        /// AudioVideo is notified before HasAudioVideo, and the player is reloaded last, after the
        /// bindings have updated the list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Update()
        {
            OnPropertyChanged("IsPersonMode");
            OnPropertyChanged("AudioVideo");
            OnPropertyChanged("HasAudioVideo");
            OnPropertyChanged("IsReadOnly");
            SetDisplayAudioVideo();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetDisplayAudioVideo()
        {
            if (SelectedAudioVideo != null)
            {
                // This is a substring test on ".wma", not an equality test. Scrubbing is off for
                // ".wma", for fragments such as ".wm", and for a path with no extension, since the
                // empty string is contained in any string.
                AudioVideoPlayer.myMediaElement.ScrubbingEnabled = !".wma".Contains(Path.GetExtension(SelectedAudioVideo.FullyQualifiedPath));
                // The Uri is built from the fully qualified path, which must be absolute for this
                // constructor to succeed.
                AudioVideoPlayer.myMediaElement.Source = new System.Uri(SelectedAudioVideo.FullyQualifiedPath);
            }
            else
            {
                // With no selection the player is emptied, so an emptied list leaves nothing
                // loaded.
                AudioVideoPlayer.myMediaElement.Source = null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateUI()
        {
            // The file's properties (tags, Open) show while "Show Properties" of the list's menu is checked.
            var showProperties = (MenuItem)LogicalTreeHelper.FindLogicalNode(AudioVideoListBox.ContextMenu, "ShowPropertiesMenuItem");
            // Assumes the context menu holds a MenuItem named ShowPropertiesMenuItem, since the
            // cast would fail otherwise.
            DisplayAudioVideoProperties.Visibility = showProperties.IsChecked ? Visibility.Visible : Visibility.Collapsed;
        }

        #region Notification

        /// <summary>
        /// Backing delegate for PropertyChanged, read by OnPropertyChanged.
        /// </summary>
        private PropertyChangedEventHandler propertyChanged;
        
        public event PropertyChangedEventHandler PropertyChanged
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
                // Compare-and-swap loop: it combines the current handler with the new one and
                // retries if another thread replaced the field in between. The handler is never
                // added twice or lost.
                PropertyChangedEventHandler handler = propertyChanged, tmp;

                do
                {
                    tmp = handler;
                    PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler)Delegate.Combine(tmp, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref propertyChanged, newHandler, tmp);
                } while (handler != tmp);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove 
            {
                // Same retry loop as add, using Delegate.Remove. Removing a handler that was never
                // added leaves the delegate unchanged.
                PropertyChangedEventHandler handler = propertyChanged, tmp;
                
                do
                {
                    tmp = handler;
                    PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler)Delegate.Remove(tmp, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref propertyChanged, newHandler, tmp);
                } while (handler != tmp);
            }
        }

        /// <summary>
        /// Raises PropertyChanged only when at least one handler is attached.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnPropertyChanged(string propertyName)
        {
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
