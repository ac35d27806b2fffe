/*
 * Writes the open family to a file in two stages. First it may take a copy, trim it to a set of
 * people or strip private data, and serialize it as XML into the temporary data folder, compressed
 * with Deflate and then encrypted. A background worker then packs that folder into the target file
 * under `_password`, and its completion handler restores the file's timestamps, clears the dirty
 * flags and raises FileSaved. The public Save methods set FullyQualifiedFileName, and most of them
 * set `_password`, before the save begins, because both stages read those fields rather than
 * taking them as arguments.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Xml.Serialization;

namespace Telvozo.MyFamilyTree
{
    public partial class DataCollection : NotifyPropertyChangedBase, IDisposable
    {
        /// <summary>
        /// Backing delegate for FileSaved; it is raised with a null sender and null arguments after
        /// a save finishes, or at once when there is nothing to save.
        /// </summary>
        private event EventHandler<EventArgs> _fileSaved;

        [XmlIgnore]
        public EventHandler<EventArgs> FileSaved
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _fileSaved;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _fileSaved = value;
            }
        }

        /// <summary>
        /// Points every citation that names oldSourceId at newSourceId instead, across each
        /// person's facts, each name and the facts of every spouse relationship; citations with any
        /// other source are left alone.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void CorrectSourceId(PeopleCollection peopleToMerge, string oldSourceId, string newSourceId)
        {
            foreach (var person in peopleToMerge)
            {
                foreach (var fact in person.Facts)
                {
                    foreach (var citation in fact.Citations.Citations.Where(cit => cit.Source == oldSourceId))
                    {
                        citation.Source = newSourceId;
                    }
                }
                foreach (var name in person.Names.Names)
                {
                    foreach (var citation in name.Citations.Citations.Where(cit => cit.Source == oldSourceId))
                    {
                        citation.Source = newSourceId;
                    }
                }
                if (person.HasSpouse)
                {
                    foreach (var spouseRelationship in person.SpouseRelationships)
                    {
                        foreach (var fact in spouseRelationship.AllFacts)
                        {
                            foreach (var citation in fact.Citations.Citations.Where(cit => cit.Source == oldSourceId))
                            {
                                citation.Source = newSourceId;
                            }
                        }
                    }
                }

            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SaveFamily(bool privacy)
        {
            // With privacy on, private data is removed from a copy so the open family stays whole;
            // without it, this object itself is serialized.
            SaveFamily(privacy, privacy ? CopyForSave() : this);
        }

        /// <summary>
        /// Saves the people of family (this family or a copy of it) into the file of this family.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SaveFamily(bool privacy, DataCollection family)
        {
            // An empty family writes nothing and starts no worker; the file name is cleared and
            // listeners are told the save is over.
            if (family.PeopleCollection == null || family.PeopleCollection.Count == 0)
            {
                FullyQualifiedFileName = string.Empty;
                if (FileSaved != null)
                {
                    FileSaved(null, null);
                }
                return;
            }
            if (privacy)
            {
                RemovePrivateInformation(family.PeopleCollection);
            }
            // FamilyProperties is the same object in a copy made by CopyForSave, so this also sets
            // the current person that the copy writes out.
            FamilyProperties.CurrentPersonId = family.PeopleCollection.Current.Id;
            FileProperties.Version = Vers.Instance.Version;
            FileProperties.LastSavedDate = DateTime.Now;
            // Stamped before the write, so a file at revision 4 is saved as revision 5; these
            // properties are shared with any copy and so reach the serialized output.
            FileProperties.Revision += 1;

            string temporaryDataFolderPath = FoldersManager.Instance.TemporaryDataFolderPath;
            Directory.CreateDirectory(temporaryDataFolderPath);
            string fullyQualifiedPhotoFileName = FoldersManager.Instance.TemporaryDataFolderPath + Properties.Resources.FileNamePhotoFolder;
            string fullyQualifiedFileAttachmentFileName = FoldersManager.Instance.TemporaryDataFolderPath + Properties.Resources.FileNameFileAttachmentFolder;
            string fullyQualifiedAudioVideoFileName = FoldersManager.Instance.TemporaryDataFolderPath + Properties.Resources.FileNameAudioVideoFolder;

            // Cleaning stories and each media folder, with its extension and the names still in
            // use, comes before the family file is written.
            CleanUpStories();
            CleanUpFiles(fullyQualifiedPhotoFileName, Properties.Resources.ExtensionPhoto, AllPhotoNames);
            CleanUpFiles(fullyQualifiedFileAttachmentFileName, Properties.Resources.ExtensionFileAttachment, AllAttachmentNames);
            CleanUpFiles(fullyQualifiedAudioVideoFileName, Properties.Resources.ExtensionAudioVideo, AllAudioVideoNames);

            // FileMode.Create replaces any family file left in the temporary folder by an earlier
            // save.
            using (FileStream fileStream = new FileStream(FoldersManager.Instance.TemporaryDataFolderPath + Properties.Resources.FileNameFamily, FileMode.Create, FileAccess.Write))
            {
                using (RijndaelManaged rijndaelManaged = new RijndaelManaged())
                {
                    rijndaelManaged.KeySize = 256;
                    rijndaelManaged.BlockSize = 128;
                    // The same passphrase, salt and 1258 iterations give the same key and IV on
                    // every save.
                    using (Rfc2898DeriveBytes passwordBytes = new Rfc2898DeriveBytes(Encoding.UTF8.GetBytes(Properties.Resources.Passphrase), Encoding.UTF8.GetBytes(Properties.Resources.Initphrase), 1258))
                    {
                        // Successive GetBytes calls continue one derived stream: the first 32
                        // bytes (256 / 8) form the key and the next 16 bytes (128 / 8) form the
                        // IV.
                        rijndaelManaged.Key = passwordBytes.GetBytes(rijndaelManaged.KeySize / 8);
                        rijndaelManaged.IV = passwordBytes.GetBytes(rijndaelManaged.BlockSize / 8);
                        using (CryptoStream cryptoStream = new CryptoStream(fileStream, rijndaelManaged.CreateEncryptor(), CryptoStreamMode.Write))
                        {
                            // The XML is compressed before it is encrypted. Disposing the streams
                            // from the inside out flushes the Deflate tail into the CryptoStream
                            // before the CryptoStream writes its final padded block.
                            using (DeflateStream deflateStream = new DeflateStream(cryptoStream, CompressionMode.Compress, false))
                            {
                                _xml.Serialize(deflateStream, family);
                            }
                        }
                    }
                }
            }
            // Packaging runs on a worker, so this method returns before the target file exists;
            // callers learn of completion through FileSaved.
            EngageWorker(SaveFileDoWork, SaveFileCompleted);
        }

        /// <summary>
        /// A copy of this family, relinked, sharing its file and family properties and author; a
        /// subset or a private save changes the copy and leaves the open family whole.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private DataCollection CopyForSave()
        {
            DataCollection family;
            using (MemoryStream stream = new MemoryStream())
            {
                // Serializing to XML and reading it back gives a deep copy. Position is reset so
                // that Deserialize reads from the start of the stream.
                _xml.Serialize(stream, this);
                stream.Position = 0;
                family = (DataCollection)_xml.Deserialize(stream);
            }
            RebuildRelationships(family.PeopleCollection);
            if (PeopleCollection.Current != null)
            {
                // Current is looked up again by Id so it points at the copy's person and not at
                // the original.
                family.PeopleCollection.Current = family.PeopleCollection.Find(PeopleCollection.Current.Id);
            }
            family.FileProperties = FileProperties;
            family.FamilyProperties = FamilyProperties;
            family.Author = Author;
            return family;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SaveFileDoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread and packs the temporary data folder into the target file
            // under the password stored before the save began.
            OPCUtility.CreatePackage(FullyQualifiedFileName, FoldersManager.Instance.TemporaryDataFolderPath, _password);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SaveFileCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _worker.Dispose();
            if (File.Exists(FullyQualifiedFileName))
            {
                try
                {
                    // The file is unlocked so that its creation and last-write times can be set
                    // from FileProperties, and then locked again. Any failure here is swallowed so
                    // that completion still runs.
                    LockHandler.UnlockFile(); File.SetCreationTime(FullyQualifiedFileName, FileProperties.CreationDate); File.SetLastWriteTime(FullyQualifiedFileName, FileProperties.LastSavedDate); LockHandler.LockFile(FullyQualifiedFileName);
                }
                catch { }
            }
            // All four collections are marked clean so that the open family reads as saved.
            PeopleCollection.IsDirty = false;
            SourceCollection.IsDirty = false;
            RepositoryCollection.IsDirty = false;
            TaskCollection.IsDirty = false;
            if (FileSaved != null)
            {
                FileSaved(null, null);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Save(string fullyQualifiedFileName, bool privacy)
        {
            // `_password` is not set here, so whatever an earlier call stored is used.
            FullyQualifiedFileName = fullyQualifiedFileName;
            SaveFamily(privacy);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Save(string fullyQualifiedFileName, bool privacy, SecureString password)
        {
            // A null password becomes an empty SecureString so that the packaging step always
            // receives an object.
            _password = password ?? new SecureString();
            FullyQualifiedFileName = fullyQualifiedFileName;
            SaveFamily(privacy);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SaveDirect(string fullyQualifiedFileName, bool privacy, SecureString password)
        {
            _password = password ?? new SecureString();
            FullyQualifiedFileName = fullyQualifiedFileName;
            DataCollection family = CopyForSave();
            Person current = family.PeopleCollection.Current;
            PeopleCollection peopleToKeep = new PeopleCollection();
            PeopleCollection peopleToRemove = new PeopleCollection();
            // Keeps the current person plus parents, siblings, spouses and children; everyone else
            // in the copy is removed.
            peopleToKeep.Add(current);
            peopleToKeep.AddRange(current.Parents);
            peopleToKeep.AddRange(current.Siblings);
            peopleToKeep.AddRange(current.Spouses);
            peopleToKeep.AddRange(current.Children);
            peopleToRemove.AddRange(family.PeopleCollection.Where(c => !peopleToKeep.Contains(c)));
            foreach (Person person1 in peopleToRemove)
            {
                foreach (Relationship relationship in person1.Relationships)
                {
                    // For each link from a removed person, the matching back-link on the other
                    // person is dropped, so no kept person refers to someone missing. Only the
                    // first match is removed, and the break stops the enumeration before the
                    // changed list is read again. For example, removing a grandparent drops the
                    // kept parent's link to that grandparent.
                    foreach (Relationship reverseRelationship in relationship.RelationTo.Relationships.Where(r => r.RelationTo == person1))
                    {
                        relationship.RelationTo.Relationships.Remove(reverseRelationship);
                        break;
                    }
                }
                family.PeopleCollection.Remove(person1);
            }
            // The trimmed copy goes through the same write path, with privacy applied to the copy
            // only.
            SaveFamily(privacy, family);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SaveCurrent(string fullyQualifiedFileName, bool privacy, SecureString password)
        {
            _password = password ?? new SecureString();
            FullyQualifiedFileName = fullyQualifiedFileName;
            DataCollection family = CopyForSave();
            Person current = family.PeopleCollection.Current;
            PeopleCollection peopleToKeep = new PeopleCollection();
            PeopleCollection peopleToRemove = new PeopleCollection();
            // Only the current person is kept, so the loop below strips every one of that person's
            // links to others as each related person is removed.
            peopleToKeep.Add(current);
            peopleToRemove.AddRange(family.PeopleCollection.Where(c => !peopleToKeep.Contains(c)));
            foreach (Person person1 in peopleToRemove)
            {
                foreach (Relationship relationship in person1.Relationships)
                {
                    foreach (Relationship reverseRelationship in relationship.RelationTo.Relationships.Where(r => r.RelationTo == person1))
                    {
                        relationship.RelationTo.Relationships.Remove(reverseRelationship);
                        break;
                    }
                }

                family.PeopleCollection.Remove(person1);
            }
            // The saved file holds one person with no relationships; the open family is untouched
            // because only the copy was changed.
            SaveFamily(privacy, family);
        }
    }
}
