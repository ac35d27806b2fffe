/*
 * Reads a GEDCOM file into a new DataCollection and saves the result as two files in the temporary
 * data folder. Import drives the whole run. ProcessRecords walks the file one level-0 record at a
 * time and hands each record to a reader chosen by its tag. After reading, Import links families
 * and notes, sets up each person, then writes the collection twice: once compressed and encrypted,
 * once as plain XML. All parse state is held in static fields that the readers share, above all
 * the current line in gedline and the flags nextRecord and readNewLine.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

namespace Telvozo.MyFamilyTree
{
	public partial class GedcomImport
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Import(DataCollection family1, string gedcomFilePath, Encoding encodingOption)
		{
			try
			{
				// The records are read into this new collection, not into family1.
				DataCollection family = new DataCollection();
				// The header and submitter records fill these, as ResetDataCollection leaves them.
				family.FileProperties = new FileProperties();
				family.FamilyProperties = new FamilyProperties();
				family.Author = new Author();
				gedcomFile = gedcomFilePath;
				StartImportLog(gedcomFilePath);
				encodingOption = GetFileEncoding(gedcomFilePath, encodingOption);
				using (GedcomImport.tr = new StreamReader(gedcomFilePath, encodingOption, true))
				{
					this.ProcessRecords(family);
					GedcomImport.tr.Close();
				}
				// Families and notes are linked only after the whole file has been read, so a
				// record can refer to one that appears later in the file.
				ConnectFamilyRecords(family);
				ConnectNoteRecords(family);
				family.PeopleCollection.NotifyCollectionChangedReset();
				family.PeopleCollection.RebuildTrees();
				GedcomDateHelper.CheckLiving(family.PeopleCollection);
				foreach (Person person in family.PeopleCollection)
				{
					// A person who has photos but no primary image gets their first photo as the
					// avatar.
					if (person.HasPhoto)
					{
						if (!person.HasPrimaryImage)
						{
							person.Photos[0].IsAvatar = true;
						}
					}
					person.Facts.RebuildLookup();
					person.Relationships.RebuildLookup();
				}
				// Each collection's Current is set to its first item, and only when the collection
				// is not empty.
				if (family.PeopleCollection.Count > 0)
				{
					family.PeopleCollection.Current = family.PeopleCollection[0];
				}
				if (family.SourceCollection.Count > 0)
				{
					family.SourceCollection.Current = family.SourceCollection[0];
				}
				if (family.RepositoryCollection.Count > 0)
				{
					family.RepositoryCollection.Current = family.RepositoryCollection[0];
				}
				// The log is closed before saving, so errors from serializing or writing files
				// reach Logger only.
				CloseImportLog();
				XmlSerializer serializer = new XmlSerializer(typeof(DataCollection));
				Directory.CreateDirectory(FoldersManager.Instance.TemporaryDataFolderPath);
				using (FileStream fs = new FileStream(Path.Combine(FoldersManager.Instance.TemporaryDataFolderPath, "data.bin"), FileMode.Create, FileAccess.Write))
				{
					RijndaelManaged rijndaelManaged = new RijndaelManaged();
					rijndaelManaged.KeySize = 256;
					rijndaelManaged.BlockSize = 128;
					using (rijndaelManaged)
					{
						// Key and IV both come from this one derived-byte stream: the first 32
						// bytes (256/8) become the key and the next 16 bytes (128/8) become the
						// IV. Swapping the two calls below would change both values.
						Rfc2898DeriveBytes rfc2898DeriveBytes = new Rfc2898DeriveBytes(Encoding.UTF8.GetBytes("<encryption-password>"), Encoding.UTF8.GetBytes("<encryption-salt>"), 1258);
						using (rfc2898DeriveBytes)
						{
							rijndaelManaged.Key = rfc2898DeriveBytes.GetBytes(rijndaelManaged.KeySize / 8);
							rijndaelManaged.IV = rfc2898DeriveBytes.GetBytes(rijndaelManaged.BlockSize / 8);
							using (CryptoStream cryptoStream = new CryptoStream(fs, rijndaelManaged.CreateEncryptor(), CryptoStreamMode.Write))
							{
								// Deflate sits inside the CryptoStream, so data is compressed
								// before it is encrypted. Disposing the inner streams first
								// flushes the last compressed bytes and the final cipher block.
								using (DeflateStream stream = new DeflateStream(cryptoStream, CompressionMode.Compress))
								{
									serializer.Serialize(stream, family);
								}
							}
						}
					}
				}
				// DataCollection.LoadGedcomComplete opens the imported family from the plain data
				// file MyFamilyTree.xml in the temporary folder.
				using (FileStream xmlStream = new FileStream(Path.Combine(FoldersManager.Instance.TemporaryDataFolderPath, "MyFamilyTree.xml"), FileMode.Create, FileAccess.Write))
				{
					serializer.Serialize(xmlStream, family);
				}
				// Reset runs only when every step before it succeeded. On any exception the error
				// is logged and false is returned instead.
				Reset();
			}
			catch (Exception exception)
			{
				Logger.LogException(exception);
				return false;
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ProcessRecords(DataCollection family)
		{
			// Reads the first line, if there is one, so the switch below always sees a current
			// line.
			GedcomImport.gedline = new GedcomLine();
			bool foundRecord = true;
			if (GedcomImport.CanSeek())
			{
				GedcomImport.GetNextLine();
			}
			while (foundRecord)
			{
				if (!GedcomImport.CanSeek())
				{
					foundRecord = false;
				}
				else
				{
					// nextRecord is cleared before each record; ReadHeaderRecord's loop stops once
					// it is set.
					GedcomImport.nextRecord = false;
					// A line whose level is not zero here lies outside any known record, so it is
					// logged and skipped.
					if (GedcomImport.gedline.Level != 0)
					{
						GedcomImport.LogUnsupportedLine();
						GedcomImport.GetNextLine();
					}
					else
					{
						switch (GedcomImport.gedline.Tag)
						{
							case "INDI":
								ReadIndividualRecord(family);
								break;
							case "FAM":
								ReadFamilyRecord(family);
								break;
							case "SOUR":
								ReadSourceRecord(family);
								break;
							case "HEAD":
								GedcomImport.ReadHeaderRecord(family);
								break;
							case "NOTE":
								ReadNoteRecord();
								break;
							case "OBJE":
								ReadMultimediaRecord(family);
								break;
							case "REPO":
								ReadRepositoryRecord(family);
								break;
							case "SUBM":
								ReadSubmitterRecord(family);
								break;
							case "SUBN":
								ReadSubmissionRecord(family);
								break;
							default:
								GedcomImport.LogUnsupportedLine();
								GedcomImport.GetNextLine();
								break;
						}
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void ReadHeaderRecord(DataCollection family)
		{
			// This is the HEAD line's level (0 in a normal file). The loop ends at the first line
			// at that level or lower, and leaves that line current for ProcessRecords.
			int level = GedcomImport.gedline.Level;
			while (GedcomImport.CanSeek() && !GedcomImport.nextRecord)
			{
				GedcomImport.GetNextLine();
				if (GedcomImport.gedline.Level <= level)
				{
					return;
				}
				if (GedcomImport.gedline.Level == 1)
				{
					switch (GedcomImport.gedline.Tag)
					{
						case "NOTE":
							if (string.IsNullOrEmpty(family.FamilyProperties.Description))
							{
								family.FamilyProperties.Description = family.FamilyProperties.Description + GedcomImport.ImportNote();
							}
							else
							{
								GedcomImport.LogMessage("Failed to process log record.");
								family.FamilyProperties.Description = family.FamilyProperties.Description + "" + GedcomImport.ImportNote();
							}
							break;
						case "COPR":
							family.FamilyProperties.Copyright = GedcomImport.ImportNote();
							break;
						case "DATE":
						{
							// Example: "1 DATE 1 JAN 2000" followed by "2 TIME 12:30:00" gives a
							// creation date of midnight plus 12 hours 30 minutes. The TIME line's
							// level is not checked.
							CustomDate date = GedcomTypeHelper.GetDate(GedcomImport.gedline.Data);
							DateTime? startDate = date.StartDate;
							if (startDate.HasValue)
							{
								family.FileProperties.CreationDate = date.StartDate.Value;
							}
							GedcomImport.GetNextLine();
							if (GedcomImport.gedline.Tag == "TIME")
							{
								TimeSpan time;
								if (TimeSpan.TryParse(GedcomImport.gedline.Data, out time))
								{
									DateTime creationDate = family.FileProperties.CreationDate;
									family.FileProperties.CreationDate = creationDate.Add(time);
								}
							}
							else
							{
								// The line just read is not TIME, so readNewLine is cleared
								// instead of consuming that line here.
								GedcomImport.readNewLine = false;
							}
							break;
						}
						case "SUBM":
							GedcomImport._submitterId = GedcomImport.gedline.Data;
							break;
						// These header tags are read past without logging. Level-1 tags not listed
						// anywhere in this switch are also passed over, but silently.
						case "DEST":
						case "FILE":
						case "GEDC":
						case "GED":
						case "LANG":
							break;
						case "NAME":
							GedcomImport.ImportHeaderSource(family);
							break;
						case "PLAC":
						case "PLACEFORMAT":
						case "TIME":
							GedcomImport.LogUnsupportedLine();
							break;
					}
				}
				else if (GedcomImport.gedline.Tag != "_CAT")
				{
					// Lines below level 1 are logged as unsupported, except _CAT lines.
					GedcomImport.LogUnsupportedLine();
				}
			}
		}

		/// <summary>
		/// These fields are static, so every GedcomImport instance shares one reader, one current
		/// line and one set of maps.
		/// </summary>
		private static TextReader tr;

		private static TextWriter tw;

		private static Dictionary<string, string> personIdMap;

		private static Dictionary<string, string> sourceIdMap;

		private static Dictionary<string, string> familyIdMap;

		private static Dictionary<string, string> noteIdMap;

		private static Dictionary<string, string> repositoryIdMap;

		private static Dictionary<string, string> objectIdMap;

		private static Dictionary<string, string> adopFamMap;

		private static Dictionary<string, string> adopPediMap;

		/// <summary>
		/// Set from the header's SUBM line.
		/// </summary>
		private static string _submitterId;

		private static List<GedcomImport.Fam> families;

		/// <summary>
		/// The line most recently read by GetNextLine, which every reader inspects.
		/// </summary>
		private static GedcomLine gedline;

		private static long lineNumber;

		private static bool readNewLine;

		private static string gedcomFile;

		private static bool nextRecord;

		private static bool log;
	}
}
