/*
 * Merges a second packaged family file into the family that is already loaded. MergeFamily unpacks
 * the package into a fresh temporary folder and reads its content into a separate DataCollection:
 * encrypted and deflated XML in the newer format, plain XML in the older one. An older version is
 * upgraded and a newer one aborts the merge. Sources, repositories, people, tasks and media
 * folders are then folded into this instance, and the selected person is restored. MergeCollection
 * collects duplicate and new people, and its Success flag reports the outcome; each failure path
 * resets MergeCollection before setting Success to false.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Xml.Serialization;
using Telvozo.MyFamilyTree.Localization;

namespace Telvozo.MyFamilyTree
{
    [Serializable]
    [XmlInclude(typeof(FactCollection))]
    [XmlInclude(typeof(TaskCollection))]
    [XmlInclude(typeof(Fact))]
    [XmlInclude(typeof(LDSFact))]
    [XmlInclude(typeof(AddressCollection))]
    [XmlInclude(typeof(LDSSpouseSealingFact))]
    [XmlInclude(typeof(SourceCollection))]
    [XmlInclude(typeof(CitationCollection))]
    [XmlInclude(typeof(Relationship))]
    [XmlInclude(typeof(AttributeFact))]
    [XmlInclude(typeof(LDSChildSealingFact))]
    [XmlInclude(typeof(LDSBaptismFact))]
    [XmlInclude(typeof(ChildRelationship))]
    [XmlInclude(typeof(ParentRelationship))]
    [XmlInclude(typeof(SpouseRelationship))]
    [XmlInclude(typeof(IndividualFact))]
    [XmlInclude(typeof(LDSEndowmentFact))]
    [XmlRoot("Family")]
    [XmlInclude(typeof(RepositoryCollection))]
    [XmlInclude(typeof(RelationshipCollection))]
    [XmlInclude(typeof(PeopleCollection))]
    [XmlInclude(typeof(SiblingRelationship))]
    public partial class DataCollection : NotifyPropertyChangedBase, IDisposable
    {
        /// <summary>
        /// Entry name of the older, plain-XML content inside the package; MergeFamily falls back to
        /// it only when the newer entry is absent.
        /// </summary>
        [NonSerialized]
        internal const string OpcContentFileName = "content.xml";

        /// <summary>
        /// Entry name of the newer content, stored as XML that is deflated and then encrypted; when
        /// both entries exist, this one wins.
        /// </summary>
        [NonSerialized]
        internal const string OpcContentFileNameV3 = "family";

        public event EventHandler<EventArgs> ImportCompleted;

        public event EventHandler<EventArgs> MergeCompleted;

        /// <summary>
        /// Deserializes a whole DataCollection; the XmlInclude list on the class lets it handle the
        /// listed derived fact, relationship and collection types.
        /// </summary>
        [NonSerialized]
        readonly XmlSerializer _xml;

        private readonly PeopleCollection _peopleCollection;
        private readonly SourceCollection _sourceCollection;
        private readonly RepositoryCollection _repositoryCollection;
        private readonly TaskCollection _taskCollection;
        [NonSerialized]
        private readonly MergeCollection _mergeCollection;
        private readonly PhotoCollection _photoCollection;
        private readonly AudioVideoCollection _audioVideoCollection;
        private readonly AttachmentCollection _attachmentCollection;
        [NonSerialized]
        private FileProperties _fileProperties;
        [NonSerialized]
        private Author _author;
        [NonSerialized]
        private FamilyProperties _familyProperties;
        /// <summary>
        /// Temporary folder where data is being stored.
        /// </summary>
        [NonSerialized]
        private string _tempFolder;
        /// <summary>
        /// Fully qualified file name of the data file.
        /// </summary>
        private string _fullyQualifiedFileName;
        private string _familyId;
        [NonSerialized]
        private BackgroundWorker _worker;

        [NonSerialized]
        private string _fn;
        [NonSerialized]
        private SecureString _password;
        /// <summary>
        /// Whether a family has been loaded (Loaded).
        /// </summary>
        [NonSerialized]
        private bool cda;
        /// <summary>
        /// Handlers of FileLoaded.
        /// </summary>
        [NonSerialized]
        private EventHandler<EventArgs> ccy;
        /// <summary>
        /// Handlers of NewFamilyLoaded.
        /// </summary>
        [NonSerialized]
        private EventHandler<DataContentChangedEventArgs> ccz;
        /// <summary>
        /// The garbage collection queued by ResetDataCollection, made once.
        /// </summary>
        [NonSerialized]
        private System.Threading.ThreadStart cff;

        public event EventHandler<DataContentChangedEventArgs> ContentChanged;

        private bool _disposed;

        #region Methods

        /// <summary>
        /// Merge data from a .Family file.
        /// </summary>
        public void MergeFamily(string fileName)
        {
            // Clears results of any previous merge so duplicates and new people from two merges
            // never mix.
            this.MergeCollection.ResetMergeCollection();

            try
            {
                // Unpack the data into a temp directory.
                string tempFolder = Path.Combine(FoldersManager.ViewingFolderPath,
                    GuidEncoder.Encode(Guid.NewGuid()));
                // A new encoded GUID gives each merge its own folder, so repeated merges do not
                // read each other's leftovers.
                OPCUtility.ExtractPackage(fileName, tempFolder);

                // Remember the current person, to restore the selection later.
                Person currentPerson = this.PeopleCollection.Current;

                // Attempt to load data.
                if (!Directory.Exists(tempFolder)
                    || (!File.Exists(Path.Combine(tempFolder, OpcContentFileName)) && !File.Exists(Path.Combine(tempFolder, OpcContentFileNameV3))))
                {
                    // Abort merge.
                    this.MergeCollection.ResetMergeCollection();
                    // Callers read Success to learn the merge failed; no data has been touched at
                    // this point.
                    this.MergeCollection.Success = false;
                    return;
                }

                // Becomes true for any plain-XML package and for any package whose version is
                // older than the app.
                bool updateFileToLatestVersion = false;
                DataCollection dataToMerge = new DataCollection();
                if (File.Exists(Path.Combine(tempFolder, OpcContentFileNameV3)))
                {
                    // Encrypted format.
                    using (FileStream fsIn = new FileStream(Path.Combine(tempFolder, OpcContentFileNameV3), FileMode.Open, FileAccess.Read))
                    {
                        // A 256-bit key with a 128-bit block; the reading order below must mirror
                        // the writer, which serializes, deflates and then encrypts.
                        RijndaelManaged rm = new RijndaelManaged();
                        rm.KeySize = 256;
                        rm.BlockSize = 128;
                        // The using block disposes rm, since rijndaelManaged refers to the same
                        // object.
                        using (RijndaelManaged rijndaelManaged = rm)
                        {
                            // The third argument is the PBKDF2 iteration count; the password, salt
                            // and count must match those used when the file was written, or
                            // decryption fails.
                            using (Rfc2898DeriveBytes rfc2898DeriveBytes = new Rfc2898DeriveBytes(Encoding.UTF8.GetBytes("KEY_PASSWORD_PLACEHOLDER"), Encoding.UTF8.GetBytes("KEY_SALT_PLACEHOLDER"), 1258))
                            {
                                // Key and IV come from one byte stream in turn: 32 bytes (256/8)
                                // for the key, then the next 16 bytes (128/8) for the IV. Swapping
                                // these two lines changes both values.
                                rijndaelManaged.Key = rfc2898DeriveBytes.GetBytes(rijndaelManaged.KeySize / 8);
                                rijndaelManaged.IV = rfc2898DeriveBytes.GetBytes(rijndaelManaged.BlockSize / 8);

                                // Decryption runs first and inflation second, so the serializer
                                // reads the original XML.
                                using (CryptoStream csIn = new CryptoStream(fsIn, rijndaelManaged.CreateDecryptor(rijndaelManaged.Key, rijndaelManaged.IV), CryptoStreamMode.Read))
                                using (DeflateStream csInFlated = new DeflateStream(csIn, CompressionMode.Decompress))
                                {
                                    // This replaces the empty instance created above.
                                    dataToMerge = (DataCollection)_xml.Deserialize(csInFlated);
                                }
                            }

                        }
                    }
                }
                else
                {
                    // FileShare.Read still lets other readers open the entry while it is
                    // deserialized.
                    using (Stream stream = new FileStream(Path.Combine(tempFolder, OpcContentFileName), FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        dataToMerge = (DataCollection)_xml.Deserialize(stream);
                    }

                    updateFileToLatestVersion = true;
                }

                // Check if the old file is saved using Family.Showx.
                if (dataToMerge.FileProperties == null || dataToMerge.FileProperties.SoftwareName == (string)App.Current.FindResource("FamilyShowx"))
                {
                    // Content lacking FileProperties, or naming that software, is reloaded into
                    // dataToMerge by the import routine before any version is read.
                    FamilyShowImport.LoadFamilyShowFile(fileName, tempFolder, (int)ServicesFlags.ImportXml, dataToMerge);
                }

                // InvariantCulture makes "3.1" parse the same under cultures that use a decimal
                // comma.
                double thisVersion = Double.Parse(dataToMerge.FileProperties.Version, System.Globalization.CultureInfo.InvariantCulture);
                double appVersion = Double.Parse(App.Version, System.Globalization.CultureInfo.InvariantCulture);

                // Check compatibility of merging people.
                if (String.IsNullOrEmpty(this.FileProperties.Version) || thisVersion < appVersion)
                {
                    updateFileToLatestVersion = true;
                }
                else if (thisVersion > appVersion)
                {
                    // Abort merge.
                    this.MergeCollection.ResetMergeCollection();
                    // A newer file could hold data this app cannot represent, so nothing is
                    // merged.
                    this.MergeCollection.Success = false;
                    return;
                }

                if (updateFileToLatestVersion)
                {
                    // Runs on the separate instance before any of its data reaches this tree.
                    UpdateFileToLatestVersion(thisVersion, dataToMerge);
                }

                // MergePeople walks each incoming person's Relationships and RelationTo, so this
                // runs on the incoming people first.
                RebuildRelationships(dataToMerge.PeopleCollection);

                // Follow this order.
                MergeSources(dataToMerge);
                // Only MergePeople's rules are visible here; it records duplicate pairs and new
                // people in MergeCollection and appends incoming people to PeopleCollection.
                MergeRepositories(dataToMerge);
                MergePeople(dataToMerge.PeopleCollection);
                MergeTasks(dataToMerge.TaskCollection);
                // Called once for each of the photo, audio/video and attachment folders, moving
                // files out of the unpacked package.
                MergeFiles(tempFolder, PhotoCollection.PhotoFolder);
                MergeFiles(tempFolder, AudioVideoCollection.AudioVideoFolder);
                MergeFiles(tempFolder, AttachmentCollection.AttachmentFolder);

                // Restore selection; a family that had none takes its first person.
                currentPerson = currentPerson ?? this.PeopleCollection.FirstOrDefault();
                // If both the existing family and the merged data are empty, the id and the
                // selection become null.
                this.FamilyProperties.CurrentPersonId = currentPerson?.Id;
                this.PeopleCollection.Current = currentPerson;

                // Delete temp folder.
                FoldersManager.TryDeleteDirectory(tempFolder, isRecursive: true);

                // Successfully read, load data.
                this.MergeCollection.Success = true;
            }
            catch (Exception ex)
            {
                // Any exception, including a failed decrypt, XML error or version parse error,
                // ends here and leaves MergeCollection reset with Success false.
                Logger.LogException(ex);

                // Abort merge.
                this.MergeCollection.ResetMergeCollection();
                this.MergeCollection.Success = false;
            }
        }

        /// <summary>
        /// Moves every file from one subfolder of the unpacked package into the same subfolder of
        /// the temporary data folder. A missing subfolder is a no-op. When a file name already
        /// exists at the destination, the existing file is kept and the package copy is left in
        /// place.
        /// </summary>
        private static void MergeFiles(string mergeFolder, string folderName)
        {
            // Check if folder exists.
            string folderPath = Path.Combine(mergeFolder, folderName);
            if (!Directory.Exists(folderPath))
            {
                return;
            }

            // Move all files to destination folder, skip files that already exist there.
            var files = Directory.GetFiles(folderPath);
            string file;
            string destFilePath;
            for (int i = 0; i < files.Length; ++i)
            {
                file = files[i];

                destFilePath = Path.Combine(
                                Path.Combine(FoldersManager.Instance.TemporaryDataFolderPath, folderName),
                                Path.GetFileName(file));
                // The existing file wins even though MoveFile is called with overwrite on; that
                // flag only matters if a file appears between this check and the move.
                if (File.Exists(destFilePath))
                {
                    continue;
                }

                FileHelper.MoveFile(file, destFilePath, overwrite: true);
            }
        }

        /// <summary>
        /// Pairs each incoming person with at most one existing person by trying five tests in
        /// turn, each only if the earlier ones found nothing. Within a test, the first match in
        /// PeopleCollection order wins. Incoming people that share an Id with their match are
        /// dropped; all others, including duplicates with a different Id, stay and are added to the
        /// tree and to NewPeople.
        /// </summary>
        private void MergePeople(PeopleCollection peopleToMerge)
        {
            // Build the DuplicatePeople collection.
            foreach (Person newPerson in peopleToMerge)
            {
                // Check if matching person already exists in current tree.

                // By ID.
                bool result = false;
                // Example: an incoming person matched here is not compared by any later test, even
                // if a better name-and-birth match exists.
                foreach (Person oldPerson in this.PeopleCollection)
                {
                    if (Person.CheckIdNameEquality(newPerson, oldPerson))
                    {
                        // Add to duplicates.
                        this.MergeCollection.DuplicatePeople.Add(new DuplicatePersonPair { NewPerson = newPerson, OldPerson = oldPerson });
                        result = true;
                        break;
                    }
                }

                // By name and birth.
                if (!result)
                {
                    foreach (Person oldPerson in this.PeopleCollection)
                    {
                        if (Person.CheckNameBirthDeath(newPerson, oldPerson))
                        {
                            // Add to duplicates.
                            this.MergeCollection.DuplicatePeople.Add(new DuplicatePersonPair { NewPerson = newPerson, OldPerson = oldPerson });
                            result = true;
                            break;
                        }
                    }
                }

                // By surname, relationship, and birth.
                if (!result)
                {
                    foreach (Person oldPerson in this.PeopleCollection)
                    {
                        if (Person.CheckRelationshipsSurnamesBirths(newPerson, oldPerson))
                        {
                            // Add to duplicates.
                            this.MergeCollection.DuplicatePeople.Add(new DuplicatePersonPair { NewPerson = newPerson, OldPerson = oldPerson });
                            result = true;
                            break;
                        }
                    }
                }

                // By surname, relationship, and death.
                if (!result)
                {
                    foreach (Person oldPerson in this.PeopleCollection)
                    {
                        if (Person.CheckRelationshipsSurnamesDeaths(newPerson, oldPerson))
                        {
                            // Add to duplicates.
                            this.MergeCollection.DuplicatePeople.Add(new DuplicatePersonPair { NewPerson = newPerson, OldPerson = oldPerson });
                            result = true;
                            break;
                        }
                    }
                }
                // By full name and relationship.
                if (!result)
                {
                    foreach (Person oldPerson in this.PeopleCollection)
                    {
                        if (Person.CheckFullNamesRelationships(newPerson, oldPerson))
                        {
                            // Add to duplicates.
                            this.MergeCollection.DuplicatePeople.Add(new DuplicatePersonPair { NewPerson = newPerson, OldPerson = oldPerson });
                            result = true;
                            break;
                        }
                    }
                }
            }

            // Eliminate people whose ID already exists in the current tree.
            foreach (DuplicatePersonPair duplicate in this.MergeCollection.DuplicatePeople.Where(d => d.NewPerson.Id == d.OldPerson.Id))
            {
                // Each related person's back-links to the dropped newcomer are removed, so no
                // remaining incoming person points at someone who never joins the tree.
                foreach (Relationship relationship in duplicate.NewPerson.Relationships)
                {
                    // ToList takes a snapshot, because removing from Relationships while
                    // enumerating it would throw InvalidOperationException.
                    foreach (Relationship dup in relationship.RelationTo.Relationships.Where(r => r.RelationTo == duplicate.NewPerson).ToList())
                    {
                        relationship.RelationTo.Relationships.Remove(dup);
                    }
                }
                // The loop enumerates DuplicatePeople, not peopleToMerge, so removing from
                // peopleToMerge here does not disturb the enumeration.
                peopleToMerge.Remove(duplicate.NewPerson);
            }

            // Add all of the imported IDs that are not in the original family tree.
            this.MergeCollection.NewPeople.AddRange(peopleToMerge);

            // Add all of the people to the existing tree.
            this.PeopleCollection.AddRange(peopleToMerge);
        }

        #endregion
    }
}
