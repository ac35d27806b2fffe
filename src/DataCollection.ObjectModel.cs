/*
 * Holds the in-memory model of a family file: people, sources, repositories, tasks, photos,
 * attachments, audio/video and merge data. The constructor creates each of these collections
 * empty, and read-only properties expose them. Derived properties such as AllPhotos,
 * AllAttachmentNames and FamilyCollection are rebuilt from those collections on every read. They
 * merge each person's media with the global collections and drop duplicates. Password protection
 * lives in FamilyId, a GUID string built from an SHA-1 hash of the password plus a fixed constant;
 * IsProtected compares it with the hash of LocalLanguage.EMPTY. Version upgrades run through
 * UpdateFileToLatestVersion, which calls each conversion step in turn.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using System.Xml;
using MyFamilyTreeLocalization.Language;
using System.Collections.ObjectModel;

namespace Telvozo.MyFamilyTree
{
    public partial class DataCollection : NotifyPropertyChangedBase, IDisposable
    {
        /// <summary>
        /// Runs the conversions in ascending order (2, then 4, then 5), so each later step sees the
        /// data as the earlier steps left it. Every step gets the same original file version, which
        /// is the version read from the file, not one updated between steps.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateFileToLatestVersion(double currentFileVersion, DataCollection family)
        {
            FileConversions.UpdateToVersion2(family, currentFileVersion);
            /* Following conversions added for version 4*/
            FileConversions.UpdateToVersion4(family, currentFileVersion);

            /* Following conversions added for version 5*/
            FileConversions.UpdateToVersion5(family, currentFileVersion);
        }

        /// <summary>
        /// Every collection starts empty and non-null, so the other properties can enumerate them
        /// without null checks. The password starts as an empty SecureString, so HasPassword is
        /// false until characters are added. The temporary folder path is read once here and not
        /// refreshed later.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataCollection()
        {
            _taskCollection = new TaskCollection();
            _peopleCollection = new PeopleCollection();
            _sourceCollection = new SourceCollection();
            _repositoryCollection = new RepositoryCollection();
            _mergeCollection = new MergeCollection();
            _photoCollection = new PhotoCollection();
            _audioVideoCollection = new AudioVideoCollection();
            _attachmentCollection = new AttachmentCollection();
            _xml = new XmlSerializer(typeof(DataCollection));
            _password = new SecureString();
            _tempFolder = FoldersManager.Instance.TemporaryDataFolderPath;
        }

        /***************************************************
         * Object Model
         ***************************************************/
        public FileProperties FileProperties
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _fileProperties; }
            // Raises a change notification on every assignment, even when the same object is
            // assigned again; the notified name is the localized constant, not the property name.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _fileProperties = value;
                OnPropertyChanged(LocalLanguage.FILE_PROPERTIES);
            }
        }

        public Author Author
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _author; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _author = value;
                OnPropertyChanged(LocalLanguage.AUTHORS);
            }
        }

        public FamilyProperties FamilyProperties
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _familyProperties; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _familyProperties = value;
                OnPropertyChanged(LocalLanguage.FAMILY_PROPERTIES);
            }
        }

        /// <summary>
        /// Only tasks, people, sources and repositories are consulted, in that order, and the check
        /// stops at the first dirty one. Changes tracked only in the photo, attachment, audio/video
        /// or merge collections do not make this true.
        /// </summary>
        public bool IsDirty 
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (TaskCollection.IsDirty) return true;
                if (PeopleCollection.IsDirty) return true;
                if (SourceCollection.IsDirty) return true;
                return RepositoryCollection.IsDirty;
            }
        }

        /***************************************************
         * Family File Properties
         ***************************************************/
        public PeopleCollection PeopleCollection
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _peopleCollection; }
        }

        public SourceCollection SourceCollection
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _sourceCollection; }
        }

        public RepositoryCollection RepositoryCollection
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _repositoryCollection; }
        }

        /***************************************************
         * Task Collection
         ***************************************************/
        public TaskCollection TaskCollection
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _taskCollection; }
        }

        /***************************************************
         * Photo Collection
         ***************************************************/
        public PhotoCollection PhotoCollection
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _photoCollection; }
        }

        /***************************************************
         * Attachment Collection
         ***************************************************/
        public AttachmentCollection AttachmentCollection
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _attachmentCollection; }
        }

        /***************************************************
         * Audio Video Collection
         ***************************************************/
        public AudioVideoCollection AudioVideoCollection
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _audioVideoCollection; }
        }

        /***************************************************
         * Family
         ***************************************************/
        [XmlIgnore]
        public FamilyCollection FamilyCollection
        {
            // Rebuilt on every read, so the caller gets a fresh list that later edits to people do
            // not update.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                FamilyCollection families = new FamilyCollection();

                // Reads people from the shared Data.Instance rather than from this object's own
                // PeopleCollection. Only male persons are walked, and each of their spouse
                // relationships yields one Family, so a man with two spouse relationships
                // contributes two entries.
                foreach (Person p in Data.Instance.People)
                {
                    if (p.Biology.Gender == Gender.Male)
                    {
                        IEnumerable<Family> extantFamilies = p.SpouseRelationships.Select(
                            sr => new Family(p, sr)
                        );

                        families.AddRange(extantFamilies);
                    }
                }

                return families;
            }
        }

        /***************************************************
         * Merge Collection
         ***************************************************/
        [XmlIgnore]
        public MergeCollection MergeCollection
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _mergeCollection; }
        }

        [XmlIgnore]
        public List<Photo> AllPhotos
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                List<Photo> photos = new List<Photo>();

                // Only photos whose IsAvailable is true are kept. Photos attached to several
                // people are first reduced with Distinct within the person list.
                photos.AddRange(PeopleCollection.SelectMany(pc => pc.Photos).Where(photo => photo.IsAvailable).Distinct());
                photos.AddRange(PhotoCollection.Where(photo => photo.IsAvailable).Distinct());

                // The final Distinct removes photos found both on a person and in the global
                // PhotoCollection, using the photo type's own equality.
                return photos.Distinct().ToList(); ;
            }
        }

        [XmlIgnore]
        public bool HasPhotos
        {
            // Builds the whole AllPhotos list just to test for at least one item.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return AllPhotos.Count() > 0; }
        }

        /// <summary>
        /// Folder of the photos inside the family data, relative to it
        /// </summary>
        [XmlIgnore]
        public string RelativePhotosPath
        {
            get { return Photo.PhotosFolderName; }
        }

        [XmlIgnore]
        public List<String> AllPhotoNames
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                List<String> names = new List<String>();

                // Each available photo contributes two names, its relative path and its thumbnail
                // path, so the list can hold both files for copying or packing. People's photos
                // come first, then global ones, and the final Distinct collapses shared paths.
                names.AddRange(PeopleCollection.SelectMany(pc => pc.Photos).Where(photo => photo.IsAvailable).Select(photo => photo.RelativePath).Distinct());
                names.AddRange(PeopleCollection.SelectMany(pc => pc.Photos).Where(photo => photo.IsAvailable).Select(photo => photo.ThumbnailRelativePath).Distinct());

                names.AddRange(PhotoCollection.Where(photo => photo.IsAvailable).Select(photo => photo.RelativePath).Distinct());
                names.AddRange(PhotoCollection.Where(photo => photo.IsAvailable).Select(photo => photo.ThumbnailRelativePath).Distinct());

                return names.Distinct().ToList();
            }
        }

        [XmlIgnore]
        public bool HasAttachments
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return AllAttachments.Count() > 0; }
        }

        [XmlIgnore]
        public List<Attachment> AllAttachments
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                IEnumerable<Attachment> personAttachments = PeopleCollection.SelectMany(pc => pc.Attachments).Where(a => a.IsAvailable).Distinct();
                IEnumerable<Attachment> globalAttachments = AttachmentCollection.Where(a => a.IsAvailable).Distinct();

                // Union already removes duplicates between the person and global sets; the extra
                // Distinct then runs over a sequence that has none left.
                return personAttachments.Union(globalAttachments).Distinct().ToList();
            }
        }

        [XmlIgnore]
        public List<String> AllAttachmentNames
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                List<String> names = new List<String>();

                names.AddRange(PeopleCollection.SelectMany(pc => pc.Attachments).Where(a => a.IsAvailable).Select(a => a.RelativePath).Distinct());

                names.AddRange(AttachmentCollection.Where(a => a.IsAvailable).Select(a => a.RelativePath).Distinct());

                return names.Distinct().ToList();
            }
        }

        [XmlIgnore]
        public bool HasAudioVideo
        {
            // Unlike HasPhotos and HasAttachments, this tests the list of relative paths rather
            // than the media objects themselves.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return AllAudioVideoNames.Count() > 0; }
        }

        [XmlIgnore]
        public List<AudioVideo> AllAudioVideo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Mirrors AllAttachments: available items from every person plus the global
                // AudioVideoCollection, merged with Union and returned as a new list.
                IEnumerable<AudioVideo> personAudioVideo = PeopleCollection.SelectMany(pc => pc.AudioVideo).Where(av => av.IsAvailable).Distinct();
                IEnumerable<AudioVideo> globalAudioVideo = AudioVideoCollection.Where(av => av.IsAvailable).Distinct();

                return personAudioVideo.Union(globalAudioVideo).Distinct().ToList();
            }
        }

        [XmlIgnore]
        public List<String> AllAudioVideoNames
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                List<String> names = new List<String>();

                names.AddRange(PeopleCollection.SelectMany(pc => pc.AudioVideo).Where(av => av.IsAvailable).Select(av => av.RelativePath).Distinct());

                names.AddRange(AudioVideoCollection.Where(av => av.IsAvailable).Select(av => av.RelativePath).Distinct());

                return names.Distinct().ToList();
            }
        }

        /***************************************************
         * File Properties
         ***************************************************/
        [XmlIgnore]
        public String FullyQualifiedFileName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _fullyQualifiedFileName;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Notifies only when the name actually changes, unlike the FileProperties, Author
                // and FamilyProperties setters above.
                if (_fullyQualifiedFileName != value)
                {
                    _fullyQualifiedFileName = value;

                    OnPropertyChanged(LocalLanguage.FULLY_QUALIFIED_FILE_NAME);
                }
            }
        }

        /***************************************************
         * DataSave Password/Protection
         ***************************************************/
        [XmlIgnore]
        public bool HasPassword
        {
            // Checks only the length of the in-memory SecureString, not FamilyId, so it can differ
            // from IsProtected.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _password.Length > 0; }
        }

        [XmlIgnore]
        public bool IsProtected
        {
            // A null stored id reads back through FamilyId as the hash of LocalLanguage.EMPTY, so
            // a new, never-protected collection reports false here.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return !String.Equals(FamilyId, Hash(LocalLanguage.EMPTY)); }
        }

        [XmlAttribute]
        public String FamilyId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The fallback is computed on each read and is not stored, so _familyId stays null
                // until a value is set.
                return _familyId ?? Hash(LocalLanguage.EMPTY);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The equality check avoids repeat notifications. IsProtected is raised as well
                // because it is derived from this value and has no setter of its own.
                if (!String.Equals(_familyId, value))
                {
                    _familyId = value;
                    OnPropertyChanged(LocalLanguage.FAMILY_ID);
                    OnPropertyChanged(LocalLanguage.IS_PROTECTED);
                }
            }
        }

        /// <summary>
        /// Clears protection only when the given password hashes to the stored id. A wrong password
        /// leaves FamilyId unchanged and gives no signal to the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RemoveProtection(string password)
        {
            if (String.Equals(FamilyId, Hash(password)))
                FamilyId = Hash(LocalLanguage.EMPTY);
        }

        /// <summary>
        /// Overwrites any existing id without checking the previous password.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AddProtection(string password)
        {
            FamilyId = Hash(password);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private String Hash(String password)
        {
            // The password is joined with LocalLanguage.PASSWORD_HASH_PEPPER and converted with
            // Encoding.ASCII before hashing, so the same input always gives the same id.
            HashAlgorithm hashAlgorithm = new SHA1CryptoServiceProvider();
            byte[] bytes = hashAlgorithm.ComputeHash(Encoding.ASCII.GetBytes(password + LocalLanguage.PASSWORD_HASH_PEPPER));
            StringBuilder hexString = new StringBuilder();
            for (int i = 0; i < bytes.Length; ++i)
            {
                // Each of the 20 SHA-1 bytes is formatted with the given format string and the
                // results are concatenated.
                hexString.Append(bytes[i].ToString(LocalLanguage.YYYY_MM_DD));
            }
            // Only the first 32 characters are used. Guid's constructor must be able to parse them
            // as 32 hexadecimal digits, or it throws.
            Guid guid = new Guid(hexString.ToString().Substring(0, 32));
            return guid.ToString();
        }

    }
}
