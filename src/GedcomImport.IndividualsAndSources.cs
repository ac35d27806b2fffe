/*
 * Reads GEDCOM individual and source records into a DataCollection, one record per call. Each
 * reader creates a new object and pulls lines through GetNextLine until nextRecord is set or a
 * line's level is no deeper than the record's starting level. Each level-1 tag is turned into a
 * case number through a static dictionary, and a switch acts on that number. Both readers depend
 * on the shared parser state gedline and on personIdMap or sourceIdMap, which link GEDCOM
 * identifiers to the objects' Ids. The finished person or source is added to the collection only
 * after its whole record has been read.
 */
#pragma warning disable CA1416

using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Telvozo.MyFamilyTree
{
    public partial class GedcomImport
    {
        /// <summary>
        /// Maps each accepted individual tag to a switch case. Some tags share a number so they run
        /// through one branch; for example SSN, TITL, RFN, _SIBO, NPFX and NSFX all map to 41 and
        /// become attribute facts. The dictionary is built lazily on the first level-1 individual
        /// line and then reused for every later record.
        /// </summary>
        private static Dictionary<string, int> dictionaryIndiTagSortOrder;
        /// <summary>
        /// Maps each source-record tag to a switch case in the same way, also built on first use.
        /// Tags that are not in it are skipped without logging.
        /// </summary>
        private static Dictionary<string, int> dictionaryGlobalTagSortOrder;

        /// <summary>
        /// Builds one Person from the current record and adds it to family.PeopleCollection. Only
        /// level-1 lines with a known tag change the person. A line at any other level, a null tag
        /// or a tag missing from the dictionary goes to LogUnsupportedLine and is skipped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ReadIndividualRecord(DataCollection family)
        {
            Person person;
            int gLevel;
            bool hasBirthFact = false, hasDeathFact = false;
            IndividualFact factBirth, factDeath;
            HairColor hairColor;
            EyeColor eyeColorRight, eyeColorLeft;
            BloodGroup bloodGroup;
            HaplogroupY haplogroupY;
            HaplogroupM haplogroupM;
            int tagIndex;

            person = new Person();
            // The BIRT and DEAT branches below overwrite indexes 0 and 1 of this seeded list, so
            // those slots must already exist before the loop starts.
            person.Facts.AddDefaultFacts();
            // This is the level of the record's header line; the first later line at this level or
            // shallower ends the record.
            gLevel = gedline.Level;

            while (CanSeek() && !nextRecord)
            {
                // While still on the header line (level 0, empty tag), the line's data is stored
                // against the new person's Id. Dictionary.Add throws if that key is already
                // present.
                if (gedline.Tag == "" && gedline.Level == 0)
                    personIdMap.Add(gedline.Data, person.Id);

                // The reader advances first and tests second. A line at or above gLevel belongs to
                // the next record, so the loop breaks without handling it.
                GetNextLine();
                if (gedline.Level <= gLevel)
                    break;

                if (gedline.Level != 1 || gedline.Tag == null)
                {
                    LogUnsupportedLine();
                    continue;
                }

                if (dictionaryIndiTagSortOrder == null)
                {
                    dictionaryIndiTagSortOrder = new Dictionary<string, int>(63)
                    {
                        {"RESN",  0},
                        {"NAME",  1},
                        {"SEX",  2},
                        {"BIRT",  3},
                        {"DEAT",  4},
                        {"BURI",  5},
                        {"CREM",  6},
                        {"ADOP",  7},
                        {"BAPM",  8},
                        {"BARM",  9},
                        {"BASM",  10},
                        {"BLES",  11},
                        {"CHR",  12},
                        {"CHRA",  13},
                        {"CONF",  14},
                        {"FCOM",  15},
                        {"ORDN",  16},
                        {"NATU",  17},
                        {"EMIG",  18},
                        {"IMMI",  19},
                        {"CENS",  20},
                        {"PROB",  21},
                        {"WILL",  22},
                        {"GRAD",  23},
                        {"RETI",  24},
                        {"EDUC",  25},
                        {"OCCU",  26},
                        {"RESI",  27},
                        {"_CIRC",  27},
                        {"FAMC",  28},
                        {"FAMS",  29},
                        {"AFN",  30},
                        {"CAST",  31},
                        {"DSCR",  32},
                        {"EVEN",  33},
                        {"FACT",  34},
                        {"IDNO",  35},
                        {"NATI",  36},
                        {"NCHI",  37},
                        {"NMR",  38},
                        {"PROP",  39},
                        {"RELI",  40},
                        {"SSN",  41},
                        {"TITL",  41},
                        {"RFN",  41},
                        {"_SIBO",  41},
                        {"NPFX",  41},
                        {"NSFX",  41},
                        {"NOTE",  42},
                        {"OBJE",  43},
                        {"BAPL",  44},
                        {"CONL",  45},
                        {"ENDL",  46},
                        {"SLGC",  47},
                        {"WAC",  48},
                        {"SLGS",  48},
                        {"CHAN",  49},
                        {"ANCI",  50},
                        {"HAIR",  51},
                        {"EYEC",  52},
                        {"BLOO",  54},
                        {"_HAPY",  55},
                        {"_HAPM",  56}
                    };
                }

                // An unknown tag is logged and skipped; in this reader no line reaches the switch
                // without a dictionary hit.
                if (!dictionaryIndiTagSortOrder.TryGetValue(gedline.Tag, out tagIndex))
                {
                    LogUnsupportedLine();
                    continue;
                }

                switch (tagIndex)
                {
                    case 0:
                        person.Privacy = GedcomTypeHelper.GetRestriction(gedline.Data);
                        break;
                    case 1:
                        person.Names.Names.Add(ImportName(family, person));
                        break;
                    case 2:
                        person.Biology.Gender = GedcomTypeHelper.GetGender(gedline.Data);
                        break;
                    case 3:
                        // Only the first BIRT becomes the primary birth. For example, with two
                        // BIRT lines the first replaces Facts[0] with IsPrimary set to true, and
                        // the second is appended as it was imported.
                        factBirth = ImportIndividualFact(family, person);
                        if (hasBirthFact)
                        {
                            person.Facts.Add(factBirth);
                        }
                        else
                        {
                            factBirth.IsPrimary = true;
                            hasBirthFact = true;
                            person.Facts[0] = factBirth;
                        }
                        break;
                    case 4:
                        // Any DEAT line marks the person as not living, whatever the fact
                        // contains. The first DEAT fills slot 1 the same way BIRT fills slot 0.
                        person.IsLiving = false;
                        factDeath = ImportIndividualFact(family, person);
                        if (hasDeathFact)
                        {
                            person.Facts.Add(factDeath);
                        }
                        else
                        {
                            factDeath.IsPrimary = true;
                            hasDeathFact = true;
                            person.Facts[1] = factDeath;
                        }
                        break;
                    // BURI and CREM also clear IsLiving, but they are appended as ordinary facts
                    // and never fill the death slot.
                    case 5:
                    case 6:
                        person.IsLiving = false;
                        person.Facts.Add(ImportIndividualFact(family, person));
                        break;
                    case 7:
                    case 8:
                    case 9:
                    case 10:
                    case 11:
                    case 12:
                    case 13:
                    case 14:
                    case 15:
                    case 16:
                    case 17:
                    case 18:
                    case 19:
                    case 20:
                    case 21:
                    case 22:
                    case 23:
                    case 24:
                    case 25:
                    case 26:
                    case 27:
                        // Case 27 covers both RESI and _CIRC, so both are imported as ordinary
                        // individual facts.
                        person.Facts.Add(ImportIndividualFact(family, person));
                        break;
                    case 28:
                        // FAMC is handed to ImportFamc with the person rather than stored as a
                        // fact.
                        ImportFamc(person);
                        break;
                    case 29:
                    // FAMS (29) and ANCI (50) are accepted and ignored, so they are not logged as
                    // unsupported.
                    case 50:
                        break;
                    case 30:
                    case 31:
                    case 32:
                    case 33:
                    case 34:
                    case 35:
                    case 36:
                    case 37:
                    case 38:
                    case 39:
                    case 40:
                    case 41:
                        // Cases 30 to 41 become attribute facts, including the group of tags that
                        // all share 41.
                        person.Facts.Add(ImportAttributeFact(family, person));
                        break;
                    case 42:
                        // The first NOTE creates the Story, and each later NOTE is appended to the
                        // existing story text.
                        if (!person.HasStory)
                        {
                            person.Story = new Story();
                            person.Story.GedcomImportStoryText = ImportNote();
                        }
                        else
                        {
                            LogMessage("");
                            person.Story.GedcomImportStoryText += "" + ImportNote();
                        }
                        break;
                    case 43:
                        ImportMultimediaLink(family, person);
                        break;
                    case 44:
                    case 45:
                    case 46:
                    case 47:
                    case 48:
                        // BAPL, CONL, ENDL, SLGC, WAC and SLGS go into the separate LDSFacts list;
                        // WAC and SLGS share case 48.
                        person.LDSFacts.Add(ImportLDSFact(family, person));
                        break;
                    case 49:
                        ImportChangeDate();
                        break;
                    case 51:
                        // If the data does not name an enum member (case is ignored), TryParse
                        // leaves the out value at the enum's default. That default is still
                        // assigned and replaces any earlier value.
                        Enum.TryParse(gedline.Data, true, out hairColor);
                        person.Biology.HairColor = hairColor;
                        break;
                    case 52:
                        // EYEC sets the left eye colour.
                        Enum.TryParse(gedline.Data, true, out eyeColorLeft);
                        person.Biology.LeftEyeColor = eyeColorLeft;
                        break;
                    case 53:
                        Enum.TryParse(gedline.Data, true, out eyeColorRight);
                        person.Biology.RightEyeColor = eyeColorRight;
                        break;
                    case 54:
                        Enum.TryParse(gedline.Data, true, out bloodGroup);
                        person.Biology.BloodGroup = bloodGroup;
                        break;
                    case 55:
                        // _HAPY and _HAPM follow the same parse-then-assign pattern, so unparsable
                        // text also stores the default value.
                        Enum.TryParse(gedline.Data, true, out haplogroupY);
                        person.Biology.HaplogroupY = haplogroupY;
                        break;
                    case 56:
                        Enum.TryParse(gedline.Data, true, out haplogroupM);
                        person.Biology.HaplogroupM = haplogroupM;
                        break;
                    default:
                        LogUnsupportedLine();
                        break;
                }
            }

            // The person is added only after the loop, so it joins the collection with every line
            // of its record applied.
            family.PeopleCollection.AddWithoutUpdate(person);
        }

        /// <summary>
        /// Builds one Source from the current record and adds it to family.SourceCollection.
        /// Deeper-level lines and REFN/RIN are logged; null or unknown tags are skipped silently.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ReadSourceRecord(DataCollection family)
        {
            Source source = new Source();
            int glevel = gedline.Level;
            int tagIndex;

            while (CanSeek() && !nextRecord)
            {
                // On the level-0 SOUR header, an Id already mapped to this identifier is reused.
                // Otherwise the new source's own Id is recorded for it.
                if (gedline.Tag == "SOUR" && gedline.Level == 0)
                {
                    if (sourceIdMap.ContainsKey(gedline.Data))
                        source.Id = sourceIdMap[gedline.Data];
                    else
                        sourceIdMap.Add(gedline.Data, source.Id);
                }

                // The reader advances and then stops at the first line at or above the header
                // level, exactly as in ReadIndividualRecord.
                GetNextLine();
                if (gedline.Level <= glevel)
                    break;

                if (gedline.Level != 1)
                {
                    LogUnsupportedLine();
                    continue;
                }

                // A level-1 line without a tag is skipped without being logged.
                if (gedline.Tag == null)
                    continue;

                if (dictionaryGlobalTagSortOrder == null)
                {
                    dictionaryGlobalTagSortOrder = new Dictionary<string, int>(13)
                    {
                        {"AUTH",   0},
                        {"TITL",   1},
                        {"ABBR",   2},
                        {"REPO",   3},
                        {"PUBL",   4},
                        {"TEXT",   5},
                        {"NOTE",   6},
                        {"OBJE",   7},
                        {"DATA",   8},
                        {"CHAN",   9},
                        {"DATE",   10},
                        {"REFN",   11},
                        {"RIN",   12}
                    };
                }

                if (!dictionaryGlobalTagSortOrder.TryGetValue(gedline.Tag, out tagIndex))
                    continue;

                switch (tagIndex)
                {
                    case 0:
                        // AUTH, TITL, PUBL and TEXT are read through ImportNote, while ABBR takes
                        // the line's data as it is.
                        source.Author = ImportNote();
                        break;
                    case 1:
                        source.Title = ImportNote();
                        break;
                    case 2:
                        source.Abbreviation = gedline.Data;
                        break;
                    case 3:
                        // REPO is handed to ImportSourceRepository together with the source.
                        ImportSourceRepository(source);
                        break;
                    case 4:
                        source.Publisher = ImportNote();
                        break;
                    case 5:
                        source.Text = ImportNote();
                        break;
                    case 6:
                        // A second NOTE is appended after a separator line. For example, notes "A"
                        // and "B" give "A\r\n--NOTE import--\r\nB".
                        if (string.IsNullOrEmpty(source.Note))
                        {
                            source.Note = ImportNote();
                        }
                        else
                        {
                            LogMessage("Import error: Missing Source Abbreviation");
                            source.Note += "\r\n--NOTE import--\r\n" + ImportNote();
                        }
                        break;
                    case 7:
                        // Multimedia links are imported with null in the person argument.
                        ImportMultimediaLink(family, null);
                        break;
                    case 8:
                        // DATA is handed to ImportSourceData together with the source.
                        ImportSourceData(source);
                        break;
                    case 9:
                        ImportChangeDate();
                        break;
                    // REFN and RIN are logged as unsupported, while DATE (10) falls to the default
                    // case and is dropped silently.
                    case 11:
                    case 12:
                        LogUnsupportedLine();
                        break;
                    default:
                        break;
                }
            }

            // The source is added once its record ends, using the Id chosen on the header line.
            family.SourceCollection.Add(source);
        }
    }
}
