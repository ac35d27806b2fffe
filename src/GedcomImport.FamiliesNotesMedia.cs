/*
 * Reads three kinds of top-level records from the shared line state (gedline, nextRecord,
 * readNewLine): families, notes and multimedia objects. Each reader first passes a check, then
 * loops on GetNextLine until a line no deeper than the record's own level appears. Each level-1
 * tag goes through a lookup table that is built on first use. Sub-structures are handed to
 * ImportIndividualFact, ImportLDSFact, ImportNote and ImportChangeDate while the current line sits
 * on the tag that starts them. Results go to the families list, noteIdMap or ImportFile.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Telvozo.MyFamilyTree
{
	public partial class GedcomImport
	{
		/// <summary>
		/// Maps tag strings to case numbers for ReadFamilyRecord; null until the first level-1
		/// family line needs it, then shared by every later call.
		/// </summary>
		static Dictionary<string, int> familyTags;

		/// <summary>
		/// Same kind of table for ReadNoteRecord, built on first use.
		/// </summary>
		static Dictionary<string, int> noteTags;

		/// <summary>
		/// Same kind of table for ReadMultimediaRecord, built on first use.
		/// </summary>
		static Dictionary<string, int> multimediaGedcomTags;

		[MethodImpl(MethodImplOptions.NoInlining)]
		static void ReadFamilyRecord(DataCollection family)
		{
			// When this check fails, only the header line is consumed and logged, and nothing is
			// added to families.
			if (!ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eiHO8S4Gj(868))
			{
				LogUnsupportedLine();
				GetNextLine();
				return;
			}

			Fam newFam = new Fam();
			// Marriage and Divorce start as empty facts carrying their default tags, so they are
			// not null for a family with neither event.
			newFam.Marriage = new IndividualFact();
			newFam.Marriage.Tag = ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(37530);
			newFam.IsCurrent = true;
			newFam.Divorce = new IndividualFact();
			newFam.Divorce.Tag = ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(37542);
			newFam.Facts = new FactCollection();
			newFam.LDSFacts = new FactCollection();
			// The loop ends on the first line whose level is not deeper than this header's level.
			int parentLevel = gedline.Level;

			// read family record
			while (CanSeek() && !nextRecord)
			{
				// The Id comes only from the level-0 header line; on later passes the level test
				// fails.
				if (gedline.Tag == ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(37552) && gedline.Level == 0)
				{
					newFam.Id = gedline.Data;
				}

				GetNextLine();

				if (gedline.Level <= parentLevel)
				{
					break;
				}

				// Only level-1 lines are dispatched; a deeper line reaching here was not taken by
				// a sub-importer, so it is logged, as is a line with no tag.
				if (gedline.Level != 1 || gedline.Tag == null)
				{
					LogUnsupportedLine();
					continue;
				}

				if (familyTags == null)
				{
					Dictionary<string, int> tags = new Dictionary<string, int>(24);
					tags.Add(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(37562), 0);
					tags.Add(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(37574), 1);
					tags.Add(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(37584), 2);
					tags.Add(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(37596), 3);
					tags.Add(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(37608), 4);
					tags.Add(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(37620), 5);
					tags.Add(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(37632), 6);
					tags.Add(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(37644), 7);
					tags.Add(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(37656), 8);
					tags.Add(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(37668), 9);
					tags.Add(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(37680), 10);
					tags.Add(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(37692), 11);
					tags.Add(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(37704), 12);
					tags.Add(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(37716), 13);
					tags.Add(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(37728), 14);
					tags.Add(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(37740), 15);
					tags.Add(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(37752), 16);
					tags.Add(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(37764), 17);
					tags.Add(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(37774), 18);
					tags.Add(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(37786), 19);
					tags.Add(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(37798), 20);
					tags.Add(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(37810), 21);
					tags.Add(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(37822), 22);
					tags.Add(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(37834), 23);
					familyTags = tags;
				}

				int nTag;
				if (!familyTags.TryGetValue(gedline.Tag, out nTag))
				{
					LogUnsupportedLine();
					continue;
				}

				// Values 5–13 share one path into Facts, 17 is accepted silently, and 18–23 have
				// no case, so they are logged like unknown tags.
				switch (nTag)
				{
					case 0:
						newFam.Marriage = ImportIndividualFact(family, null);
						break;

					case 1:
						newFam.Divorce = ImportIndividualFact(family, null);
						// A divorce entry marks the family as no longer current.
						newFam.IsCurrent = false;
						break;

					case 2:
						newFam.Husb = gedline.Data;
						break;

					case 3:
						newFam.Wife = gedline.Data;
						break;

					case 4:
						{
							// The child id is kept before reading one line ahead to look for
							// either of two adoption markers.
							string childId = gedline.Data;
							GetNextLine();

							string adopByWhichParent = gedline.Tag;
							Famc famc = new Famc();
							famc.Child = childId;

							if (adopByWhichParent != null
								&& (adopByWhichParent == ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(37846)
									|| adopByWhichParent == ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(37860)))
							{
								// The marker line belongs to this child entry, so it is consumed
								// here.
								famc.AdopByWhichParent = gedline.Tag;
								newFam.Children.Add(famc);
							}
							else
							{
								// AdopByWhichParent is set to empty rather than null when no
								// marker follows.
								famc.AdopByWhichParent = string.Empty;
								newFam.Children.Add(famc);
								// The read-ahead line is not part of this child, so readNewLine is
								// cleared.
								readNewLine = false;
							}
							break;
						}

					case 5:
					case 6:
					case 7:
					case 8:
					case 9:
					case 10:
					case 11:
					case 12:
					case 13:
						newFam.Facts.Add(ImportIndividualFact(family, null));
						break;

					case 14:
						newFam.LDSFacts.Add(ImportLDSFact(family, null));
						break;

					case 15:
						ImportChangeDate();
						break;

					case 16:
						// A second note does not replace the first. A message is logged and the
						// texts are joined: notes A then B give A, the separator string, then B.
						if (string.IsNullOrEmpty(newFam.Note))
						{
							newFam.Note = ImportNote();
						}
						else
						{
							LogMessage(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(37874));
							newFam.Note = newFam.Note + ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(37926) + ImportNote();
						}
						break;

					case 17:
						break;

					default:
						LogUnsupportedLine();
						break;
				}
			}

			// The family is added even when the loop ended right after the header.
			families.Add(newFam);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static void ReadNoteRecord()
		{
			if (!ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eiHO8S4Gj(872))
			{
				LogUnsupportedLine();
				GetNextLine();
				return;
			}

			int noteLevel = gedline.Level;
			string noteId = string.Empty;
			string noteText = string.Empty;

			// read note
			while (CanSeek() && !nextRecord)
			{
				// The header line gives the id, and its ExcessData becomes the start of the note
				// text.
				if (gedline.Tag == ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(37934) && gedline.Level == 0)
				{
					noteId = gedline.Data;
					noteText = noteText + gedline.ExcessData;
				}

				GetNextLine();

				if (gedline.Level <= noteLevel)
				{
					break;
				}

				if (gedline.Level != 1)
				{
					LogUnsupportedLine();
					continue;
				}

				// Unlike the family reader, lines with no tag and unknown tags are skipped without
				// logging.
				if (gedline.Tag == null)
				{
					continue;
				}

				if (noteTags == null)
				{
					Dictionary<string, int> tags = new Dictionary<string, int>(6);
					tags.Add(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(37946), 0);
					tags.Add(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(37958), 1);
					tags.Add(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(37970), 2);
					tags.Add(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(37982), 3);
					tags.Add(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(37992), 4);
					tags.Add(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(38004), 5);
					noteTags = tags;
				}

				int nTag;
				if (!noteTags.TryGetValue(gedline.Tag, out nTag))
				{
					continue;
				}

				// Entries 3–5 are known tags but have no case, so they are dropped.
				switch (nTag)
				{
					case 0:
						// Case 0 puts the separator string before the data, while case 1 appends
						// directly. For example, text "ab" followed by a case-1 line "cd" gives
						// "abcd".
						noteText = noteText + ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(38016) + gedline.Data;
						break;

					case 1:
						noteText = noteText + gedline.Data;
						break;

					case 2:
						ImportChangeDate();
						break;
				}
			}

			// The note is stored under its id, which stays empty if no header line matched.
			noteIdMap.Add(noteId, noteText);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static void ReadMultimediaRecord(DataCollection family)
		{
			if (!ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eiHO8S4Gj(876))
			{
				LogUnsupportedLine();
				GetNextLine();
				return;
			}

			MultimediaLink tempMediaLink = new MultimediaLink();
			// Unlike the other readers, the id comes from the current line before the loop, with
			// no tag check, and each pass starts by reading.
			tempMediaLink.Id = gedline.Data;
			int nlevel = gedline.Level;
			bool isBlob = false;
			SourceMediaType mediaType;

			// read media object
			while (CanSeek() && !nextRecord)
			{
				GetNextLine();

				if (gedline.Level <= nlevel)
				{
					break;
				}

				if (gedline.Level != 1)
				{
					LogUnsupportedLine();
					continue;
				}

				if (gedline.Tag == null)
				{
					continue;
				}

				// Eleven entries, values 0–10, matching the switch cases below.
				if (multimediaGedcomTags == null)
				{
					Dictionary<string, int> tags = new Dictionary<string, int>(11);
					tags.Add(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(38034), 0);
					tags.Add(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(38046), 1);
					tags.Add(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(38058), 2);
					tags.Add(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(38070), 3);
					tags.Add(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(38082), 4);
					tags.Add(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(38094), 5);
					tags.Add(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(38106), 6);
					tags.Add(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(38118), 7);
					tags.Add(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(38130), 8);
					tags.Add(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(38140), 9);
					tags.Add(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(38152), 10);
					multimediaGedcomTags = tags;
				}

				int nTag;
				if (!multimediaGedcomTags.TryGetValue(gedline.Tag, out nTag))
				{
					continue;
				}

				switch (nTag)
				{
					case 0:
						tempMediaLink.MultimediaFileReference = gedline.Data;
						break;

					case 1:
						tempMediaLink.MultimediaFormat = gedline.Data;
						break;

					case 2:
						tempMediaLink.DescriptiveTitle = gedline.Data;
						break;

					case 3:
						// Repeated notes are joined with a separator after a logged message, as in
						// the family reader.
						if (string.IsNullOrEmpty(tempMediaLink.Note))
						{
							tempMediaLink.Note = ImportNote();
						}
						else
						{
							LogMessage(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(38164));
							tempMediaLink.Note = tempMediaLink.Note + ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(38216) + ImportNote();
						}
						break;

					case 4:
						// Inline content: ImportNote's text is held in MultimediaFileReference
						// until the end of the record, where isBlob sends it to a file.
						tempMediaLink.MultimediaFileReference = ImportNote();
						isBlob = true;
						break;

					case 5:
						ImportChangeDate();
						break;

					case 6:
						{
							// Parsing ignores case, and an unknown name becomes
							// SourceMediaType.Blank.
							bool foundMediaType = Enum.TryParse<SourceMediaType>(gedline.Data, true, out mediaType);
							if (!foundMediaType)
							{
								mediaType = SourceMediaType.Blank;
							}
							tempMediaLink.MediaType = mediaType;
							break;
						}

					case 7:
						// Accepted only when the record itself started at level 3; for a record at
						// any other level the line is logged.
						if (nlevel != 3)
						{
							LogUnsupportedLine();
						}
						else
						{
							Enum.TryParse<SourceMediaType>(gedline.Data, true, out mediaType);
							tempMediaLink.MediaType = mediaType;
						}
						break;

					case 8:
					case 9:
					case 10:
						// These three tags are recognised but only logged.
						LogUnsupportedLine();
						break;
				}
			}

			if (isBlob)
			{
				// The target name is a temp name, then a separator string, then the file-name part
				// of MultimediaFormat. The blob text is written there and the link is pointed at
				// that file.
				string blobTempName = FoldersManager.GetTempFileName(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(38224))
					+ ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(38236)
					+ System.IO.Path.GetFileName(tempMediaLink.MultimediaFormat);
				GedcomBlob.ConvertBlobToFile(tempMediaLink.MultimediaFileReference, blobTempName);
				tempMediaLink.MultimediaFileReference = blobTempName;
			}

			// Every record that passed the check reaches ImportFile, with or without a file
			// reference.
			ImportFile(family, null, tempMediaLink, false);
		}
	}
}
