using System;
using System.IO;
using System.Xml.Serialization;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using System.Collections.ObjectModel;
using System.Windows.Controls.Primitives;
using System.Runtime.CompilerServices;

// this class generates thumbnails that are displayed

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Class that represents a media file.
    /// </summary>
    [Serializable]
    public sealed class AudioVideo : PackagedFile, IEquatable<AudioVideo>
    {
        #region fields

        public const string AudioVideoFolderName = "Audio Video";

        bool isProcessingThumbnail = false;

        #endregion fields

        #region constructors

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AudioVideo()
        {
            // default constructor required for Serialization
        }

        /// <summary>
        /// Copies the media file into the family's Audio Video folder.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AudioVideo(string fileName)
        {
            Copy(fileName, AudioVideoFolderName);
        }

        /// <summary>
        /// True when the media file is present in the data folder.
        /// </summary>
        [XmlIgnore]
        public bool IsAvailable
        {
            get { return File.Exists(FullyQualifiedPath); }
        }

        #endregion constructors

        #region properties

        [XmlIgnore]
        public bool HasThumbnail
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // calling OSInfo.RunningOnVista takes a little time, so first see if needed at all

                // it appears that there is no good way to bind to a non dependency property if the dependency property is updated infrequently

                // this is why here we have a sort of lazy-evaluation on get

                if (!File.Exists(ThumbnailFullyQualifiedPath))
                {
                    // The thumbnail is only created on demand when the OS check passes; otherwise
                    // the getter just reports whether a thumbnail file exists.
                    if (OSInfo.RunningOnVista)
                    {
                        CreateThumbnail();
                    }
                }

                // Capture is asynchronous, so this check usually still fails on the first call.
                // SaveThumbnail later raises HasThumbnail so that bindings read it again.
                return File.Exists(ThumbnailFullyQualifiedPath);
            }
        }

        #endregion properties

        #region methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExtractMetaData()
        {
            try
            {
                CreateThumbnail();

                // The file's creation time on disk stands in for the date taken.
                DateTaken = File.GetCreationTime(FullyQualifiedPath);

                SaveProperties();
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateThumbnail()
        {
            // The flag stops repeated property reads from starting overlapping captures. It is
            // cleared only in SaveThumbnail, so a capture that never calls back leaves it set.
            if (isProcessingThumbnail)
            {
                return;
            }

            // Audio files have no video frame to capture, so no thumbnail is attempted for them.
            if (FileExtensions.IsAudioFileSupported(FullyQualifiedPath))
            {
                return;
            }

            isProcessingThumbnail = true;

            try
            {
                VideoThumbnailHelper.CaptureScreenAsync(new Uri(FullyQualifiedPath)
                , TimeSpan.FromSeconds(1)
                , string.Empty
                // the delay is for embedded audio - the seek works better if the delay is lesser.
                , 0.1
                , new VideoThumbnailHelper.CaptureWorkerDelegate(SaveThumbnail));
            }
            catch
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SaveThumbnail(BitmapFrame frame, object state)
        {
            JpegBitmapEncoder encoder = new JpegBitmapEncoder();

            // add the bitmap frame 
            encoder.Frames.Add(frame);

            // A new GUID name gives every capture its own file, so an earlier thumbnail is never
            // overwritten.
            string guidString = Guid.NewGuid() + ".jpg";
            string destinationFolderPath = Path.Combine(FoldersManager.Instance.TemporaryDataFolderPath, "Thumbnails");

            using (FileStream outputFileStream = new FileStream(Path.Combine(destinationFolderPath, guidString), FileMode.Create))
            {
                encoder.Save(outputFileStream);
            }

            // The path is stored relative to the temporary data folder, matching the folder the
            // file was written to above.
            ThumbnailRelativePath = Path.Combine("Thumbnails", guidString);

            // Both notifications follow the path update, so listeners see the new thumbnail path.
            OnPropertyChanged("ThumbnailFullyQualifiedPath");
            OnPropertyChanged("HasThumbnail"); // through our own get accessor   

            // Clearing the flag last lets a later HasThumbnail read start a new capture only once
            // this one has finished.
            isProcessingThumbnail = false;
        }

        #endregion methods

        #region methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Link(Person person)
        {
            if (string.IsNullOrEmpty(RelativePath))
            {
                return;
            }

            if (person == null || person.AudioVideo.Contains(this) || person.IsReadOnly)
            {
                return;
            }

            // Previously saved tags are loaded first so the save below keeps them along with the
            // new id.
            LoadProperties(); // load previously saved tag if any

            Tags.Add(person.Id);

            person.AudioVideo.Add(this);

            SaveProperties(); // save the tags, if any

            person.OnPropertyChanged("AudioVideo");
            person.OnPropertyChanged("HasAudioVideo");

            OnPropertyChanged("IsTagged");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UnLinkAudioVideo(Person person)
        {
            if (string.IsNullOrEmpty(RelativePath))
            {
                return;
            }

            if (person == null || !person.AudioVideo.Contains(this) || person.IsReadOnly)
            {
                return;
            }

            LoadProperties(); // load previously saved tag if any

            Tags.Remove(person.Id);

            SaveProperties(); // save the tags, if any

            person.AudioVideo.Remove(this);

            person.OnPropertyChanged("AudioVideo");

            // Assigning PrimaryImage only raises its change events; the image comes from the photos.
            person.PrimaryImage = string.Empty;

            person.OnPropertyChanged("HasAudioVideo");

            OnPropertyChanged("IsTagged");
        }

        #endregion methods
        #region IEquatable<AudioVideo> Members

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Equals(AudioVideo other)
        {
            // Equality and hashing both rely on the full path, so Contains and Remove on the
            // person's collection match by file location.
            return (this.FullyQualifiedPath == other.FullyQualifiedPath);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHashCode()
        {
            int hashCode = FullyQualifiedPath.GetHashCode();
            return hashCode;
        }

        #endregion
    }

    /// <summary>
    /// Collection that represents AudioVideos 
    /// </summary>
    [Serializable]
    public sealed partial class AudioVideoCollection : ObservableCollection<AudioVideo>
    {
        #region constructors

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AudioVideoCollection()
        {
            IsCollectionChanged = true;
            CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(AudioVideoCollection_CollectionChanged);
        }

        #endregion constructors
    }
}
