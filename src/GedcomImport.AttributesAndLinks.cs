/*
 * Reads attribute facts, change-date blocks and child-to-family links from a GEDCOM line stream
 * held in shared static state (gedline, nextRecord). It also turns multimedia references into
 * photos, audio/video items or attachments, and finally wires up spouse, parent-child and sibling
 * relationships. Each import method notes the level of the current line, then pulls lines with
 * GetNextLine until MoveNextItem reports that the block at that level has ended or CanSeek stops.
 * ImportFamc fills adopPediMap under person-plus-family keys, and ConnectFamilyRecords reads them
 * back together with adopFamMap, so links must be imported before families are connected.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telvozo.MyFamilyTree
{
    public partial class GedcomImport
    {
        /// <summary>
        /// Skips a change-date block: the opening line and every subordinate line are logged as
        /// unsupported, and the method returns once MoveNextItem says the block at the starting
        /// level is finished.
        /// </summary>
        private static void ImportChangeDate()
        {
            LogUnsupportedLine();
            int level = gedline.Level;

            while (CanSeek() && !nextRecord)
            {
                GetNextLine();
                if (MoveNextItem(level))
                    return;

                LogUnsupportedLine();
            }
        }

        /// <summary>
        /// Builds an attribute fact from the current line and its direct subordinates, marking it
        /// as a living fact; only an EVEN tag copies the line's data into Details.
        /// </summary>
        private static AttributeFact ImportAttributeFact(DataCollection family, Person person)
        {
            AttributeFact fact = new AttributeFact();
            int level = gedline.Level;

            fact.Tag = gedline.Tag;
            if (UtilitiesMethods.IsEqual(gedline.Tag, Tg.EVEN))
                fact.Details = gedline.Data;
            fact.IsLivingFact = true;

            while (CanSeek() && !nextRecord)
            {
                GetNextLine();
                if (MoveNextItem(level))
                    break;

                // Only lines exactly one level below the fact are handled; deeper lines are passed
                // over here without being logged.
                if (level + 1 != gedline.Level)
                    continue;

                switch (gedline.Tag)
                {
                    // VALU is read but not stored; it only produces a log entry.
                    case Tg.VALU:
                        LogMessage("");
                        break;
                    case Tg.DATE:
                        fact.FactDate = GedcomTypeHelper.GetDate(gedline.Data);
                        break;
                    case Tg.TIME:
                        // The time is applied to whatever FactDate holds at this point, so a TIME
                        // line that comes before DATE does not see the later date.
                        GedcomDateHelper.GetTime(fact.FactDate, gedline.Data);
                        break;
                    case Tg.PLAC:
                        ImportPlace(fact.PlaceDetails);
                        break;
                    case Tg.AGNC:
                        fact.ResponsibleAgency = gedline.Data;
                        break;
                    case Tg.CAUS:
                        fact.Cause = gedline.Data;
                        break;
                    case Tg.NOTE:
                        // The first note is assigned directly; each further NOTE is appended after
                        // Fact.NewLine, so notes "A" then "B" become "A", NewLine, "B", and a log
                        // entry is written.
                        if (string.IsNullOrEmpty(fact.Note))
                        {
                            fact.Note = ImportNote();
                        }
                        else
                        {
                            LogMessage("");
                            fact.Note = string.Concat(fact.Note, Fact.NewLine, ImportNote());
                        }
                        break;
                    case Tg.SOUR:
                        fact.Citations.Citations.Add(ImportCitation(family, person));
                        break;
                    case Tg.OBJE:
                        // The link is handed to ImportMultimediaLink with the family and person;
                        // nothing is stored on the fact itself.
                        ImportMultimediaLink(family, person);
                        break;
                    case Tg.ADDR:
                        fact.Addresses.Addresses.Add(ImportAddress());
                        break;
                    case Tg.PHON:
                        LogMessage("");
                        break;
                    case Tg.EMAIL:
                    // EMAIL, FAX and WWW share the default branch and are only logged as
                    // unsupported.
                    case Tg.FAX:
                    case Tg.WWW:
                    default:
                        LogUnsupportedLine();
                        break;
                }
            }

            return fact;
        }

        /// <summary>
        /// Records the pedigree of a child-to-family link; the family id comes from the data of the
        /// opening line.
        /// </summary>
        private static void ImportFamc(Person p)
        {
            int level = gedline.Level;
            string pedigree = string.Empty;
            string familyId = gedline.Data;

            while (CanSeek() && !nextRecord)
            {
                GetNextLine();
                if (MoveNextItem(level))
                    break;

                // Only a PEDI line under the family link sets the pedigree; a later PEDI line
                // replaces an earlier one, and everything else is logged as unsupported.
                if (gedline.Tag == Tg.PEDI)
                    pedigree = gedline.Data;
                else
                    LogUnsupportedLine();
            }

            // The key is the person id joined to the family id with no separator, matching the key
            // built in ConnectFamilyRecords. With no PEDI line an empty pedigree is stored, which
            // later leaves the child Natural.
            adopPediMap.Add(p.Id + familyId, pedigree);
        }

        /// <summary>
        /// Creates a media item when CheckFileExists passes. The type is tested in order photo,
        /// audio/video, then attachment, so a file accepted by more than one test takes the first
        /// matching branch.
        /// </summary>
        private static void ImportFile(DataCollection family, Person person, MultimediaLink m, bool isPerson)
        {
            if (!CheckFileExists(m))
                return;

            string fileName = m.MultimediaFileReference;
            bool isPhoto = Photo.IsValidImageFile(fileName);
            bool isAttachment = FileExtensions.IsAttachmentFileSupported(fileName);
            bool isAudioVideo = FileExtensions.IsAudioVideoFileSupported(fileName);

            if (isPhoto)
            {
                Photo photo = new Photo(fileName);
                photo.Title = m.DescriptiveTitle;
                photo.Description = m.Note;

                // For a person import the item is linked to that person, and the method returns
                // before the collection add and the objectIdMap scan below.
                if (isPerson && person != null)
                {
                    photo.Link(person);
                    return;
                }

                family.PhotoCollection.Add(photo);
                // Otherwise the item joins the family collection and is linked to each person
                // whose objectIdMap entry holds this multimedia id; the person id is the text
                // before the first '|' in the key, so "I12|3" gives "I12".
                foreach (KeyValuePair<string, string> pair in objectIdMap)
                {
                    if (pair.Value == m.Id)
                        photo.Link(family.PeopleCollection.Find(pair.Key.Split('|')[0]));
                }
            }
            else if (isAudioVideo)
            {
                // Same handling as the photo branch, using the audio/video collection.
                AudioVideo audioVideo = new AudioVideo(fileName);
                audioVideo.Title = m.DescriptiveTitle;
                audioVideo.Description = m.Note;

                if (isPerson && person != null)
                {
                    audioVideo.Link(person);
                    return;
                }

                family.AudioVideoCollection.Add(audioVideo);
                foreach (KeyValuePair<string, string> pair in objectIdMap)
                {
                    if (pair.Value == m.Id)
                        audioVideo.Link(family.PeopleCollection.Find(pair.Key.Split('|')[0]));
                }
            }
            else if (isAttachment)
            {
                // Same handling as the photo branch, using the attachment collection.
                Attachment attachment = new Attachment(fileName);
                attachment.Title = m.DescriptiveTitle;
                attachment.Description = m.Note;

                if (isPerson && person != null)
                {
                    attachment.Link(person);
                    return;
                }

                family.AttachmentCollection.Add(attachment);
                foreach (KeyValuePair<string, string> pair in objectIdMap)
                {
                    if (pair.Value == m.Id)
                        attachment.Link(family.PeopleCollection.Find(pair.Key.Split('|')[0]));
                }
            }
        }

        /// <summary>
        /// Turns the parsed family records into relationships, mapping GEDCOM person ids to people
        /// through personIdMap.
        /// </summary>
        private static void ConnectFamilyRecords(DataCollection family)
        {
            foreach (Fam fam in families)
            {
                // An empty or unmapped husband or wife id yields null, so that side of the family
                // is left out of every step below.
                Person husband = string.IsNullOrEmpty(fam.Husb) || !personIdMap.ContainsKey(fam.Husb) ? null : family.PeopleCollection.Find(personIdMap[fam.Husb]);
                Person wife = string.IsNullOrEmpty(fam.Wife) || !personIdMap.ContainsKey(fam.Wife) ? null : family.PeopleCollection.Find(personIdMap[fam.Wife]);

                if (husband != null && wife != null)
                {
                    SpouseModifier modifier = fam.IsCurrent ? SpouseModifier.Current : SpouseModifier.Former;

                    // A spouse relationship is added in each direction only if none exists yet, so
                    // a second family record for the same couple adds nothing, and the first
                    // record's marriage, divorce, facts and note are kept.
                    if (husband.GetSpouseRelationship(wife) == null)
                    {
                        SpouseRelationship relationship = new SpouseRelationship(wife, modifier);
                        relationship.Marriage = fam.Marriage;
                        relationship.Divorce = fam.Divorce;
                        CollectionExtensions.AddRange<Fact>(relationship.LDSFacts, fam.LDSFacts);
                        CollectionExtensions.AddRange<Fact>(relationship.Facts, fam.Facts);
                        husband.Relationships.Add(relationship);
                        relationship.Note = fam.Note;
                    }

                    if (wife.GetSpouseRelationship(husband) == null)
                    {
                        SpouseRelationship relationship = new SpouseRelationship(husband, modifier);
                        relationship.Marriage = fam.Marriage;
                        relationship.Divorce = fam.Divorce;
                        CollectionExtensions.AddRange<Fact>(relationship.LDSFacts, fam.LDSFacts);
                        CollectionExtensions.AddRange<Fact>(relationship.Facts, fam.Facts);
                        wife.Relationships.Add(relationship);
                        relationship.Note = fam.Note;
                    }
                }

                foreach (Famc famc in fam.Children)
                {
                    // Children whose ids were never mapped to a person are skipped.
                    if (!personIdMap.ContainsKey(famc.Child))
                        continue;

                    Person child = family.PeopleCollection.Find(personIdMap[famc.Child]);
                    string key = child.Id + fam.Id;
                    string adoptedBy = adopFamMap.ContainsKey(key) ? adopFamMap[key] : string.Empty;
                    string pedigree = adopPediMap.ContainsKey(key) ? adopPediMap[key] : string.Empty;

                    ParentChildModifier pedigreeModifier = ParentChildModifier.Natural;
                    ParentChildModifier motherModifier = ParentChildModifier.Natural;
                    ParentChildModifier fatherModifier = ParentChildModifier.Natural;

                    // An empty or unrecognised pedigree leaves the modifier Natural.
                    switch (pedigree.ToUpper())
                    {
                        case Tg.PediAdopted:
                            pedigreeModifier = ParentChildModifier.Adopted;
                            break;
                        case Tg.PediNatural:
                            pedigreeModifier = ParentChildModifier.Natural;
                            break;
                        case Tg.PediWitness:
                            pedigreeModifier = ParentChildModifier.Witness;
                            break;
                        case Tg.PediFoster:
                            pedigreeModifier = ParentChildModifier.Foster;
                            break;
                    }

                    // The pedigree applies only to the parents named by adoptedBy. For example, a
                    // pedigree matching Tg.PediAdopted and adoptedBy matching Tg.AdopWife give
                    // mother Adopted and father Natural; an empty adoptedBy keeps both Natural
                    // even for a foster pedigree.
                    switch (adoptedBy.ToUpper())
                    {
                        case Tg.AdopBoth:
                            motherModifier = pedigreeModifier;
                            fatherModifier = pedigreeModifier;
                            break;
                        case Tg.AdopWife:
                            motherModifier = pedigreeModifier;
                            break;
                        case Tg.AdopHusband:
                            fatherModifier = pedigreeModifier;
                            break;
                    }

                    // The child is linked to each parent that exists, so a family with only one
                    // mapped parent still gets a parent-child link.
                    if (wife != null)
                        family.PeopleCollection.AddChild(wife, child, motherModifier);
                    if (husband != null)
                        family.PeopleCollection.AddChild(husband, child, fatherModifier);

                    if (husband != null && wife != null)
                    {
                        // Siblings are the natural children shared by both parents. The current
                        // child is removed from that list so it is not made its own sibling, and
                        // each remaining child is then linked to it.
                        List<Person> siblings = husband.NaturalChildren.Intersect(wife.NaturalChildren).ToList();
                        if (siblings.Contains(child))
                            siblings.Remove(child);

                        foreach (Person sibling in siblings)
                            family.PeopleCollection.AddSibling(child, sibling);
                    }
                }
            }
        }
    }
}
