/*
 * Reads the child lines of GEDCOM place, name, citation, citation data and multimedia link
 * structures into model objects, working through the shared static current line gedline and the
 * nextRecord flag. Each importer records the level of the line that opened it and then loops: it
 * stops on nextRecord, advances with GetNextLine, stops when MoveNextItem(level) reports the item
 * has ended, and otherwise dispatches on the tag. ImportName calls ImportCitation, which calls
 * ImportCitationData and ImportMultimediaLink, so nested structures are read recursively from the
 * same cursor. Citations and multimedia links that refer to other records are tracked through the
 * shared sourceIdMap and objectIdMap.
 */
using System;
using System.Runtime.CompilerServices;

namespace Telvozo.MyFamilyTree
{
	public partial class GedcomImport
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void ImportPlace(Place place)
		{
			// Description is taken from the opening line before any child is read, because
			// GetNextLine overwrites gedline.
			place.Description = gedline.Data;
			// MoveNextItem compares each later line against this captured level to find where the
			// place ends.
			int level = gedline.Level;
			while (CanSeek())
			{
				if (nextRecord)
				{
					return;
				}
				GetNextLine();
				if (MoveNextItem(level))
				{
					return;
				}
				// Only levels 2 and 3 are read here; any other level is logged and skipped without
				// ending the loop.
				if (gedline.Level != 2 && gedline.Level != 3)
				{
					LogUnsupportedLine();
					continue;
				}
				string tag = gedline.Tag;
				// Tags are matched with ==, so the comparison is exact and case-sensitive;
				// unmatched tags are logged.
				if (tag == ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(38764))
				{
					place.Latitude = gedline.Data;
				}
				else if (tag == ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(38776))
				{
					place.Longitude = gedline.Data;
				}
				else
				{
					LogUnsupportedLine();
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static Name ImportName(DataCollection family, Person p)
		{
			Name name = new Name();
			int level = gedline.Level;
			// Names and Surname are both parsed from the same opening data; a later surname child
			// line overwrites Surname.
			name.Names = GedcomTypeHelper.GetNames(gedline.Data);
			name.Surname = GedcomTypeHelper.GetSurname(gedline.Data);
			while (CanSeek())
			{
				if (nextRecord)
				{
					break;
				}
				GetNextLine();
				if (MoveNextItem(level))
				{
					break;
				}
				// Only level 2 children are read here; deeper lines are logged one by one unless a
				// nested call such as ImportCitation consumes them.
				if (gedline.Level != 2)
				{
					LogUnsupportedLine();
					continue;
				}
				string tag = gedline.Tag;
				// A line without a tag is skipped silently here, while ImportCitation's inline
				// branch logs it.
				if (tag == null)
				{
					continue;
				}
				if (tag == ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(38846))
				{
					name.Prefix = gedline.Data;
				}
				else if (tag == ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(38858))
				{
					name.GivenName = gedline.Data;
				}
				else if (tag == ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(38870))
				{
					name.Nickname = gedline.Data;
				}
				else if (tag == ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(38882))
				{
					name.SurnamePrefix = gedline.Data;
				}
				else if (tag == ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(38894))
				{
					name.Surname = gedline.Data;
				}
				else if (tag == ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(38906))
				{
					name.Suffix = gedline.Data;
				}
				else if (tag == ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(38918))
				{
					// The first note is stored as imported; after that, when eau returns false for
					// the existing note, a message is logged and the note is replaced by eav's
					// result on the old note, a second string and the new note.
					if (eau(name.Note))
					{
						name.Note = ImportNote();
					}
					else
					{
						LogMessage(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(38978));
						name.Note = (string)eav(name.Note, ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(39030), ImportNote());
					}
				}
				else if (tag == ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(38930))
				{
					// The person is passed down so that a multimedia link nested in the citation
					// can be recorded against them.
					name.Citations.Citations.Add(ImportCitation(family, p));
				}
			}
			return name;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static Citation ImportCitation(DataCollection family, Person p)
		{
			Citation citation = new Citation();
			Source source = new Source();
			int level = gedline.Level;
			bool linked = false;
			// When the opening tag and data pass the eax, eay and eaz checks, the citation refers
			// to a source record by its data key instead of carrying an inline source.
			if (eax(gedline.Tag, ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(39038)) && eay(gedline.Data, ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(39050)) && eaz(gedline.Data, ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(39056)))
			{
				// The first citation of a key registers this new Source's Id under that key; later
				// citations with the same key reuse that Id, so they all point at one source. In
				// this branch the Source is not added to family.SourceCollection.
				if (sourceIdMap.ContainsKey(gedline.Data))
				{
					source.Id = sourceIdMap[gedline.Data];
				}
				else
				{
					sourceIdMap.Add(gedline.Data, source.Id);
				}
				citation.Source = source.Id;
				linked = true;
			}
			else
			{
				// Otherwise the citation gets its own source, titled by ImportNote and added to
				// the collection immediately.
				citation.Source = source.Id;
				source.Title = ImportNote();
				family.SourceCollection.Add(source);
			}
			while (CanSeek())
			{
				if (nextRecord)
				{
					break;
				}
				GetNextLine();
				if (MoveNextItem(level))
				{
					break;
				}
				string tag = gedline.Tag;
				// An inline source accepts only text and note children; other tags are logged, and
				// the continue means the citation tags below are never checked.
				if (!linked)
				{
					if (tag == null)
					{
						LogUnsupportedLine();
					}
					else if (eax(tag, ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(39206)))
					{
						source.Text = ImportNote();
					}
					else if (eax(tag, ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(39218)))
					{
						if (eau(source.Note))
						{
							source.Note = ImportNote();
						}
						else
						{
							LogMessage(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(39230));
							source.Note = (string)eav(source.Note, ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(39282), ImportNote());
						}
					}
					else
					{
						LogUnsupportedLine();
					}
					continue;
				}
				if (tag == ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(39062))
				{
					citation.Page = gedline.Data;
				}
				else if (tag == ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(39074))
				{
					if (eau(citation.Note))
					{
						citation.Note = ImportNote();
					}
					else
					{
						LogMessage(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(39146));
						citation.Note = (string)eav(citation.Note, ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(39198), ImportNote());
					}
				}
				else if (tag == ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(39086))
				{
					ImportCitationData(citation);
				}
				else if (tag == ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(39098))
				{
					citation.Quality = GedcomTypeHelper.GetQuality(gedline.Data);
				}
				else if (tag == ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(39110))
				{
					citation.Role = gedline.Data;
				}
				else if (tag == ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(39122))
				{
					ImportMultimediaLink(family, p);
				}
				else
				{
					LogUnsupportedLine();
				}
			}
			return citation;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void ImportCitationData(Citation c)
		{
			int level = gedline.Level;
			while (CanSeek())
			{
				if (nextRecord)
				{
					return;
				}
				GetNextLine();
				if (MoveNextItem(level))
				{
					return;
				}
				string tag = gedline.Tag;
				if (tag == null)
				{
					LogUnsupportedLine();
				}
				else if (eax(tag, ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(39290)))
				{
					c.Text = ImportNote();
				}
				else if (eax(tag, ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(39302)))
				{
					// A time line is applied to c.Date as it stands at that point, so a time that
					// comes before the date line sees the earlier value.
					c.Date = GedcomTypeHelper.GetDate(gedline.Data);
				}
				else if (eax(tag, ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(39314)))
				{
					GedcomDateHelper.GetTime(c.Date, gedline.Data);
				}
				else
				{
					LogUnsupportedLine();
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static MultimediaLink ImportMultimediaLink(DataCollection family, Person person)
		{
			MultimediaLink multimediaLink = new MultimediaLink();
			int level = gedline.Level;
			bool linked = false;
			// A link counts as a reference only when a person is given and the opening line passes
			// the eax, eay and eaz checks. It is then stored in objectIdMap under eav's result on
			// the person's Id, a second string and the data, with the data as its value.
			if (person != null && eax(gedline.Tag, ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(39328)) && eay(gedline.Data, ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(39340)) && eaz(gedline.Data, ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(39346)))
			{
				objectIdMap.Add((string)eav(person.Id, ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(39352), gedline.Data), gedline.Data);
				linked = true;
			}
			while (CanSeek())
			{
				if (nextRecord)
				{
					break;
				}
				GetNextLine();
				if (MoveNextItem(level))
				{
					break;
				}
				string tag = gedline.Tag;
				if (tag == null)
				{
					LogUnsupportedLine();
				}
				else if (eax(tag, ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(39358)))
				{
					multimediaLink.MultimediaFormat = gedline.Data;
				}
				else if (eax(tag, ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(39370)))
				{
					multimediaLink.DescriptiveTitle = gedline.Data;
				}
				else if (eax(tag, ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(39382)))
				{
					multimediaLink.MultimediaFileReference = gedline.Data;
				}
				else if (eax(tag, ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(39394)))
				{
					SourceMediaType mediaType;
					// Parsing ignores case and falls back to Blank, so an unrecognised word gives
					// Blank, while a numeric string still parses even if no named member has that
					// value.
					if (!Enum.TryParse<SourceMediaType>(gedline.Data, true, out mediaType))
					{
						mediaType = SourceMediaType.Blank;
					}
					multimediaLink.MediaType = mediaType;
				}
				else
				{
					LogUnsupportedLine();
				}
			}
			// A link that is not a reference is passed to ImportFile with the gathered fields and
			// true.
			if (!linked)
			{
				ImportFile(family, person, multimediaLink, true);
			}
			return multimediaLink;
		}
	}
}
