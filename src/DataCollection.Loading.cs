/*
 * Loads a saved family into this DataCollection in two stages. LoadFamily resets the collection,
 * caches the file name and password, and hands ExtractFileDoWork and ExtractFileCompleted to
 * EngageWorker, so the package is unpacked into _tempFolder before the completion handler reads
 * it. The completion handler deserializes a second DataCollection from either an encrypted,
 * deflated data file or the plain MyFamilyTree.xml and checks its version. It then copies that
 * instance's properties and collections into this one, relinks relationships by id and rebuilds
 * the trees. Files identified as FamilyShow data, including .ged files, go to FamilyShowImport,
 * while LoadGedcomComplete repeats the copy steps for data found in the temporary folders; the
 * failure paths end in LoadFailed.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using System.Reflection;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Telvozo.ErrorReporting;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;
using System.Windows;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.IO.Compression;
using Microsoft.WindowsAPICodePack.Sensors;

namespace Telvozo.MyFamilyTree
{
	using MessageBox = WPFMessageBox.WPFMessageBox;
	public partial class DataCollection : NotifyPropertyChangedBase, IDisposable
	{
		/// <summary>
		/// Collects current spouses first and previous spouses second, skipping anyone already
		/// gathered.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static PeopleCollection GetSpouses(Person child)
		{
			var spouses = new PeopleCollection();
			spouses.AddRange(child.Spouses.Where(s => !spouses.Contains(s)));
			// Runs after the current spouses are already in, so a previous spouse who is also a
			// current spouse is skipped; for example Spouses {A} and PreviousSpouses {A, B} give
			// {A, B}.
			spouses.AddRange(child.PreviousSpouses.Where(s => !spouses.Contains(s)));
			return spouses;
		}

        /// <summary>
        /// The collection is always reset first; a null or empty file name then leaves it empty,
        /// with no worker started.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadFamily(string fileName, SecureString password)
		{
			// Clear the old collection first
			ResetDataCollection();

			// Cache the file variables
			if (password != null)
			{
				// The caller's SecureString is kept by reference, so it must stay undisposed until
				// ExtractFileDoWork has used it.
				_password = password;
			}
			else
			{
				// A null password empties the cached SecureString, so a password cached for an
				// earlier file is not passed to the extraction.
				_password.Clear();
			}
			// Both worker handlers read _fn and _password, so these fields are set before the
			// worker is engaged.
			_fn = fileName;

			if (!string.IsNullOrEmpty(_fn))
			{
				// ExtractFileDoWork unpacks the package, and ExtractFileCompleted then reads
				// whatever the extraction left in _tempFolder.
				EngageWorker(new DoWorkEventHandler(ExtractFileDoWork), new RunWorkerCompletedEventHandler(ExtractFileCompleted));
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExtractFileDoWork(object sender, DoWorkEventArgs e)
        {
            // Extract the package
            if (_fn.FileHasExtension("." + AllConstants.ZipFileExtension) || _fn.FileHasExtension("." + AllConstants.FamilyXFileExtension) || _fn.FileHasExtension("." + AllConstants.FamilyFileExtension))
            {
                // Only the zip, FamilyX and Family extensions are unpacked; any other name, such
                // as .ged, leaves _tempFolder as it is for the completion step to handle.
                OPCUtility.ExtractPackage(_fn, _tempFolder, _password);
            }
        }

        /// <summary>
        /// Runs after extraction and does nothing at all once Alert.UnhandledExceptionReported is
        /// set, so in that case neither a load nor LoadFailed happens.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExtractFileCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Load the new family
            if (!Alert.UnhandledExceptionReported)
            {
                try
                {
                    // Set when the data came from the plain XML or from an older version, and
                    // makes UpdateFileToLatestVersion run once the family is fully in place.
                    bool updateFile = false;

                    UpdateProgress(_worker, MyFamilyTreeLocalization.Properties.Resources.DataCollection_OpeningFamily, 0);
                    if (_fn.FileHasExtension(".ged"))
                    {
                        // A .ged file was never extracted and is passed whole to FamilyShowImport,
                        // so this method does nothing more for it.
                        FamilyShowImport.LoadFamilyShowFile(_fn, _tempFolder, 2, this);
                        return;
                    }
                    else if (!Directory.Exists(_tempFolder) || (!File.Exists(Path.Combine(_tempFolder, "MyFamilyTree.xml")) && !File.Exists(Path.Combine(_tempFolder, "MyFamilyTree.xml.gzip"))))
                    {
                        // If no data file appears after extraction of a protected file, the likely
                        // cause is a wrong password, so that message is shown instead of the
                        // generic extraction error.
                        if (_fn.FileHasExtension("." + AllConstants.FamilyXFileExtension))
                        {
                            MessageBox.Show(MyFamilyTreeLocalization.Properties.Resources.DataCollection_IncorrectPassword, MyFamilyTreeLocalization.Properties.Resources.DataCollection_Password, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        else
                        {
                            MessageBox.Show(MyFamilyTreeLocalization.Properties.Resources.DataCollection_FileCouldNotBeExtracted, MyFamilyTreeLocalization.Properties.Resources.Dialogs_Error, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        // Clears the file name and Loaded flag, releases the lock and raises
                        // FileLoaded after the message.
                        LoadFailed();
                        return;
                    }
                    var loadedDataCollection = new DataCollection();
                    // When the encrypted data file exists in the temporary data folder, it takes
                    // precedence over the plain XML in _tempFolder.
                    if (File.Exists(Path.Combine(FoldersManager.Instance.TemporaryDataFolderPath, Resources.F("PcczqkPh8sfTHMEC8d"))))
                    {
                        using (FileStream fs = new FileStream(Path.Combine(FoldersManager.Instance.TemporaryDataFolderPath, Resources.F("PcczqkPh8sfTHMEC8d")), FileMode.Open, FileAccess.Read))
                        using (RijndaelManaged rijndael = new RijndaelManaged() { KeySize = 256, BlockSize = 128 })
                        using (Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(Encryption.AppKey, Encryption.Salt, 1258))
                        {
                            // Key and IV come from one Rfc2898DeriveBytes stream: the first 32
                            // bytes (256 / 8) form the key and the next 16 bytes (128 / 8) the IV,
                            // so these two calls must stay in this order.
                            rijndael.Key = key.GetBytes(rijndael.KeySize / 8);
                            rijndael.IV = key.GetBytes(rijndael.BlockSize / 8);
                            // Bytes are decrypted first and inflated second, so the file must hold
                            // deflated XML encrypted with AES-256.
                            using (CryptoStream cs = new CryptoStream(fs, rijndael.CreateDecryptor(), CryptoStreamMode.Read))
                            using (DeflateStream ds = new DeflateStream(cs, CompressionMode.Decompress))
                            {
                                loadedDataCollection = (DataCollection)_xml.Deserialize(ds);
                            }
                        }
                    }
                    else
                    {
                        using (Stream ds = new FileStream(Path.Combine(_tempFolder, Resources.F("MyFamilyTree.xml")), FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            loadedDataCollection = (DataCollection)_xml.Deserialize(ds);
                        }
                        // Data read from the plain XML is always passed to
                        // UpdateFileToLatestVersion later.
                        updateFile = true;
                    }

                    // Make sure the loaded file is a MyFamilyTree file and not a FamilyShow one
                    if (loadedDataCollection.FileProperties == null || loadedDataCollection.FileProperties.SoftwareName == Resources.F("XlyjbM8Gx39X8oPQ1E"))
                    {
                        // A missing FileProperties, or a SoftwareName equal to the resource
                        // string, sends the already extracted data to FamilyShowImport instead of
                        // copying it here.
                        FamilyShowImport.LoadFamilyShowFile(_fn, _tempFolder, 3, this);
                        return;
                    }

                    // Copy all ancillary information
                    this.FileProperties = loadedDataCollection.FileProperties;
                    this.FamilyProperties = loadedDataCollection.FamilyProperties;
                    this.Author = loadedDataCollection.Author;
                    this.FullyQualifiedFileName = _fn;
                    this.FamilyId = loadedDataCollection.FamilyId;
                    // These dates come from the file on disk and overwrite the ones deserialized
                    // with FileProperties.
                    this.FileProperties.CreationDate = FileExtensions.GetFileCreationTime(this.FullyQualifiedFileName);
                    this.FileProperties.LastSavedDate = FileExtensions.GetFileLastWriteTime(this.FullyQualifiedFileName);

                    // Check compatibility
                    double loadedVersion = loadedDataCollection.FileProperties.Version.To<double>();
                    double currentVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString().Replace(".", string.Empty).To<double>();
                    // An empty or lower version shows the old-version message but still loads and
                    // marks the file for update; a higher version stops the load.
                    if (string.IsNullOrEmpty(this.FileProperties.Version) || loadedVersion < currentVersion)
                    {
                        MessageBox.Show(MyFamilyTreeLocalization.Properties.Resources.DataCollection_OldVersionCompatibilityMessage, MyFamilyTreeLocalization.Properties.Resources.DataCollection_Compatibility, MessageBoxButton.OK);
                        updateFile = true;
                    }
                    else if (loadedVersion > currentVersion)
                    {
                        // Disable older version from opening newer files
                        MessageBox.Show(MyFamilyTreeLocalization.Properties.Resources.DataCollection_NewVersionCompatibilityMessage, MyFamilyTreeLocalization.Properties.Resources.DataCollection_Compatibility, MessageBoxButton.OK);
                        LoadFailed();
                        return;
                    }

                    // People are copied and relinked before the other collections, so every
                    // RelationTo link is set before Current is chosen and RebuildTrees runs.
                    this.PeopleCollection.AddRangeWithoutUpdate(loadedDataCollection.PeopleCollection);

                    // Resolve relationships
                    RebuildRelationships(this.PeopleCollection);

                    // Copy over sources
                    this.SourceCollection.AddRangeWithoutUpdate(loadedDataCollection.SourceCollection);

                    // Copy over repositories
                    this.RepositoryCollection.AddRangeWithoutUpdate(loadedDataCollection.RepositoryCollection);

                    // Copy over tasks
                    this.TaskCollection.AddRangeWithoutUpdate(loadedDataCollection.TaskCollection);

                    this.PhotoCollection.AddRange(loadedDataCollection.PhotoCollection);
                    this.AttachmentCollection.AddRange(loadedDataCollection.AttachmentCollection);
                    this.AudioVideoCollection.AddRange(loadedDataCollection.AudioVideoCollection);

                    // Reset the currently viewed person
                    string currentPersonId = string.IsNullOrEmpty(this.FamilyProperties.HomePersonId) || Properties.Settings.Default.FocusTreeOnLastViewedPersonOnLoad ? this.FamilyProperties.CurrentPersonId : this.FamilyProperties.HomePersonId;
                    // CurrentPersonId is used when no home person is stored or the setting asks to
                    // focus on the last viewed person; otherwise HomePersonId is used. An empty
                    // HomePersonId therefore always selects CurrentPersonId.
                    this.PeopleCollection.Current = this.PeopleCollection.Find(currentPersonId);

                    // Rebuild trees properly
                    this.PeopleCollection.OnContentChanged();
                    this.PeopleCollection.RebuildTrees();

                    // Dirty flags are cleared only after all copying, so the items just loaded do
                    // not count as unsaved changes.
                    this.PeopleCollection.IsDirty = false;
                    this.SourceCollection.IsDirty = false;
                    this.RepositoryCollection.IsDirty = false;
                    this.TaskCollection.IsDirty = false;
                    this.FamilyProperties.OnContentChanged();
                    this.FileProperties.OnContentChanged();
                    this.Author.OnContentChanged();
                    if (updateFile)
                    {
                        // Receives the version number read from the file, and runs only after the
                        // whole family has been copied and rebuilt.
                        UpdateFileToLatestVersion(loadedVersion, this);
                    }
                    OnNewFamilyLoaded();
                    this.Loaded = true;
                    // FileLoaded is raised with null sender and args after Loaded has become true.
                    this.FileLoaded.Invoke(null, null);
                }
                catch (Exception ex)
                {
                    // Inform of error then fail
                    Logger.LogException(ex);
                    // Any exception from deserializing or copying is logged, reported with a
                    // generic message and turned into a failed load.
                    MessageBox.Show(MyFamilyTreeLocalization.Properties.Resources.UnknownLoadError, MyFamilyTreeLocalization.Properties.Resources.Dialogs_Error, MessageBoxButton.OK, MessageBoxImage.Error);
                    LoadFailed();
                }
            }
        }

        /// <summary>
        /// Finishes a load from the data in the temporary folders. Unlike ExtractFileCompleted, it
        /// sets no FullyQualifiedFileName, makes no version check, makes the first person current
        /// and does not raise FileLoaded itself. Nothing happens once an unhandled exception has
        /// been reported.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		internal void LoadGedcomComplete()
		{
            if (!Alert.UnhandledExceptionReported)
			{
				// The encrypted data file is read when present; otherwise the plain XML the import
				// writes, as in ExtractFileCompleted.
				if (Directory.Exists(_tempFolder) && File.Exists(Path.Combine(_tempFolder, "MyFamilyTree.xml")))
				{
                    var loadedDataCollection = new DataCollection();
                    if (File.Exists(Path.Combine(FoldersManager.Instance.TemporaryDataFolderPath, Resources.F("PcczqkPh8sfTHMEC8d"))))
                    {
                        using (FileStream fs = new FileStream(Path.Combine(FoldersManager.Instance.TemporaryDataFolderPath, Resources.F("PcczqkPh8sfTHMEC8d")), FileMode.Open, FileAccess.Read))
                        using (RijndaelManaged rijndael = new RijndaelManaged() { KeySize = 256, BlockSize = 128 })
                        using (Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(Encryption.AppKey, Encryption.Salt, 1258))
                        {
                            rijndael.Key = key.GetBytes(rijndael.KeySize / 8);
                            rijndael.IV = key.GetBytes(rijndael.BlockSize / 8);
                            using (CryptoStream cs = new CryptoStream(fs, rijndael.CreateDecryptor(), CryptoStreamMode.Read))
                            using (DeflateStream ds = new DeflateStream(cs, CompressionMode.Decompress))
                            {
                                loadedDataCollection = (DataCollection)_xml.Deserialize(ds);
                            }
                        }
                    }
                    else
                    {
                        using (Stream ds = new FileStream(Path.Combine(_tempFolder, Resources.F("MyFamilyTree.xml")), FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            loadedDataCollection = (DataCollection)_xml.Deserialize(ds);
                        }
                    }

                    // The import's data files leave the temporary folder, which Save packs whole.
                    FoldersManager.TryDeleteFile(Path.Combine(_tempFolder, "MyFamilyTree.xml"));
                    // The deletes come after deserialization, whose file streams the using blocks
                    // have already closed.
                    FoldersManager.TryDeleteFile(Path.Combine(FoldersManager.Instance.TemporaryDataFolderPath, "data.bin"));

                    this.FileProperties = loadedDataCollection.FileProperties;
					this.FamilyProperties = loadedDataCollection.FamilyProperties;
					this.Author = loadedDataCollection.Author;
					this.FamilyId = loadedDataCollection.FamilyId;

					// Copy over Individuals
					this.PeopleCollection.AddRangeWithoutUpdate(loadedDataCollection.PeopleCollection);

					this.RebuildRelationships(this.PeopleCollection);

					// Copy over sources
					this.SourceCollection.AddRangeWithoutUpdate(loadedDataCollection.SourceCollection);

					// Copy over repositories
					this.RepositoryCollection.AddRangeWithoutUpdate(loadedDataCollection.RepositoryCollection);

					// Copy over tasks
					this.TaskCollection.AddRangeWithoutUpdate(loadedDataCollection.TaskCollection);

					this.PhotoCollection.AddRange(loadedDataCollection.PhotoCollection);
					this.AttachmentCollection.AddRange(loadedDataCollection.AttachmentCollection);
					this.AudioVideoCollection.AddRange(loadedDataCollection.AudioVideoCollection);

					// No home or last-viewed person is consulted here; the first person in the
					// collection becomes current.
					this.PeopleCollection.Current = this.PeopleCollection[0];

					this.PeopleCollection.OnContentChanged();

					this.PeopleCollection.RebuildTrees();

					this.PeopleCollection.IsDirty = false;
					this.SourceCollection.IsDirty = false;
					this.RepositoryCollection.IsDirty = false;
					this.TaskCollection.IsDirty = false;

					this.FamilyProperties.OnContentChanged();
                    this.FileProperties.OnContentChanged();
                    this.Author.OnContentChanged();

					OnNewFamilyLoaded();

					this.Loaded = true;
				}
				else
				{
					// No data file found...?
					ShowFileCouldNotBeExtracted();
					LoadFailed();
				}
			}
		}

		// Kept apart so that LoadGedcomComplete names no WPF type and the import can be followed
		// without WPF.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void ShowFileCouldNotBeExtracted()
		{
			MessageBox.Show(MyFamilyTreeLocalization.Properties.Resources.DataCollection_FileCouldNotBeExtracted, MyFamilyTreeLocalization.Properties.Resources.Dialogs_Error, MessageBoxButton.OK, MessageBoxImage.Error);
		}

        /// <summary>
        /// Leaves the collection without a file name and marked as not loaded, and releases the
        /// file lock through LockHandler. FileLoaded subscribers are raised just as on success and
        /// can tell the two apart by Loaded, which is false here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadFailed()
		{
			this.FullyQualifiedFileName = String.Empty;
			this.Loaded = false;
			LockHandler.UnlockFile();
			if (FileLoaded != null)
			{
				this.FileLoaded.Invoke(null, null);
			}
		}
		#region "Events"
		/// <summary>
		/// Not serialized; backed by cda, set true at the end of a successful load and false by
		/// LoadFailed.
		/// </summary>
		[XmlIgnore]
		public bool Loaded
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return cda; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { cda = value; }
		}

		/// <summary>
		/// Subscribing through this event and assigning FileLoaded both work on the same delegate,
		/// ccy.
		/// </summary>
		private event EventHandler<EventArgs> _fileLoaded
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			add { ccy += value; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			remove { ccy -= value; }
		}

		/// <summary>
		/// Exposes ccy directly, so assigning this property replaces every existing subscriber
		/// rather than adding one; XmlIgnore keeps it out of the serialized file.
		/// </summary>
		[XmlIgnore]
		public EventHandler<EventArgs> FileLoaded
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return ccy; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { ccy = value; }
		}
		#endregion // Events

#pragma warning disable IDE1006 // Naming Styles
        /// <summary>
        /// Deserialized relationships carry only a PersonId. Each one is resolved against people
        /// and gets its RelationTo set, and a relationship whose id has no match is dropped. For
        /// example, a person with links to ids 5 and 9, where only 5 is loaded, keeps one
        /// relationship, pointing at person 5.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RebuildRelationships(PeopleCollection people)
        {
            #region Rebuild Relationships

            // This code will take all of the IDs that are loaded in and will "relink" all of the relationships (FamilyTree)

            foreach (Person person in people)
            {
                // Removal is deferred to this list because the standard .NET collections throw
                // when they are changed during their own foreach.
                RelationshipCollection invalidRelationships = new RelationshipCollection(); // Used to cache invalid relationships (where Person2 is no longer in the file)
                foreach (Relationship relationship in person.Relationships)
                {
                    Person person2 = people.Find(relationship.PersonId);

                    // If the person related doesn't exist, remove the relationship
                    if (person2 != null)
                    {
                        // Otherwise, create the relationship link
                        relationship.RelationTo = person2;
                    }
                    else
                    {
                        invalidRelationships.Add(relationship);
                    }
                }

                // Now remove all of the invalid relationships
                foreach (Relationship relationship in invalidRelationships)
                {
                    // After these removals the relationship lookup is rebuilt, so it holds only
                    // the resolved entries.
                    person.Relationships.Remove(relationship);
                }
                invalidRelationships.Clear();
                ((RelationshipCollection)person.Relationships).RebuildLookup();
            }

            #endregion
        }
    }
#pragma warning restore IDE1006 // Naming Styles
}
