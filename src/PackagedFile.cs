using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using Telvozo.MyFamilyTree.Localization;

namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// A file stored in the tree's data folder, with its properties saved in a separate xml file.
	/// </summary>
	[Serializable()]
	public class PackagedFile : NotifyPropertyChangedBase
	{
		/// <summary>
		/// Files are compared 8 bytes at a time, one long per read.
		/// </summary>
		private const int BytesToRead = sizeof(long);
		private string _relativePath;
		private string _title;
		private string _place;
		private string _description;
		private double? _rating;
		private DateTime _dateTaken;
		private string _thumbnailRelativePath;
		private PackagedFileProperties _properties;

		[SuppressMessage("Microsoft.Usage", "CA2235:MarkAllNonSerializableFieldsSerializable",
			Justification = "Tags is serialized in a separate file")]
		private ObservableCollection<string> _tags = new ObservableCollection<string>();

		/// <summary>
		/// Relative path to file from FoldersManager.Instance.TemporaryDataFolderPath.
		/// </summary>
		public string RelativePath
		{
			get
			{
				return _relativePath;
			}
			set
			{
				if (_relativePath != value)
				{
					_relativePath = value;
					OnPropertyChanged(Localization.Strings.PFRelativePathProperty);
				}
			}
		}

		/// <summary>
		/// The filename part of the RelativePath. Not loaded from the serialized .xml data.
		/// </summary>
		public string FileName
		{
			get
			{
				return Path.GetFileName(_relativePath);
			}
		}

		/// <summary>
		/// Full path to file on disk. Not loaded from the serialized .xml data.
		/// </summary>
		[XmlIgnore()]
		public string FullyQualifiedPath
		{
			get
			{
				return Path.Combine(FoldersManager.Instance.TemporaryDataFolderPath, _relativePath);
			}
		}

		/// <summary>
		/// The known size of the file, without loading it.
		/// </summary>
		[XmlIgnore()]
		public string Size
		{
			get
			{
				return FoldersManager.GetFileSize(FullyQualifiedPath);
			}
		}

		#region properties saved in the properties file
		[XmlIgnore()]
		public string Description
		{
			get
			{
				return Properties.Description;
			}
			set
			{
				// The setter compares against the backing field, which LoadProperties refreshes,
				// while the getter returns the value stored on disk.
				if (_description != value)
				{
					_description = value;
					// Saving happens before the change notification, so listeners that read the
					// getter see the new value.
					SaveProperties();
					OnPropertyChanged(Localization.Strings.PFDescriptionProperty);
				}
			}
		}

		[XmlIgnore()]
		public string Title
		{
			get
			{
				return Properties.Title;
			}
			set
			{
				if (_title != value)
				{
					_title = value;
					SaveProperties();
					OnPropertyChanged(Localization.Strings.PFTitleProperty);
				}
			}
		}

		[XmlIgnore()]
		public string Place
		{
			get
			{
				return Properties.Place;
			}
			set
			{
				if (_place != value)
				{
					_place = value;
					SaveProperties();
					OnPropertyChanged(Localization.Strings.PFPlaceProperty);
				}
			}
		}

		[XmlIgnore()]
		public double? Rating
		{
			get
			{
				return Properties.Rating;
			}
			set
			{
				double? rat = _rating;
				// Both parts are needed so that null and 0 count as different, since
				// GetValueOrDefault maps null to 0.
				if (rat.GetValueOrDefault()!=value.GetValueOrDefault() || rat.HasValue!=value.HasValue)
				{
					_rating = value;
					SaveProperties();
					OnPropertyChanged(Localization.Strings.PFRatingProperty);
				}
			}
		}

		[XmlIgnore()]
		public DateTime DateTaken
		{
			get
			{
				return Properties.DateTaken;
			}
			set
			{
				if (_dateTaken != value)
				{
					_dateTaken = value;
					SaveProperties();
					OnPropertyChanged(Localization.Strings.PFDateTakenProperty);
				}
			}
		}

		/// <summary>Relative file path to thumbnail.</summary>
		[SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "object",
			Justification = "Refactor Later")]
		[XmlIgnore()]
		public string ThumbnailRelativePath
		{
			get
			{
				return Properties.ThumbnailRelativePath;
			}
			set
			{
				if (_thumbnailRelativePath != value)
				{
					_thumbnailRelativePath = value;
					SaveProperties();
					OnPropertyChanged(Localization.Strings.PFThumbnailRelativePathProperty);
				}
			}
		}

		/// <summary>Full path to thumbnail.</summary>
		[XmlIgnore()]
		public string ThumbnailFullyQualifiedPath
		{
			get
			{
				if (string.IsNullOrEmpty(this.Properties.ThumbnailRelativePath))
				{
					return null;
				}
				else
				{
					return Path.Combine(FoldersManager.Instance.TemporaryDataFolderPath, this.Properties.ThumbnailRelativePath);
				}
			}
		}
		#endregion

		/// <summary>
		/// Tags of the file, each naming a person in the tree.
		/// </summary>
		[XmlIgnore()]
		public ObservableCollection<string> Tags
		{
			get
			{
				return this._tags;
			}
			set
			{
				this._tags = value;
			}
		}

		/// <summary>
		/// Contains all the information that is saved on disk.
		/// </summary>
		[XmlIgnore()]
		public PackagedFileProperties Properties
		{
			get
			{
				// Every read re-deserializes the xml file when it exists. Each property getter
				// below therefore reads the disk.
				this.LoadProperties();
				return _properties;
			}
		}

		/// <summary>
		/// Returns FullyQualifiedPath.
		/// </summary>
		/// <returns>FullyQualifiedPath</returns>
		public override string ToString()
		{
			return FullyQualifiedPath;
		}

		/// <summary>
		/// Copies an image file to the MyFamilyTree data folder.
		/// Updates relative path.
		/// </summary>
		/// <param name="fileName">Full path of file to copy.</param>
		/// <param name="folderName">Relative subfolder where to store and reference the copy. folderName denotes a subfolder of tmpData, when folderName == "" then store and reference in tmpData directly.</param>
		/// <exception cref="UnauthorizedAccessException">Attempted to create a folder in read-only TemporaryDataFolderPath</exception>
		internal void Copy(string fileName, string folderName)
		{
			FileInfo fileInfo = new FileInfo(fileName);
			string safeFileName = FoldersManager.GetSafeFileName(fileInfo.Name);

			string tmpDataPath = FoldersManager.Instance.TemporaryDataFolderPath;
			string targetPath = Path.Combine(tmpDataPath, folderName);
			string filePath = Path.Combine(targetPath, safeFileName);
			string storeName = Path.Combine(folderName, safeFileName);
			// The data folder is created before the subfolder. When folderName is empty,
			// targetPath is the data folder itself.
			Directory.CreateDirectory(tmpDataPath);
			Directory.CreateDirectory(targetPath);
			try
			{
				string nameWithoutExtension = Path.GetFileNameWithoutExtension(filePath);
				string extension = Path.GetExtension(filePath);
				bool doCopy = true;
				if (File.Exists(filePath))
				{
					// keep the existing file in tmpData folder if it has the same contents
					doCopy = false;
					// With identical contents the existing file is reused, and storeName keeps the
					// unnumbered name.
					if (!FilesAreEqual(fileInfo, new FileInfo(filePath)))
					{
						// find an unused numbered filename for the new file
						doCopy = true;
						int count = 1;
						while (File.Exists(filePath))
						{
							// Tries "photo.001.jpg", then "photo.002.jpg", and so on, stopping at
							// the first name not on disk. The number keeps at least three digits
							// and uses invariant culture.
							string numberedName = string.Format(CultureInfo.InvariantCulture, @"{0}.{1:000}{2}", nameWithoutExtension, count, extension);
							storeName = Path.Combine(folderName, numberedName);
							filePath = Path.Combine(targetPath, numberedName);
							++count;
						}
					}
				}
				if (doCopy)
				{
					// Overwrite is allowed, but filePath is either the reused name (copy skipped)
					// or a name just checked to be free.
					fileInfo.CopyTo(filePath, true);
					File.SetAttributes(filePath, FileAttributes.Normal); // clear a copied ReadOnly flag
				}
			}
			catch (Exception ex)
			{
				// log the exception but don't bother the user about it
				Logger.LogException(ex);
			}
			// Set even when the copy threw, because the exception is only logged. The path can
			// then point at a file that was never written.
			RelativePath = storeName;

			// Also writes a default properties file if none exists yet for this path.
			this.LoadProperties();
		}

		/// <summary>
		/// Loads the persistent properties of the file from separate xml file.
		/// </summary>
		/// <exception cref="IOException">Could not read properties file. Should never happen anyway.</exception>
		/// <exception cref="InvalidOperationException">Error during deserialize. Probably contents of properties file serializable or typed inconsistently.</exception>
		public void LoadProperties()
		{
			// Without a path there is no properties file to read, and _properties stays as it was.
			if (string.IsNullOrEmpty(this.RelativePath))
			{
				return;
			}

			string fileSpecPath = this.FullyQualifiedPath + Strings.FilePersistedPropertiesSuffix;
			if (File.Exists(fileSpecPath))
			{
				XmlSerializer deserializer = new XmlSerializer(typeof(PackagedFileProperties));
				using (StreamReader reader = new StreamReader(fileSpecPath, Encoding.UTF8))
				{
					_properties = (PackagedFileProperties)deserializer.Deserialize(reader);
				}

				// copy non-public information to member data for faster access
				this._title = _properties.Title;
				this._description = _properties.Description;
				this._thumbnailRelativePath = _properties.ThumbnailRelativePath;
				this._place = _properties.Place;
				// An unset date on disk (DateTime.MinValue) becomes the current time in memory
				// only.
				this._dateTaken = _properties.DateTaken.Equals(DateTime.MinValue) ? DateTime.Now : _properties.DateTaken;
				this._rating = _properties.Rating;

				// keep only the tags of people in the tree
				this.Tags.Clear();
				foreach (string tag in this._properties.Tags)
				{
					// When the tree has no people yet, every tag is kept, so tags are not lost
					// before the people are loaded.
					if (Data.Instance.People.Count != 0)
					{
						if (Data.Instance.People.Find(tag) == null)
						{
							continue; // forget about these persistent but unused tags
						}
					}
					this.Tags.Add(tag);
				}
			}
			else
			{
				this._properties = new PackagedFileProperties();
				// With no properties file, the date taken defaults to the file's creation time.
				this._dateTaken = File.GetCreationTime(this.FullyQualifiedPath);

				// add missing properties file
				this.SaveProperties();
			}
		}

		/// <summary>
		/// Saves the persistent properties of the file into a separate xml file.
		/// </summary>
		public void SaveProperties()
		{
			// Without a path there is no location for the properties file, so nothing is written.
			if (string.IsNullOrEmpty(RelativePath))
			{
				return;
			}

			PackagedFileProperties newProperties;
			newProperties = new PackagedFileProperties();
			newProperties.Title = this._title;
			newProperties.Place = this._place;
			newProperties.DateTaken = this._dateTaken;
			newProperties.Description = this._description;
			newProperties.Rating = this._rating;
			newProperties.ThumbnailRelativePath = this._thumbnailRelativePath;

			// The same person filter as LoadProperties, so a save also drops tags for people no
			// longer in the tree.
			foreach (string tag in this.Tags)
			{
				if (Data.Instance.People.Count != 0)
				{
					if (Data.Instance.People.Find(tag) == null)
					{
						continue; // forget about these persistent but unused tags
					}
				}
				newProperties.Tags.Add(tag);
			}

			string fileSpecPath = this.FullyQualifiedPath + Strings.FilePersistedPropertiesSuffix;

			XmlSerializer xs = new XmlSerializer(typeof(PackagedFileProperties));
			// Write failures are ignored, and the setters still raise their change notifications.
			try
			{
				using (StreamWriter wr = new StreamWriter(fileSpecPath, false, Encoding.UTF8))
				{
					xs.Serialize(wr, newProperties);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Delete the files referenced by this object.
		/// </summary>
		public void Delete()
		{
			FoldersManager.TryDeleteFile(this.FullyQualifiedPath);
			// The thumbnail path is the file path with its extension replaced by
			// Strings.ThumbnailPrefix. A missing file is handled by TryDeleteFile.
			FoldersManager.TryDeleteFile(Path.ChangeExtension(this.FullyQualifiedPath, Strings.ThumbnailPrefix));
		}

		/// <summary>
		/// Helper to check if a file needs to be copied.
		/// </summary>
		/// <param name="first">"New" file info</param>
		/// <param name="second">Pre-existing file info</param>
		/// <returns>True iff the two files are equal in length and contents.</returns>
		/// <exception cref="IOException">Could not open one of the files</exception>
		private static bool FilesAreEqual(FileInfo first, FileInfo second)
		{
			int bytesToRead;

			// Files of different length are never equal, so neither is opened.
			if (first.Length == second.Length)
			{
				// Number of 8-byte chunks, rounded up. For example, two 20-byte files give
				// Math.Ceiling(2.5) = 3 reads, and the last read fills only 4 bytes. Both files
				// have the same length, so both buffers keep the same leftover tail from the
				// previous matching chunk.
				bytesToRead = (int)Math.Ceiling(first.Length / (double)BytesToRead);
			}
			else
			{
				return false;
			}
			using (FileStream bigGuyStream = first.OpenRead())
			using (FileStream littleGuyStream = second.OpenRead())
			{
				byte[] firstFileBytes = new byte[BytesToRead];
				byte[] secondFileBytes = new byte[BytesToRead];

				for (int i = 0; i < bytesToRead; i++)
				{
					bigGuyStream.Read(firstFileBytes, 0, BytesToRead);
					littleGuyStream.Read(secondFileBytes, 0, BytesToRead);

					// Each chunk is compared as one Int64, so 8 bytes are checked per comparison.
					if (BitConverter.ToInt64(firstFileBytes, 0) != BitConverter.ToInt64(secondFileBytes, 0))
					{
						return false;
					}
				}
			}

			return true;
		}
	}
}
