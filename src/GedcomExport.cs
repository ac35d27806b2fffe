/*
 * Writes a family tree held in a DataCollection to a GEDCOM text file for version 5.5, 5.5.1 or
 * 5.6. Export stores its arguments in fields and opens the shared writer. It then runs the
 * Build*Index passes, which assign cross-reference ids and collect shared notes and multimedia
 * records. After that it runs the Write* passes in a fixed order from header to trailer. The
 * indexes must be complete before writing starts, because the write passes decide from them
 * whether a note or media file is written as a pointer or inline. All output lines go through
 * WriteLine, which cleans values and wraps them into CONT/CONC lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Input;
using System.Reflection;
using System.Windows;
using System.Text.RegularExpressions;

namespace Telvozo.MyFamilyTree
{
	#region GedcomExport class
public class GedcomExport
{
	readonly GedcomIdMap _personIdMap;
	readonly GedcomIdMap _sourceIdMap;
	readonly GedcomIdMap _repositoryIdMap;
	readonly GedcomIdMap _noteIdMap;
	readonly GedcomIdMap _multimediaIdMap;
	/// <summary>
	/// Filled by Create from the people collection. Its Values are scanned by family records,
	/// FAMC/FAMS links and adoption events.
	/// </summary>
	readonly GedcomFamilyMap _familyIdMap;
	/// <summary>
	/// These version fields are compared with == and &gt;, which System.Version evaluates by value.
	/// A caller passing new Version(5, 5, 0) matches none of them, because its Build component is 0
	/// rather than undefined, yet it is still greater than 5.5.
	/// </summary>
	readonly Version _gedcom55;
	readonly Version _gedcom551;
	readonly Version _gedcom56;
	/// <summary>
	/// Maps a note id to the note text. IndexNote fills it, WriteNoteRecords emits one top-level
	/// NOTE per entry, and ExportNote writes a pointer instead of the text when the text's id is
	/// present here.
	/// </summary>
	Dictionary<string, string> notes;
	/// <summary>
	/// Keyed by a media file's original full path. Only IndexMultimediaLink adds entries, and only
	/// for links that pass validation. ExportMultimediaLink looks up the same path to write an OBJE
	/// pointer.
	/// </summary>
	Dictionary<string, MultimediaLink> multimediaRecords;
	readonly Regex controlCharacters = new Regex(@"\p{Cc}", RegexOptions.IgnoreCase);
	/// <summary>
	/// Matches control characters other than CR, LF, form feed and vertical tab. CleanValue removes
	/// tabs and similar characters but keeps line breaks, which WriteLine later turns into CONT
	/// lines.
	/// </summary>
	readonly Regex controlCharactersExcludingTerminators = new Regex(@"[^\P{Cc}\r\n\f\v]", RegexOptions.IgnoreCase);
	TextWriter _writer;
	DataCollection _family;
	string _gedcomFilePath;
	string _exportGedcomFolderPath;
	/// <summary>
	/// When true, or when the version is 5.5, media is written inline under each person rather than
	/// as pointers to top-level OBJE records. Export sets it to false before any indexing.
	/// </summary>
	bool _embedMultimediaRecords = true;
	Version _gedcomVersion;
	bool _strict;
	string _encodingDescription;
	/// <summary>
	/// Strict-mode whitelist for 5.5, compared against the lowercased extension without its dot.
	/// For example, "Scan.JPG" gives "jpg", which passes here but fails the later-version list,
	/// which has "jpeg".
	/// </summary>
	readonly List<string> allowedMultimediaFormats55 = new List<string>
	{
		"bmp",
		"gif",
		"jpg",
		"ole",
		"pcx",
		"tif",
		"wav"
	};
	/// <summary>
	/// Strict-mode whitelist used for versions above 5.5.
	/// </summary>
	readonly List<string> allowedMultimediaFormats = new List<string>
	{
		"bmp",
		"gif",
		"jpeg",
		"ole",
		"pcx",
		"tga",
		"tiff"
	};

#region Methods	              
		#region Public methods
	public void Export(DataCollection family, string gedcomFilePath, string exportGedcomFolderPath, Version gedcomVersion, bool exportStrict, string encodingDescription)
	{
		Encoding encoding;

		// Maps the header character-set name to a .NET encoding. Any unrecognised name falls back
		// to UTF-8, but the name itself is still written unchanged to the CHAR header line.
		switch (encodingDescription)
		{
			case "UNICODE":
				encoding = Encoding.Unicode;
				break;
			case "UTF-8":
				encoding = Encoding.UTF8;
				break;
			case "ANSEL":
				encoding = new AnselEncoding();
				break;
			case "ASCII":
				encoding = Encoding.ASCII;
				break;
			default:
				encoding = Encoding.UTF8;
				break;
		}
		
		_family = family;
		_gedcomFilePath = gedcomFilePath;
		_exportGedcomFolderPath = exportGedcomFolderPath;
		_gedcomVersion = gedcomVersion;
		_strict = exportStrict;
		_encodingDescription = encodingDescription;
		// Forces pointer-style multimedia for 5.5.1 and 5.6, whatever the field's initial value.
		_embedMultimediaRecords = false;
		
		try
		{
			// The file is overwritten, not appended to. Every Write method uses _writer, so they
			// may only run inside this using block.
			using (_writer = new StreamWriter(gedcomFilePath,  false, encoding))
			{
				// The indexes must be built before the header and records are written.
				// BuildMultimediaIndex must precede WriteIndividualRecords, and BuildNoteIndex
				// must precede any ExportNote call; otherwise OBJE pointers would be missing and
				// notes would be written inline.
				BuildIndividualIndex();
				BuildFamilyIndex();
				BuildMultimediaIndex();
				BuildNoteIndex();
				BuildSourceIndex();
				BuildRepositoryIndex();
				
				// The record order is fixed. The trailer must come last, and the SUBM/SUBN records
				// written near the end match the literal pointers already emitted in the header.
				WriteHeaderRecord();
				WriteIndividualRecords();
				WriteFamilyRecords();
				WriteMultimediaRecords();
				WriteNoteRecords();
				WriteSourceRecords();
				WriteRepositoryRecords();
				WriteSubmissionRecords();
				
				WriteTrailer();
				_writer.Close();
			}
		}
		catch (Exception exception)
		{
			// Any failure while creating or writing the file ends up here. Lines written so far
			// are flushed when the using block disposes the writer, and the file is not deleted.
			Logger.LogException(exception);
			ShowExportFailedMessage();
		}
	}
		#endregion

	/// <summary>
	/// Shows the export error; kept apart so that Export itself loads no WPF type.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	static void ShowExportFailedMessage()
	{
		MessageBox.WPFMessageBox.Show(Telvozo.MyFamilyTreeLocalization.Properties.Resources.Gedcom_ExportFailedMessage, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Dialogs_Export, MessageBoxButton.OK, MessageBoxImage.Error);
	}

		#region Constructor
	/// <summary>
	/// Constructor.
	/// </summary>
	public GedcomExport()
	{
		// Strict output is the default, and Export replaces it with its exportStrict argument.
		// Each id map is given its own one-letter prefix per record kind.
		_strict = true;
		_personIdMap = new GedcomIdMap("I");
		_sourceIdMap = new GedcomIdMap("S");
		_repositoryIdMap = new GedcomIdMap("R");
		_noteIdMap = new GedcomIdMap("N");
		_multimediaIdMap = new GedcomIdMap("M");
		_familyIdMap = new GedcomFamilyMap();
		_gedcom55 = new Version(5, 5);
		_gedcom551 = new Version(5, 5, 1);
		_gedcom56 = new Version(5, 6);
		notes = new Dictionary<string, string>();
		multimediaRecords = new Dictionary<string, MultimediaLink>();
	}
		#endregion
	
		#region Private methods

	/// <summary>
	/// Populates the repository index.
	/// </summary>
	void BuildRepositoryIndex()
	{
		foreach (Repository repository in _family.RepositoryCollection)
		{
			// Only the id-assigning side effect of Get is wanted here, so the returned id is
			// discarded.
			_repositoryIdMap.Get(repository.Id);
		}
	}

	/// <summary>
	/// Populates the source index.
	/// </summary>
	void BuildSourceIndex()
	{
		foreach (Source source in _family.SourceCollection)
		{
			_sourceIdMap.Get(source.Id);
		}
	}

	/// <summary>
	/// Populates the note index.
	/// </summary>
	void BuildNoteIndex()
	{
		// Note texts are gathered from stories, names, name citations, facts, fact citations, the
		// three source notes and repository notes. Text that is not indexed here, such as a
		// relationship note, is written inline by ExportNote unless identical text was indexed.
		foreach (Person person in _family.PeopleCollection)
		{
			if (person.HasStory)
				IndexNote(person.Story.StoryText);

			foreach (Name name in person.Names.Names)
			{
				IndexNote(name.Note);
				foreach (Citation citation in name.Citations.Citations)
				{
					// A null citation in a name's list is skipped here; ExportCitation also
					// returns early on null.
					if (citation != null)
						IndexNote(citation.Note);
				}
			}

			foreach(Fact fact in person.AllFacts)
			{
				IndexNote(fact.Note);
				
				foreach (Citation citation in fact.Citations.Citations)
				{
					IndexNote(citation.Note);
				}
			}
		}
		
		foreach (Source source in _family.SourceCollection)
		{
			IndexNote(source.Note);
			IndexNote(source.DataNote);
			IndexNote(source.RepositoryNote);
		}
		
		foreach (Repository repository in _family.RepositoryCollection)
		{
			IndexNote(repository.Note);
		}
	}

	/// <summary>
	/// 	Populates the multimedia index.
	/// </summary>
	void BuildMultimediaIndex()
	{
		// Person-level media is indexed only in the pointer case, which is exactly when
		// ExportMultimediaLink writes pointers instead of inline objects. The collection-level
		// media below is always indexed, so at 5.5 the multimedia records come only from the
		// collections.
		if (!_embedMultimediaRecords && _gedcomVersion != _gedcom55)
		{
			foreach (Person person in _family.PeopleCollection)
			{
				foreach (Photo photo in person.Photos)
				{
					IndexMultimediaLink(photo.FullyQualifiedPath, photo.Properties);
				}
				
				foreach (Attachment attachment in person.Attachments)
				{
					IndexMultimediaLink(attachment.FullyQualifiedPath, attachment.Properties);
				}
				
				foreach (AudioVideo media in person.AudioVideo)
				{
					IndexMultimediaLink(media.FullyQualifiedPath, media.Properties);
				}
			}
		}

		foreach (Photo photo in _family.PhotoCollection)
		{
			IndexMultimediaLink(photo.FullyQualifiedPath, photo.Properties);
		}
		
		foreach (Attachment attachment in _family.AttachmentCollection)
		{
			IndexMultimediaLink(attachment.FullyQualifiedPath, attachment.Properties);
		}
		
		foreach (AudioVideo video in _family.AudioVideoCollection)
		{
			IndexMultimediaLink(video.FullyQualifiedPath, video.Properties);
		}
	}

	/// <summary>
	/// Populates the individual index.
	/// </summary>
	void BuildIndividualIndex()
	{
		foreach (Person person in _family.PeopleCollection)
		{
			_personIdMap.Get(person.Id);
		}
	}

	/// <summary>
	/// Populates the family index.
	/// </summary>
	void BuildFamilyIndex()
	{
		_familyIdMap.Create(_family.PeopleCollection);
	}
	
	/// <summary>
	/// Indexes the specified note.
	/// </summary>
	/// <param name="note"></param>
	void IndexNote(string note)
	{
		// Null, empty and whitespace-only notes get no id and no NOTE record. ExportNote skips the
		// same values.
		if (String.IsNullOrWhiteSpace(note))
			return;
		
		string id = _noteIdMap.Get(note);
		
		// The dictionary keeps one entry per id, so when Get returns the same id for a repeated
		// text, only one NOTE record is emitted.
		if (!notes.ContainsKey(id))
		{
			notes.Add(id, note);
		}
	}

	/// <summary>
	/// Indexes the specified multimedia details.
	/// </summary>
	/// <param name="fileName"></param>
	/// <param name="properties"></param>
	void IndexMultimediaLink(string fileName, PackagedFileProperties properties)
	{
		MultimediaLink multimediaLink = CreateMultimediaLink(fileName, properties);
		
		// At 5.5 the link is checked as a BLOB, so only the format list applies. Rejected links
		// never enter multimediaRecords, so no pointer is written for them later.
		if (!IsMultimediaLinkValid(multimediaLink, _gedcomVersion == _gedcom55))
			return;
		
		// The id is keyed by the output file reference, while the dictionary is keyed by the
		// original path that ExportMultimediaLink looks up.
		multimediaLink.Id = _multimediaIdMap.Get(multimediaLink.MultimediaFileReference);
		
		if (!multimediaRecords.ContainsKey(multimediaLink.OriginalFilePath))
			multimediaRecords.Add(multimediaLink.OriginalFilePath, multimediaLink);
	}
	
	/// <summary>
	/// Creates a multimedia link given a file name and file properties.
	/// </summary>
	/// <param name="fileName"></param>
	/// <param name="properties"></param>
	/// <returns></returns>
	MultimediaLink CreateMultimediaLink(string fileName, PackagedFileProperties properties)
	{
		MultimediaLink multimediaLink = new MultimediaLink();
		multimediaLink.OriginalFilePath = fileName;
		
		// GetExtension returns an empty string for a name without an extension, which leaves the
		// format empty. ExportEmbeddedMultimediaRecord then skips the link.
		string extension = Path.GetExtension(fileName);
		if (extension != null)
		{
			multimediaLink.MultimediaFormat = extension.Replace(".", string.Empty).ToLowerInvariant();
		}
		
		multimediaLink.DescriptiveTitle = properties.Title;
		// Falls back to the bare file name when the file properties carry no usable title.
		if (string.IsNullOrWhiteSpace(multimediaLink.DescriptiveTitle))
		{
			multimediaLink.DescriptiveTitle = Path.GetFileName(fileName);
		}
		
		multimediaLink.Note = properties.Description;
		
		// The checks run in order and the first match wins: image, then audio, then audio/video.
		// Anything else gets Blank, which GetSourceMediaType turns into no MEDI value.
		if (FileExtensions.IsImageFileSupported(multimediaLink.OriginalFilePath))
		{
			multimediaLink.MediaType = SourceMediaType.photo;
		}
		else if (FileExtensions.IsAudioFileSupported(multimediaLink.OriginalFilePath))
		{
			multimediaLink.MediaType = SourceMediaType.audio;
		}
		else if (FileExtensions.IsAudioVideoFileSupported(multimediaLink.OriginalFilePath))
		{
			multimediaLink.MediaType = SourceMediaType.video;
		}
		else
		{
			multimediaLink.MediaType = SourceMediaType.Blank;
		}
		
		string folder = ".";
		if (!string.IsNullOrEmpty(_exportGedcomFolderPath))
		{
			folder = _exportGedcomFolderPath;
		}
		// A backslash is always used as the separator. For example, with no export folder,
		// "pics\Ann.jpg" becomes ".\Ann.jpg".
		multimediaLink.MultimediaFileReference = folder + @"\" + Path.GetFileName(fileName);

		return multimediaLink;
	}
	
	/// <summary>
	/// Non-strict mode accepts every link. In strict mode a BLOB at 5.5 is checked only against the
	/// 5.5 format list. Otherwise the reference must be at most 30 characters, which leaves 28 for
	/// the file name after ".\". The format must then be in the list for the version, and versions
	/// below 5.5 have no format check.
	/// </summary>
	bool IsMultimediaLinkValid(MultimediaLink multimediaLink, bool isBlob = false)
	{
		if (!_strict)
		{
			return true;
		}
		
		if (isBlob && _gedcomVersion == _gedcom55)
		{
			return allowedMultimediaFormats55.Contains(multimediaLink.MultimediaFormat);
		}
		
		if (multimediaLink.MultimediaFileReference.Length > 30)
		{
			return false;
		}
		
		// Example: strict 5.5.1 export of "scan.jpg" gives the format "jpg", which is not in the
		// list with "jpeg", so the link is rejected.
		if (_gedcomVersion > _gedcom55)
		{
			if (!allowedMultimediaFormats.Contains(multimediaLink.MultimediaFormat))
			{
				return false;
			}
		}
		
		if (_gedcomVersion == _gedcom55)
		{
			return allowedMultimediaFormats55.Contains(multimediaLink.MultimediaFormat);
		}

		return true;
	}

	/// <summary>
	/// Writes the GEDCOM header record.
	/// </summary>
	void WriteHeaderRecord()
	{
		// The local named gedcomVersion holds the running assembly's version and is used as the
		// product version. It is not the GEDCOM version being written.
		Version gedcomVersion = Assembly.GetExecutingAssembly().GetName().Version;
		string productVersion = string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}.{3}", gedcomVersion.Major, gedcomVersion.Minor, gedcomVersion.Build, gedcomVersion.Revision);
		DateTime now = DateTime.Now;
		string time = now.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
		string fileName = Path.GetFileName(_gedcomFilePath);

		// exportIfNull is true, so the tag is written even without a value.
		WriteLine(0, "HEAD", string.Empty, true);
		
		// Header/Source system
		WriteLine(1, "SOUR", Telvozo.MyFamilyTreeLocalization.Properties.Resources.MyFamilyTree.Replace(" ", string.Empty), true);
		WriteLine(2, "VERS", productVersion, false);
		WriteLine(2, "NAME", Telvozo.MyFamilyTreeLocalization.Properties.Resources.MyFamilyTree, false);
		WriteLine(2, "CORP", Telvozo.MyFamilyTreeLocalization.Properties.Resources.Gedcom_TelvozoSoftware, false);
		WriteLine(3, "NOTE", string.Empty, false);
		
		// Header/Source data
		if (!string.IsNullOrEmpty(_family.FullyQualifiedFileName))
		{
			WriteLine(2, "FILE", Path.GetFileName(_family.FullyQualifiedFileName), false);
			ExportDate(_family.FileProperties.CreationDate, 3);
			WriteLine(3, "COPR", _family.FamilyProperties.Copyright, false);
		}
		
		// Header/Destination
		if (_gedcomVersion > _gedcom55)
		{
			WriteLine(1, "DEST", Telvozo.MyFamilyTreeLocalization.Properties.Resources.MyFamilyTree, false);
		}
		
		// Header/Date
		ExportDate(now, 1);
		WriteLine(2, "TIME", time, false);
		
		// Header/Submitter and submission
		WriteLine(1, "SUBM", "SUBMITTER", true);
		WriteLine(1, "SUBN", "SUBMISSION", false);
		
		// Header/Name of file
		WriteLine(1, "FILE", fileName, false);
		
		// Header/Copyright
		WriteLine(1, "COPR", _family.FamilyProperties.Copyright, false);
		
		// Header/Version
		WriteLine(1, "GEDC", string.Empty, true);
		// 5.5.1 needs three components ("5.5.1"). 5.5 and 5.6 are printed with two, since
		// ToString(3) would throw for a Version without a Build part.
		WriteLine(2, "VERS", _gedcomVersion.ToString(_gedcomVersion == _gedcom551 ? 3 : 2), false);
		
		// Header/Form
		WriteLine(2, "FORM", "LINEAGE-LINKED", false);
		
		// Header/Character set
		WriteLine(1, "CHAR", _encodingDescription, false);
		
		// Header/Language
		WriteLine(1, "LANG", Telvozo.MyFamilyTreeLocalization.Properties.Resources.Gedcom_LanguageName, false);
		
		// Header/Description
		if (_family.FamilyProperties.Description != null)
		{
			WriteLine(1, "NOTE", _family.FamilyProperties.Description, false);
		}
	}

	/// <summary>
	/// Writes individual records.
	/// </summary>
	void WriteIndividualRecords()
	{
		foreach (Person person in _family.PeopleCollection)
		{
			// The xref is passed as the tag and the record type as the value, giving "0 @id@
			// INDI". Every top-level record is written this way.
			WriteLine(0, string.Format(CultureInfo.InvariantCulture, "@{0}@", _personIdMap.Get(person.Id)), "INDI", false);
			
			ExportRestriction(person);
			
			// A private person gets only RESN and a placeholder NAME. No facts, media, notes or
			// FAMC/FAMS links are written for them, though family records still list them.
			if (person.IsPrivate)
			{
				WriteLine(1, "NAME", Telvozo.MyFamilyTreeLocalization.Properties.Resources.PrivateRecord, false);
			}
			else
			{
				ExportName(person.PrimaryName, 1);
				
				// Alternative names
				foreach (Name name in person.Names.Names)
				{
					// The primary name is written first above, so it is skipped here to avoid
					// writing it twice.
					if (name == person.PrimaryName)
					{
						continue;
					}
					ExportName(name, 1);
				}
				
				// Gender or sex
				ExportGender(person);
				
				// Biology: Blood group, eye colour, hair colour, and haplogroups
				ExportBiology(person);

				// ---------- INDIVIDUAL_EVENTS and INDIVIDUAL_ATTRIBUTES
				ExportFacts(person);

				// ---------- Adoption events
				ExportAdoptionEvents(person);

				// ---------- LDS events
				ExportLDSFacts(person);
				
				// ---------- Photos
				foreach (Photo photo in person.Photos)
				{
					ExportMultimediaLink(photo.FullyQualifiedPath, photo.Properties, 1);
				}
				
				// ---------- Attachments
				foreach (Attachment attachment in person.Attachments)
				{
					ExportMultimediaLink(attachment.FullyQualifiedPath, attachment.Properties, 1);
				}
				
				// ---------- Video
				foreach (AudioVideo media in person.AudioVideo)
				{
					ExportMultimediaLink(media.FullyQualifiedPath, media.Properties, 1);
				}
				
				// ---------- Story
				if(person.Story != null)
				{
					ExportNote(person.Story.StoryText, 1);
				}

				// ---------- FAMC and FAMS
				foreach (GedcomFamily family in _familyIdMap.Values)
				{
					// Children are matched by Id, and one FAMC is written for each family listing
					// the person. PEDI is added only for a non-birth pedigree.
					foreach (Person child in family.Children.Where(child => person.Id == child.Id))
					{
						WriteLine(1, "FAMC", string.Format(CultureInfo.InvariantCulture, "@{0}@", family.Id), false);
						
						if (family.Pedigree != "birth")
						{
							WriteLine(2, "PEDI", family.Pedigree, false);
						}
					}
					
					// Each family is scanned for every person, so this work grows with people
					// times families.
					if (family.Husband != null && person.Id == family.Husband.Id)
					{
						WriteLine(1, "FAMS", string.Format(CultureInfo.InvariantCulture, "@{0}@", family.Id), false);
					}

					if (family.Wife != null && person.Id == family.Wife.Id)
					{
						WriteLine(1, "FAMS", string.Format(CultureInfo.InvariantCulture, "@{0}@", family.Id), false);
					}
				}
			}
		}
	}

	/// <summary>
	/// Writes family records.
	/// </summary>
	void WriteFamilyRecords()
	{
		foreach (GedcomFamily family in _familyIdMap.Values)
		{
			ExportFamilyRecord(family);
		}
	}

	/// <summary>
	/// Writes multimedia records.
	/// </summary>
	void WriteMultimediaRecords()
	{
		foreach(KeyValuePair<string, MultimediaLink> pair in multimediaRecords)
		{
			ExportMultimediaRecord(pair.Value);
		}
	}
	
	/// <summary>
	/// Writes GEDCOM note records.
	/// </summary>
	void WriteNoteRecords()
	{
		foreach (KeyValuePair<string, string> pair in notes)
		{
			// The xref and NOTE keyword share the tag argument so the text lands after them. The
			// longer tag shortens WriteLine's line limit, and any overflow continues as level-1
			// CONT/CONC lines.
			WriteLine(0, string.Format(CultureInfo.InvariantCulture, "@{0}@ NOTE", pair.Key), pair.Value, false);
		}
	}

	/// <summary>
	/// Writes source records.
	/// </summary>
	void WriteSourceRecords()
	{
		foreach (Source source in _family.SourceCollection)
		{
			WriteLine(0, string.Format(CultureInfo.InvariantCulture, "@{0}@", _sourceIdMap.Get(source.Id)), "SOUR", false);

			// DATA and EVEN are always written, even when the date, place and agency below are all
			// empty.
			WriteLine(1, "DATA", string.Empty, true);
			WriteLine(2, "EVEN", string.Empty, true);
			ExportCustomDate(source.Date, 3);
			WriteLine(3, "PLAC", source.Place, false);
			WriteLine(2, "AGNC", source.ResponsibleAgency, false);
			ExportNote(source.DataNote, 2);

			WriteLine(1, "AUTH", source.Author, false);
			WriteLine(1, "TITL", source.Title, false);
			WriteLine(1, "ABBR", source.Abbreviation, false);
			WriteLine(1, "PUBL", source.Publisher, false);
			WriteLine(1, "TEXT", source.Text, false);
			// REPO is written only when the source's repository id resolves in the collection, so
			// no pointer to a missing record is written.
			if (_family.RepositoryCollection.Find(source.Repository) != null)
			{
				WriteLine(1, "REPO", string.Format(CultureInfo.InvariantCulture, "@{0}@", _repositoryIdMap.Get(source.Repository)), false);
				ExportNote(source.RepositoryNote, 2);
				// MEDI is nested under CALN and carries the localized name of the media type.
				if (!string.IsNullOrWhiteSpace(source.CallNumber))
				{
					WriteLine(2, "CALN", source.CallNumber, false);
					WriteLine(3, "MEDI", EnumExtensions.LocalizedValue(source.MediaType), false);
				}
			}
			ExportNote(source.Note, 1);
		}
	}

	/// <summary>
	/// Writes repository records.
	/// </summary>
	void WriteRepositoryRecords()
	{
		foreach(Repository repository in _family.RepositoryCollection)
		{
			WriteLine(0, string.Format(CultureInfo.InvariantCulture, "@{0}@", _repositoryIdMap.Get(repository.Id)), "REPO", false);

			// At 5.5 an empty title produces no NAME line at all, because WriteLine drops empty
			// values.
			if (string.IsNullOrWhiteSpace(repository.Title) && _gedcomVersion > _gedcom55)
			{
				WriteLine(1, "NAME", Telvozo.MyFamilyTreeLocalization.Properties.Resources.Repositories_NoTitle, false);
			}
			else
			{
				WriteLine(1, "NAME", repository.Title, false);
			}
			
			foreach (Address address in repository.Addresses.Addresses)
			{
				ExportAddress(address, 1);
			}
			ExportNote(repository.Note, 1);
		}
	}
	
	/// <summary>
	/// Writes submission records.
	/// </summary>
	void WriteSubmissionRecords()
	{
		// Literal SUBN/SUBM tokens, matching the "SUBMITTER" and "SUBMISSION" values written in
		// the header.
		WriteLine(0, "SUBN", "SUBMISSION", true);
		WriteLine(1, "SUBM", "SUBMITTER", true);

		WriteLine(0, "SUBM", "SUBMITTER", true);
		// Without an author name, a placeholder name is written and the author's addresses are
		// skipped.
		if (string.IsNullOrEmpty(_family.Author.Name))
		{
			WriteLine(1, "NAME", Telvozo.MyFamilyTreeLocalization.Properties.Resources.Unknown, false);
		}
		else
		{
			WriteLine(1, "NAME", _family.Author.Name, false);
			foreach (Address address in _family.Author.Addresses.Addresses)
			{
				ExportAddress(address, 1);
			}
		}
	}
	
	/// <summary>
	/// Writes the GEDCOM trailer record.
	/// </summary>
	void WriteTrailer()
	{
		WriteLine(0, "TRLR", string.Empty, true);
	}

		#region Export Facts

	/// <summary>
	/// Exports biology facts.
	/// </summary>
	/// <param name="person"></param>
	void ExportBiology(Person person)
	{
		// Biology is written only in non-strict mode, since HAIR, EYEC, BLOO and the underscore
		// tags are extensions. Each eye gives its own EYEC line.
		if (!person.Biology.HasBiology || _strict)
			return;

		WriteLine(1, "HAIR", person.Biology.HairColor.ToString(), false);
		WriteLine(1, "EYEC", person.Biology.LeftEyeColor.ToString(), false);
		WriteLine(1, "EYEC", person.Biology.RightEyeColor.ToString(), false);
		WriteLine(1, "BLOO", person.Biology.BloodGroup.ToString(), false);
		WriteLine(1, "_HAPY", person.Biology.HaplogroupY.ToString(), false);
		WriteLine(1, "_HAPM", person.Biology.HaplogroupM.ToString(), false);
	}

	/// <summary>
	/// Exports general facts.
	/// </summary>
	/// <param name="person"></param>
	void ExportFacts(Person person)
	{
		// Sorted by start date, with undated facts last via DateTime.MaxValue. OrderBy is stable,
		// so undated facts keep their original order.
		foreach (Fact fact in person.Facts.OrderBy(fact => fact.FactDate.StartDate ?? DateTime.MaxValue))
		{
			ExportEvent(fact, 1, person);
		}
	}
	
	void ExportLDSFacts(Person person)
	{
		foreach (Fact fact in person.LDSFacts.OrderBy(fact => fact.FactDate.StartDate ?? DateTime.MaxValue))
		{
			ExportLDSEvent(fact, 1);
		}
	}
		#endregion

	/// <summary>
	/// Exports a date field.
	/// </summary>
	/// <param name="customDate"></param>
	/// <param name="level"></param>
	void ExportCustomDate(CustomDate customDate, int level)
	{
		// A bare "BEF" or "AFT" with no date is dropped entirely, along with any TIME.
		if (customDate.GedcomDate == "BEF" || customDate.GedcomDate == "AFT")
			return;
			
		WriteLine(level, "DATE", customDate.GedcomDate, false);

		// TIME is not a standard child of DATE here, so it is written only in non-strict mode.
		if (_strict)
			return;
			
		WriteLine(level, "TIME", customDate.GedcomTime, false);
	}

	/// <summary>
	/// Exports a source citation.
	/// </summary>
	/// <param name="citation"></param>
	/// <param name="level"></param>
	void ExportCitation(Citation citation, int level)
	{
		string quality;
		
		// A citation is dropped when it is null, has no source, or names a source not in the
		// collection, so no dangling @id@ pointer is written.
		if (citation == null)
			return;
		
		if (string.IsNullOrEmpty(citation.Source))
			return;
		
		if (_family.SourceCollection.Find(citation.Source) == null)
			return;
		
		WriteLine(level, "SOUR", string.Format(CultureInfo.InvariantCulture, "@{0}@", _sourceIdMap.Get(citation.Source)), false);
		
		WriteLine(level + 1, "PAGE", citation.Page, false);
		
		if (citation.Fact != null)
			WriteLine(level + 1, "EVEN", citation.Fact, false);

		if (citation.Role != null)
			WriteLine(level + 2, "ROLE", citation.Role, false);
		
		// DATA is always written. A date equal to the bare "BET" is omitted under it.
		WriteLine(level + 1, "DATA", string.Empty, true);
		
		if (citation.Date.GedcomDate != "BET")
			WriteLine(level + 2, "DATE", citation.Date.GedcomDate, false);
		
		if (citation.Text != null)
		{
			WriteLine(level + 2, "TEXT", citation.Text, false);
		}
		
		// Quality maps to GEDCOM QUAY values: Weak 0, Satisfactory 1, Good 2, Excellent 3. Any
		// other non-Blank value yields an empty string, which WriteLine drops.
		if (citation.Quality != Quality.Blank)
		{
			switch (citation.Quality)
			{
				case Quality.Weak:
					quality = "0";
					break;
				case Quality.Satisfactory:
					quality = "1";
					break;
				case Quality.Good:
					quality = "2";
					break;
				case Quality.Excellent:
					quality = "3";
					break;
				default:
					quality = string.Empty;
					break;
			}
			WriteLine(level + 1, "QUAY", quality, false);
		}
		
		ExportNote(citation.Note, level + 1);
	}

	/// <summary>
	/// Exports multimedia details.
	/// </summary>
	/// <param name="fileName"></param>
	/// <param name="properties"></param>
	/// <param name="level"></param>
	void ExportMultimediaLink(string fileName, PackagedFileProperties properties, int level)
	{
		MultimediaLink multimediaLink;

		if (string.IsNullOrEmpty(fileName))
			return;
		
		// Media is written inline when embedding or at 5.5. Otherwise only an OBJE pointer is
		// written, and only for a link accepted during indexing.
		if (_embedMultimediaRecords || _gedcomVersion == _gedcom55)
		{
			multimediaLink = CreateMultimediaLink(fileName, properties);
			ExportEmbeddedMultimediaRecord(multimediaLink, level);
		}
		else
		{
			if (!multimediaRecords.ContainsKey(fileName))
				return;
			
			WriteLine(level, "OBJE", string.Format(CultureInfo.InvariantCulture, "@{0}@", multimediaRecords[fileName].Id), false);
		}
	}
		#region Multimedia records
	/// <summary>
	/// Exports a multimedia record embedded in the current record.
	/// </summary>
	/// <param name="multimediaLink"></param>
	/// <param name="level"></param>
	void ExportEmbeddedMultimediaRecord(MultimediaLink multimediaLink, int level = 0)
	{
		// Validated as a non-BLOB, so in strict mode the 30-character reference limit applies. A
		// link without a format is dropped, and versions other than the three known ones write
		// nothing.
		if (!IsMultimediaLinkValid(multimediaLink, false))
			return;
		
		if (string.IsNullOrEmpty(multimediaLink.MultimediaFormat))
			return;
		
		if (_gedcomVersion == _gedcom551)
		{
			// The 5.5.1 layout nests MEDI under FORM, and TITL sits beside FILE.
			WriteLine(level, "OBJE", string.Empty, true);
			WriteLine(level + 1, "FILE", multimediaLink.MultimediaFileReference, false);
			WriteLine(level + 2, "FORM", multimediaLink.MultimediaFormat, false);
			WriteLine(level + 3, "MEDI", GetSourceMediaType(multimediaLink), false);
			WriteLine(level + 1, "TITL", multimediaLink.DescriptiveTitle, false);
		}
		else if (_gedcomVersion == _gedcom56)
		{
			// The 5.6 layout puts FORM, MEDI and TITL all directly under FILE.
			WriteLine(level, "OBJE", string.Empty, true);
			WriteLine(level + 1, "FILE", multimediaLink.MultimediaFileReference, false);
			WriteLine(level + 2, "FORM", multimediaLink.MultimediaFormat, false);
			WriteLine(level + 2, "MEDI", GetSourceMediaType(multimediaLink), false);
			WriteLine(level + 2, "TITL", multimediaLink.DescriptiveTitle, false);
		}
		else if (_gedcomVersion == _gedcom55)
		{
			WriteLine(level, "OBJE", string.Empty, true);
			WriteLine(level + 1, "FORM", multimediaLink.MultimediaFormat, false);
			WriteLine(level + 1, "TITL", multimediaLink.DescriptiveTitle, false);
			WriteLine(level + 1, "FILE", multimediaLink.MultimediaFileReference, false);
			WriteLine(level + 1, "NOTE", multimediaLink.Note, false);
		}
	}
	
	/// <summary>
	/// Exports a multimedia record.
	/// </summary>
	/// <param name="multimediaLink"></param>
	void ExportMultimediaRecord(MultimediaLink multimediaLink)
	{
		// The three layouts mirror the embedded ones but start at level 0 with the record's xref.
		// At 5.5 the file contents are embedded as a BLOB instead of a FILE reference.
		if (_gedcomVersion == _gedcom551)
		{
			WriteLine(0, string.Format(CultureInfo.InvariantCulture, "@{0}@", multimediaLink.Id), "OBJE", true);
			WriteLine(1, "FILE", multimediaLink.MultimediaFileReference, false);
			WriteLine(2, "FORM", multimediaLink.MultimediaFormat, false);
			WriteLine(3, "MEDI", GetSourceMediaType(multimediaLink), false);
			WriteLine(2, "TITL", multimediaLink.DescriptiveTitle, false);
		}
		else if (_gedcomVersion == _gedcom56)
		{
			WriteLine(0, string.Format(CultureInfo.InvariantCulture, "@{0}@", multimediaLink.Id), "OBJE", true);
			WriteLine(1, "FILE", multimediaLink.MultimediaFileReference, false);
			WriteLine(2, "FORM", multimediaLink.MultimediaFormat, false);
			WriteLine(2, "MEDI", GetSourceMediaType(multimediaLink), false);
			WriteLine(2, "TITL", multimediaLink.DescriptiveTitle, false);
		}
		else if (_gedcomVersion == _gedcom55)
		{
			WriteLine(0, string.Format(CultureInfo.InvariantCulture, "@{0}@", multimediaLink.Id), "OBJE", true);
			WriteLine(1, "FORM", multimediaLink.MultimediaFormat, false);
			WriteLine(1, "TITL", multimediaLink.DescriptiveTitle, false);
			WriteLine(1, "BLOB", string.Empty, true);
			// Tag CONT triggers WriteLine's level adjustment, so every line of the blob lands at
			// level 2.
			WriteLine(2, "CONT", GedcomBlob.ConvertFileToBlob(multimediaLink.OriginalFilePath), true);
			ExportNote(multimediaLink.Note, 1);
		}
	}
		#endregion

	/// <summary>
	/// 	Exports a GEDCOM family record.
	/// </summary>
	/// <param name="family"></param>
	void ExportFamilyRecord(GedcomFamily family)
	{
		// A family with both spouses but no children is still written. A family missing a spouse
		// is written only if it has children.
		if ((family.Husband == null || family.Wife == null) && family.Children.Count == 0)
			return;
			
		WriteLine(0, string.Format(CultureInfo.InvariantCulture, "@{0}@", family.Id), "FAM", false);

		// Simple family with spouses and children
		ExportHusbandWife(family.Husband, family.Wife, family.Relationship);
		ExportChildren(family);
	}

	/// <summary>
	/// Exports family children.
	/// </summary>
	/// <param name="family"></param>
	void ExportChildren(GedcomFamily family)
	{
		foreach (Person child in family.Children)
		{
			WriteLine(1, "CHIL", string.Format(CultureInfo.InvariantCulture, "@{0}@", _personIdMap.Get(child.Id)), false);
		}
	}

	/// <summary>
	/// Exports an family relationship.
	/// </summary>
	/// <param name="husband"></param>
	/// <param name="wife"></param>
	/// <param name="relationship"></param>
	void ExportHusbandWife(Person husband, Person wife, SpouseRelationship relationship)
	{
		if (husband != null)
			WriteLine(1, "HUSB", string.Format(CultureInfo.InvariantCulture, "@{0}@", _personIdMap.Get(husband.Id)), false);
		
		if (wife != null)
			WriteLine(1, "WIFE", string.Format(CultureInfo.InvariantCulture, "@{0}@", _personIdMap.Get(wife.Id)), false);

		// Shared events are written only when both spouses exist and each lists the other as a
		// spouse. HUSB and WIFE pointers are still written above either way.
		if(husband == null || wife == null || !husband.Spouses.Contains(wife) || !wife.Spouses.Contains(husband))
			return;
		
		if (relationship == null)
			return;
		
		foreach (var spouseFact in relationship.AllFacts.OrderBy(fact => fact.FactDate.StartDate ?? DateTime.MaxValue))
		{
			// Divorce and annulment events are exported only for relationships marked Former.
			if (spouseFact.Tag == "DIV" || spouseFact.Tag == "ANUL")
			{
				if (relationship.SpouseModifier == SpouseModifier.Former)
					ExportEvent(spouseFact, 1, null);
			}
			else
			{
				ExportEvent(spouseFact, 1, null);
			}
		}

		ExportNote(relationship.Note, 1);
	}
	
	/// <summary>
	/// Writes one ADOP block for every non-birth family that contains the person as a child.
	/// </summary>
	void ExportAdoptionEvents(Person person)
	{
		foreach (GedcomFamily family in _familyIdMap.Values)
		{
			if(family.Children.Contains(person))
			{
				string adoptedBy = string.Empty;

				if (family.Pedigree != "birth")
				{
					// Later assignments override earlier ones, giving BOTH when both spouses are
					// present, otherwise HUSB or WIFE. With neither spouse the value stays empty
					// and the inner ADOP line is dropped.
					if (family.Husband != null)
					{
						adoptedBy = "HUSB";
					}
					if (family.Wife != null)
					{
						adoptedBy = "WIFE";
					}
					if (family.Husband != null && family.Wife != null)
					{
						adoptedBy = "BOTH";
					}
					WriteLine(1, "ADOP", string.Empty, true);
					WriteLine(2, "FAMC", string.Format(CultureInfo.InvariantCulture, "@{0}@", family.Id), false);
					WriteLine(3, "ADOP", adoptedBy, false);
				}
			}
		}
	}
		#endregion
	#endregion

	#region Export Specific Facts

	void ExportName(Name name, int level)
	{
		// Builds the "given /surname/" form. For example, Names "Ann Marie" with Surname "Smith"
		// gives "NAME Ann Marie /Smith/". Empty parts below produce no lines.
		string value = string.Format(CultureInfo.InvariantCulture, "{0} /{1}/", name.Names, name.Surname);
		WriteLine(level, "NAME", value, false);
		
		WriteLine(level + 1, "NPFX", name.Prefix, false);
		WriteLine(level + 1, "GIVN", name.GivenName, false);
		WriteLine(level + 1, "NICK", name.Nickname, false);
		WriteLine(level + 1, "SPFX", name.SurnamePrefix, false);
		WriteLine(level + 1, "SURN", name.Surname, false);
		WriteLine(level + 1, "NSFX", name.Suffix, false);

		foreach (Citation citation in name.Citations.Citations)
		{
			ExportCitation(citation, level + 1);
		}
		ExportNote(name.Note, level + 1);
	}
	
	void ExportEvent(Fact fact, int level, Person person)
	{
		// Events carry "Y" as their value. Attributes use their details, or "Y" when the details
		// are blank. EVEN and RESI get no value, so only the tag is written.
		string value = "Y";
		string age = string.Empty;
		bool isAgeInvalid = false;

		if (fact.IsAttribute)
		{
			value = fact.Details;
			if (string.IsNullOrWhiteSpace(fact.Details))
			{
				value = "Y";
			}
		}

		if (fact.Tag == "EVEN" || fact.Tag == "RESI")
		{
			value = string.Empty;
		}

		// Age at the time of the event
		if (fact.FactDate.StartDate.HasValue && person != null && person.Birth.FactDate.StartDate.HasValue)
		{
			DateTime eventDate = fact.FactDate.StartDate.Value;
			bool isEventBC = fact.FactDate.IsStartBC;
			DateTime birthDate = person.Birth.FactDate.StartDate.Value;
			bool isBirthBC = person.Birth.FactDate.IsStartBC;

			// The event is treated as preceding birth, and the age as invalid, in three cases:
			// both dates BC with the event value later, both AD with the event value earlier, or
			// the event BC with birth AD.
			if (isEventBC && isBirthBC && eventDate > birthDate)
			{
				isAgeInvalid = true;
			}

			if (!isEventBC && !isBirthBC && eventDate < birthDate)
			{
				isAgeInvalid = true;
			}

			if (isEventBC && !isBirthBC)
			{
				isAgeInvalid = true;
			}

			// For dates in the same era the difference is computed directly. For a BC birth with
			// an AD event, each date's distance from DateTime.MinValue is added. Only ages under
			// 100 years are formatted, for example "30y + 2m + 14d".
			if (isEventBC == isBirthBC)
			{
				DateDifference difference = new DateDifference(birthDate, eventDate);
				if (difference.Years < 100)
				{
					age = string.Format(CultureInfo.InvariantCulture, "{0}y + {1}m + {2}d", difference.Years, difference.Months, difference.Days);
				}
			}
			else
			{
				DateDifference eventDifference = new DateDifference(DateTime.MinValue, eventDate);
				DateDifference birthDifference = new DateDifference(DateTime.MinValue, birthDate);
				if (eventDifference.Years + birthDifference.Years < 100)
				{
					age = string.Format(CultureInfo.InvariantCulture, "{0}y + {1}m + {2}d", eventDifference.Years + birthDifference.Years, eventDifference.Months + birthDifference.Months, eventDifference.Days + birthDifference.Days);
				}
			}
		}

		// Death of a living person is not exported
		if (person != null && fact.Tag == "DEAT" && person.IsLiving)
			return;

		if (!fact.HasData)
			return;

		WriteLine(level, fact.Tag, value, true);
		WriteLine(level + 1, "TYPE", fact.Tag, false);
		ExportCustomDate(fact.FactDate, level + 1);
		WriteLine(level + 1, "PLAC", fact.PlaceDetails.Description, false);

		foreach (Address address in fact.Addresses.Addresses)
		{
			ExportAddress(address, level + 1);
		}

		// An invalid or zero age is left out, and an age not computed is empty and dropped by
		// WriteLine.
		if (!isAgeInvalid && age != "0y + 0m + 0d")
		{
			WriteLine(level + 1, "AGE", age, false);
		}

		WriteLine(level + 1, "AGNC", fact.ResponsibleAgency, false);
		WriteLine(level + 1, "CAUS", fact.Cause, false);
			
		foreach (Citation citation in fact.Citations.Citations)
		{
			ExportCitation(citation, level + 1);
		}

		ExportNote(fact.Note, level + 1);
	}

	void ExportLDSEvent(Fact fact, int level)
	{
		string status = string.Empty;
		string templeCode;

		// WAC is written only from 5.6 onwards.
		if (fact.Tag == "WAC" && _gedcomVersion < _gedcom56)
			return;

		// Each tag casts to its own fact type, so a fact whose type does not match its tag throws
		// here. The exception ends the export in Export's catch.
		switch (fact.Tag)
		{
			case "BAPL":
			case "CONL":
				status = ((LDSBaptismFact)fact).BaptismDateStatus.ToString();
				break;
			case "WAC":
			case "ENDL":
				status = ((LDSEndowmentFact)fact).EndowmentDateStatus.ToString();
				break;
			case "SLGS":
				status = ((LDSSpouseSealingFact)fact).SpouseSealingDateStatus.ToString();
				break;
			case "SLGC":
				status = ((LDSChildSealingFact)fact).ChildSealingDateStatus.ToString();
				break;
		}

		WriteLine(level, fact.Tag, string.Empty, true);

		// Enum values named Blank mean "not set" and are not written. Other statuses are
		// uppercased.
		if (status != "Blank")
		{
			WriteLine(level + 1, "STAT", status.ToUpperInvariant(), false);
		}

		ExportCustomDate(fact.FactDate, level + 1);

		templeCode = ((LDSFact)fact).TempleCode.ToString();
		if (templeCode != "Blank")
		{
			WriteLine(level + 1, "TEMP", templeCode, false);
		}

		WriteLine(level + 1, "PLAC", fact.PlaceDetails.Description, false);

		foreach (Citation citation in fact.Citations.Citations)
		{
			ExportCitation(citation, level + 1);
		}

		ExportNote(fact.Note, level + 1);
	}

	void ExportAddress(Address address, int level)
	{
		// A null address or one with an empty text summary writes nothing, including no phone or
		// email lines.
		if (address == null || string.IsNullOrEmpty(address.TextSummary))
			return;

		WriteLine(level, "ADDR", address.TextSummary, true);
		WriteLine(level + 1, "ADR1", address.Line1, false);

		// Versions above 5.5 have ADR2 and ADR3. At 5.5 both lines are merged into ADR2 with a
		// space, for example "Flat 2" and "Rose Court" give "Flat 2 Rose Court".
		if (_gedcomVersion > _gedcom55)
		{
			WriteLine(level + 1, "ADR2", address.Line2, false);
			WriteLine(level + 1, "ADR3", address.Line3, false);
		}
		else if (!string.IsNullOrEmpty(address.Line2) && !string.IsNullOrEmpty(address.Line3))
		{
			WriteLine(level + 1, "ADR2", address.Line2 + " " + address.Line3, false);
		}
		else if (!string.IsNullOrEmpty(address.Line2))
		{
			WriteLine(level + 1, "ADR2", address.Line2, false);
		}
		else
		{
			WriteLine(level + 1, "ADR2", address.Line3, false);
		}

		WriteLine(level + 1, "CITY", address.City, false);
		WriteLine(level + 1, "STAE", address.State, false);
		WriteLine(level + 1, "POST", address.PostalCode, false);
		WriteLine(level + 1, "CTRY", address.Country, false);

		// Phone and the other contact lines are written at the ADDR level, not under it.
		ExportPhoneDetails(address.Phone, "PHON", level);

		if (_gedcomVersion >= _gedcom551)
		{
			ExportPhoneDetails(address.Email, "EMAIL", level);
			ExportPhoneDetails(address.Fax, "FAX", level);
			// 5.5.1 calls the web address WWW, and 5.6 calls it URL.
			ExportPhoneDetails(address.WWW, _gedcomVersion == _gedcom551 ? "WWW" : "URL", level);
		}
	}
	
	void ExportPhoneDetails(string multilineDetails, string tag, int level)
	{
		string[] descriptionLines;
		int count = 0;
		
		if (string.IsNullOrWhiteSpace(multilineDetails))
			return;
		
		// One tag line is written per non-blank line of the value, up to three. For example,
		// "a\n\nb\nc\nd" writes a, b and c.
		descriptionLines = multilineDetails.Split(new []{'\n'});
		
		foreach (string line in descriptionLines)
		{
			if (count >= 3)
				return;
			
			if (string.IsNullOrWhiteSpace(line))
				continue;
			
			WriteLine(level, tag, line, false);
			count++;
		}
	}
	#endregion

	void ExportDate(DateTime? date, int level)
	{
		if(!date.HasValue)
			return;
			
		// The British English culture gives a two-digit day, an English three-letter month and the
		// year, uppercased into GEDCOM form such as "MAR".
		string value = date.Value.ToString("dd MMM yyyy", new CultureInfo("en-GB", false)).ToUpperInvariant();
		
		WriteLine(level, "DATE", value, false);
	}

	void ExportGender(Person person)
	{
		// Genders other than male or female leave the value empty, so no SEX line is written.
		string gender = string.Empty;
		
		if (person.Biology.Gender == Gender.Female)
		{
			gender = "F";
		}
		
		if (person.Biology.Gender == Gender.Male)
		{
			gender = "M";
		}
			
		WriteLine(1, "SEX", gender, false);
	}

	string GetSourceMediaType(MultimediaLink link)
	{
		switch (link.MediaType)
		{
			// Blank maps to an empty value, which suppresses the MEDI line. Other media types are
			// written by their enum name.
			case SourceMediaType.Blank:
				return string.Empty;
			default:
				return link.MediaType.ToString();
		}
	}
	
	void ExportRestriction(Person person)
	{
		// Privacy takes precedence, so a private, read-only person gets only "privacy".
		if (person.IsPrivate)
		{
			WriteLine(1, "RESN", "privacy", false);
			return;
		}

		if (!person.IsReadOnly)
			return;

		WriteLine(1, "RESN", "locked", false);
	}
	
	void ExportNote(string note, int level)
	{
		string id;

		if (string.IsNullOrWhiteSpace(note))
			return;
		
		// The id is looked up even for text the index passes never saw. Only texts present in the
		// notes dictionary become pointers, and all others are written inline.
		id = _noteIdMap.Get(note);
		
		if(notes.ContainsKey(id))
		{
			WriteLine(level, "NOTE", string.Format("@{0}@", id), false);
		}
		else
		{
			WriteLine(level, "NOTE", note, false);
		}
	}
	
	void WriteLine(int level, string tag, string value, bool exportIfNull = false)
	{
		int length;
		string[] lines;

		// A blank tag writes nothing. An empty value writes a bare "level tag" line only when
		// exportIfNull is set.
		if (string.IsNullOrWhiteSpace(tag))
			return;

		if (string.IsNullOrEmpty(value))
		{
			if (exportIfNull)
			{
				_writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} {1}", level, tag));
			}
			return;
		}

		value = CleanValue(value);
		// The per-line limit is the space left after the tag and the level digits. For example,
		// level 1 with NOTE gives 251 - 4 - 1 = 246, so a single-line value must be under 246
		// characters.
		length = 251 - tag.Length - level.ToString(CultureInfo.InvariantCulture).Length;

		if (value.Length < length && !value.Contains("\n") && !value.Contains("\r"))
		{
			_writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", level, tag, value));
			return;
		}

		// CRLF and lone CR are normalised to LF, so each source line becomes one entry of the
		// split.
		value = value.Replace("\r\n", "\n");
		value = value.Replace("\r", "\n");

		lines = value.Split(new[] {'\n'});
		for (int lineIndex = 0; lineIndex < lines.Length; lineIndex++)
		{
			int partIndex = 0;
			// Each line is cut into parts by SplitInPartsNotBreakingAtSpace with the same limit.
			// The first part of the first line goes on the tag line, the first part of each later
			// line becomes CONT, and the remaining parts become CONC, all one level deeper.
			IEnumerable<string> parts = lines[lineIndex].SplitInPartsNotBreakingAtSpace(length);
			foreach (string part in parts)
			{
				if (lineIndex == 0 && partIndex == 0)
				{
					_writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", level, tag, part));
					// When the tag is itself CONT, the level is lowered once so that follow-on
					// lines stay at the same level. For example, "2 CONT" is followed by further
					// "2 CONT" or "2 CONC" lines, not level 3.
					if (tag == "CONT")
					{
						level--;
					}
				}
				else if (lineIndex != 0 && partIndex == 0)
				{
					_writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", level + 1, "CONT", part));
				}
				else
				{
					_writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", level + 1, "CONC", part));
				}
				partIndex++;
			}
		}
	}

	#region Helper methods
	/// <summary>
	/// Cleans the specified value.
	/// </summary>
	/// <param name="value"></param>
	/// <returns></returns>
	string CleanValue(string value)
	{
		// Control characters other than line terminators are removed. For ANSEL output, text is
		// then decomposed so accented letters become a base letter followed by combining marks
		// before reaching the encoder.
		value = controlCharactersExcludingTerminators.Replace(value, String.Empty);
		
		if (_encodingDescription == "ANSEL")
		{
			value = value.Normalize(NormalizationForm.FormD);
		}

		return value;
	}
	#endregion
}
#endregion
}
