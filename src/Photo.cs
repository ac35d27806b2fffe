/*
 * Photo keeps an image file in the family's Images folder, building on PackagedFile for copying,
 * paths and stored properties. The file-path constructor copies the source and, when settings
 * allow, re-encodes a large copy as JPEG under a new name. It then reads title, comment, place,
 * rating and date taken from the image's metadata and saves them. Link and UnLinkPhoto keep a
 * person's photo list and the photo's Tags in step, loading stored properties before changing tags
 * and saving them afterwards. Equality and hashing rest on OriginalFileName alone.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using Telvozo.MyFamilyTree.Properties;
using System.Drawing.Imaging;

namespace Telvozo.MyFamilyTree
{
    [Serializable]
    public sealed class Photo : PackagedFile, IEquatable<Photo>
    {
        public const string PhotosFolderName = "Images";

        bool _isAvatar;
        /// <summary>
        /// Starts null; the getter fills it the first time it is read while empty.
        /// </summary>
        string _originalName = null;

        public bool IsAvatar
        {
            get { return _isAvatar; }
            set
            {
                if (_isAvatar != value)
                {
                    _isAvatar = value;
                    OnPropertyChanged("IsAvatar");
                }
            }
        }

        /// <summary>
        /// When empty, the getter builds the name from the Images folder and the current FileName
        /// and caches it, so a later FileName change does not alter it. For example, FileName
        /// "a.jpg" gives "Images\a.jpg".
        /// </summary>
        public string OriginalFileName
        {
            get
            {
                if (string.IsNullOrEmpty(_originalName))
                {
                    _originalName = Path.Combine(PhotosFolderName, FileName);
                }
                return _originalName;
            }
            set
            {
                if (_originalName != value)
                {
                    _originalName = value;
                    OnPropertyChanged("OriginalFileName");
                }
            }
        }

        #region MetaData

        /// <summary>
        /// Decodes the file's header on every read, so this can be slow; a missing file gives an
        /// empty string. The first figure is the frame's Height and the second its Width, each
        /// rounded to whole pixels: a frame 600 high and 800 wide gives "600 x 800".
        /// </summary>
        [XmlIgnore]
        public string Dimensions
        {
            get
            {
                if (File.Exists(FullyQualifiedPath))
                {
                    using (FileStream fs = new FileStream(FullyQualifiedPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        // OnLoad reads the image fully before the using block closes the stream.
                        BitmapDecoder bd = BitmapDecoder.Create(fs, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                        BitmapFrame bf = bd.Frames[0];
                        return string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} x {1}",
                            Math.Round(bf.Height, 0),
                            Math.Round(bf.Width, 0));
                    }
                }
                return string.Empty;
            }
        }

        #endregion

        /// <summary>
        /// A public parameterless constructor lets XmlSerializer create instances; Link also uses
        /// it to make a bare copy.
        /// </summary>
        public Photo()
            : base()
        {
        }

        /// <summary>
        /// Copies the image file into the family's Images folder, compresses the copy when the
        /// settings ask for it, and reads its metadata.
        /// </summary>
        public Photo(string fileName)
            : this()
        {
            // The compression and metadata steps below both read FullyQualifiedPath, so they must
            // come after the copy.
            Copy(fileName, PhotosFolderName);
            if (Settings.Default.EnablePhotoCompression)
            {
                // Remembered so the code can tell afterwards whether SaveCompressedImage moved the
                // photo to a new name.
                string copied = RelativePath;
                // Image.FromFile keeps the file open until the image is disposed.
                System.Drawing.Image image = System.Drawing.Image.FromFile(FullyQualifiedPath);
                SaveCompressedImage(image);
                // A compressed copy is written under a new name and the image is then disposed.
                if (RelativePath == copied)
                    image.Dispose();
            }
            ExtractMetaData();
        }

        /// <summary>
        /// True when the photo's file is present in the data folder.
        /// </summary>
        [XmlIgnore]
        public bool IsAvailable
        {
            get { return File.Exists(FullyQualifiedPath); }
        }

        #region Photo Compression

        /// <summary>
        /// The threshold setting is in kilobytes: a threshold of 500 compresses only files larger
        /// than 512000 bytes. The JPEG copy is named FileName plus ".jpg", so "a.png" becomes
        /// "a.png.jpg". RelativePath is set before Save because Save writes to FullyQualifiedPath.
        /// Files at or under the threshold are left untouched, and the image is not disposed here.
        /// </summary>
        void SaveCompressedImage(System.Drawing.Image image)
        {
            EncoderParameters encoderParameters;
            ImageCodecInfo imageCodecInfo;
            if (new FileInfo(FullyQualifiedPath).Length > Settings.Default.PhotoCompressionThreshold * 1024)
            {
                encoderParameters = new EncoderParameters(1);
                encoderParameters.Param[0] = new EncoderParameter(Encoder.Quality, (long)Settings.Default.PhotoCompressionLevel);
                imageCodecInfo = ImageManipulations.GetEncoderInfo("image/jpeg");   //Content Type
                string fileName = FileName + ".jpg";
                RelativePath = Path.Combine(PhotosFolderName, fileName);
                image.Save(FullyQualifiedPath, imageCodecInfo, encoderParameters);
                image.Dispose();
            }
        }

        #endregion

        /// <summary>
        /// If the image contains MetaData we can display it in the UI
        /// </summary>
        void ExtractMetaData()
        {
            // Any failure while reading the metadata or saving it is logged and swallowed, so the
            // constructor still completes.
            try
            {
                if (HasMetaData())
                {
                    using (FileStream fs = new FileStream(FullyQualifiedPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        BitmapDecoder bd = BitmapDecoder.Create(fs, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                        BitmapFrame frame = bd.Frames[0];
                        BitmapMetadata metadata = frame.Metadata as BitmapMetadata;
                        if (metadata != null)
                        {
                            Description = metadata.Comment;
                            Title = metadata.Title;

                            Place = metadata.Location;
                            // This one location value is stored as an empty place.
                            if (Place == "LOCATION_PLACEHOLDER")
                            {
                                Place = string.Empty;
                            }
                            Description = metadata.Comment;

                            // The rating is scaled to the range 0 to 1: a metadata rating of 4
                            // becomes 0.8.
                            Rating = metadata.Rating / 5.0;

                            // With no date in the metadata, the file's creation time is used
                            // instead. A date string that fails to parse leaves DateTaken
                            // unchanged.
                            if (string.IsNullOrEmpty(metadata.DateTaken))
                            {
                                DateTaken = File.GetCreationTime(FullyQualifiedPath);
                            }
                            else
                            {
                                DateTime dateTaken;
                                if (DateTime.TryParse(metadata.DateTaken, out dateTaken))
                                {
                                    DateTaken = dateTaken;
                                }
                            }
                        }
                    }
                }
                else
                {
                    DateTaken = File.GetCreationTime(FullyQualifiedPath);
                }
                // Writes the values just read through the base class's property store.
                SaveProperties();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Does nothing for a photo with no path, a null or read-only person, or a person whose
        /// list already contains this photo. The person receives a fresh Photo that shares only the
        /// path and original name, while the tag is added to this instance. LoadProperties comes
        /// first, so the new tag is merged into the stored tags rather than replacing them.
        /// </summary>
        public void Link(Person person)
        {
            if (!string.IsNullOrEmpty(RelativePath) && person != null && !person.Photos.Contains(this) && !person.IsReadOnly)
            {
                LoadProperties();
                Photo p = new Photo();
                p.RelativePath = RelativePath;
                p.OriginalFileName = OriginalFileName;
                Tags.Add(person.Id);
                person.Photos.Add(p);
                SaveProperties();
                person.OnPropertyChanged("Photos");
                person.OnPropertyChanged("Tags");
                OnPropertyChanged("Tags");
            }
        }

        public void UnLinkPhoto(Person person)
        {
            // Uses the same guards as Link but requires the photo to be in the person's list
            // already.
            if (!string.IsNullOrEmpty(RelativePath) && person != null && person.Photos.Contains(this) && !person.IsReadOnly)
            {
                // Reloads the stored tags so the removal is applied to the saved set before it is
                // written back.
                LoadProperties();
                Tags.Remove(person.Id);
                SaveProperties();
                person.Photos.Remove(this);
                person.OnPropertyChanged("Photos");
                // Assigning PrimaryImage only raises its change events, so views read the primary
                // image again from the remaining photos.
                person.PrimaryImage = string.Empty;
                person.OnPropertyChanged("Tags");
                OnPropertyChanged("Tags");
            }
        }

        #region Private

        /// <summary>
        /// Decides by file extension alone, checking each extension list in turn.
        /// </summary>
        bool HasMetaData()
        {
            if (FileExtensions.FileHasExtension(FileName,FileExtensions.FileExtensionsWithMetaData))
            {
                return true;
            }
            if (FileExtensions.FileHasExtension(FileName, FileExtensions.FileExtensionsWithMetaDataNikon))
            {
                return true;
            }
            if (FileExtensions.FileHasExtension(FileName, FileExtensions.FileExtensionsPhoshop))
            {
                return true;
            }
            return FileExtensions.FileHasExtension(FileName, "METADATA_EXTENSIONS_PLACEHOLDER");
        }

        internal string GetTempFileName(string editType)
        {
            // The OriginalFileName getter fills itself whenever it is empty, so the RelativePath
            // fallback is reached only if that getter returns an empty string.
            string src = !string.IsNullOrEmpty(OriginalFileName) ? OriginalFileName : RelativePath;
            string fileName = Path.GetFileNameWithoutExtension(src);
            string tempFolderPath = FoldersManager.Instance.TemporaryDataFolderPath;
            // The extension comes from the current file, not the original name, so a compressed
            // photo gets ".jpg".
            string extension = Path.GetExtension(FullyQualifiedPath);
            // For example, "Grandma.png" with edit type "Crop" becomes "Images\Grandma_Crop.png"
            // under the temporary data folder: the folder the photo's new RelativePath names.
            string tempFileName = fileName + "_" + editType + extension;
            string fullTempName = Path.Combine(tempFolderPath, Path.Combine(PhotosFolderName, tempFileName));
            return fullTempName;
        }

        #endregion

        /// <summary>
        /// A file counts as valid only if it exists, has a supported extension, and can be decoded.
        /// Decoding at a height of 16 pixels keeps the test cheap. With OnLoad the file is read
        /// during EndInit, and any decode exception returns false.
        /// </summary>
        internal static bool IsValidImageFile(string fileName)
        {
            if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName) && FileExtensions.IsImageFileSupported(fileName))
            {
                try
                {
                    BitmapImage bmp = new BitmapImage();
                    bmp.BeginInit();
                    bmp.UriSource = new Uri(fileName);
                    bmp.CacheOption = BitmapCacheOption.OnLoad;
                    bmp.DecodePixelHeight = 16;
                    bmp.EndInit();
                    return true;
                }
                catch
                {
                    return false;
                }
            }
            return false;
        }

        #region IEquatable implementation

        public bool Equals(Photo other)
        {
            // The comparison is an ordinal, case-sensitive string match.
            bool result = OriginalFileName == other.OriginalFileName;
            return result;
        }

        /// <summary>
        /// Hashes the same field Equals compares, so equal photos hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            int hashName = OriginalFileName.GetHashCode();
            return hashName;
        }

        #endregion
    }
}
