/*
 * Reads GEDCOM-style sub-records for addresses, notes and individual facts from a shared static
 * line cursor (gedline, nextRecord, GetNextLine, MoveNextItem). Each importer records the level of
 * the line it starts on, then pulls following lines until nextRecord is set, CanSeek fails or
 * MoveNextItem returns true for that level. ImportIndividualFact delegates to ImportNote,
 * ImportAddress and the other importers, which advance the same cursor, so control returns to the
 * fact loop at whatever line they stopped on. Lines the switches do not handle are logged, not
 * kept.
 */
using System;

namespace Telvozo.MyFamilyTree
{
    public partial class GedcomImport
    {
        /// <summary>
        /// Builds an Address from the current line and the lines after it. Multi-valued contact
        /// fields are joined into one string with a literal tag text as the separator.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static Address ImportAddress()
        {
            Address theAddress = new Address();
            int addrLevel = gedline.Level;
            String tag = null;
            // The current line's data seeds Line1, so an address given only inline still has its
            // first line.
            theAddress.Line1 = gedline.Data;
            while (CanSeek())
            {
                if (nextRecord)
                {
                    break;
                }
                GetNextLine();
                // Phone, fax, email and web tags skip the MoveNextItem check through
                // short-circuiting, so they never end the address loop. Any other tag ends it when
                // MoveNextItem(addrLevel) returns true.
                if (gedline.Tag != "PHON" && gedline.Tag != "_PHONE" && gedline.Tag != "FAX" &&
                    gedline.Tag != "EMAIL" && gedline.Tag != "_EMAIL" && gedline.Tag != "WWW" &&
                    gedline.Tag != "URL" && MoveNextItem(addrLevel))
                {
                    break;
                }
                tag = gedline.Tag;
                switch (tag)
                {
                    case "NAME":
                        // NAME text is appended to Line1, not stored separately. For example,
                        // Line1 "12 High St" with NAME "Home" becomes "12 High St_NAMEHome".
                        theAddress.Line1 = String.Concat(theAddress.Line1, "_NAME", gedline.Data);
                        break;
                    case "ADDR":
                        // ADDR and ADR1 overwrite Line1, which discards any NAME text appended
                        // earlier.
                        theAddress.Line1 = gedline.Data;
                        break;
                    case "ADR1":
                        theAddress.Line1 = gedline.Data;
                        break;
                    case "ADR2":
                        theAddress.Line2 = gedline.Data;
                        break;
                    case "ADR3":
                        theAddress.Line3 = gedline.Data;
                        break;
                    case "CITY":
                        theAddress.City = gedline.Data;
                        break;
                    case "STAE":
                        theAddress.State = gedline.Data;
                        break;
                    case "POST":
                        theAddress.PostalCode = gedline.Data;
                        break;
                    case "CTRY":
                        theAddress.Country = gedline.Data;
                        break;
                    case "PHON":
                    case "_PHONE":
                        // Empty values are skipped. For example, PHON "123" then _PHONE "456"
                        // gives Phone "123PHON456". Fax, email and web follow the same pattern
                        // with their own separator text.
                        if (!String.IsNullOrEmpty(gedline.Data))
                        {
                            if (String.IsNullOrEmpty(theAddress.Phone))
                            {
                                theAddress.Phone = gedline.Data;
                            }
                            else
                            {
                                theAddress.Phone = String.Concat(theAddress.Phone, "PHON", gedline.Data);
                            }
                        }
                        break;
                    case "FAX":
                        if (!String.IsNullOrEmpty(gedline.Data))
                        {
                            if (String.IsNullOrEmpty(theAddress.Fax))
                            {
                                theAddress.Fax = gedline.Data;
                            }
                            else
                            {
                                theAddress.Fax = String.Concat(theAddress.Fax, "FAX", gedline.Data);
                            }
                        }
                        break;
                    case "EMAIL":
                    case "_EMAIL":
                        if (!String.IsNullOrEmpty(gedline.Data))
                        {
                            if (String.IsNullOrEmpty(theAddress.Email))
                            {
                                theAddress.Email = gedline.Data;
                            }
                            else
                            {
                                theAddress.Email = String.Concat(theAddress.Email, "EMAIL", gedline.Data);
                            }
                        }
                        break;
                    case "WWW":
                    case "URL":
                        if (!String.IsNullOrEmpty(gedline.Data))
                        {
                            if (String.IsNullOrEmpty(theAddress.WWW))
                            {
                                theAddress.WWW = gedline.Data;
                            }
                            else
                            {
                                theAddress.WWW = String.Concat(theAddress.WWW, "WWW", gedline.Data);
                            }
                        }
                        break;
                    default:
                        LogUnsupportedLine();
                        break;
                }
            }
            return theAddress;
        }

        /// <summary>
        /// Collects a note, starting with the current line's data and adding continuation lines
        /// until MoveNextItem(noteLevel) returns true. It returns null if the starting line had
        /// null data and nothing was appended.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string ImportNote()
        {
            string note = null;
            int noteLevel = gedline.Level;
            string tag = null;
            note = gedline.Data;
            while (CanSeek())
            {
                if (nextRecord)
                {
                    break;
                }
                GetNextLine();
                if (MoveNextItem(noteLevel))
                {
                    break;
                }
                // Lines with a null tag are skipped without being logged.
                if ((tag = gedline.Tag) == null)
                {
                    continue;
                }
                if (tag == "CONT")
                {
                    // CONT adds "_NOTE" between parts, and CONC joins them directly. For example,
                    // "abc", CONT "def", CONC "gh" gives "abc_NOTEdefgh". Tags other than CONT,
                    // CONC and NOTE are dropped without a log entry.
                    note = String.Concat(note, "_NOTE", gedline.Data);
                }
                else if (tag == "CONC")
                {
                    note = String.Concat(note, gedline.Data);
                }
                else if (tag == "NOTE")
                {
                    LogUnsupportedLine();
                }
            }
            return note;
        }

        /// <summary>
        /// Reads one fact for a person. The fact's Tag is taken from the line it starts on. Direct
        /// children at factLevel + 1 fill fields through the switch. Deeper lines only capture
        /// adoption detail. After the loop, the adoption map and the living flag are set from the
        /// fact's Tag.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static IndividualFact ImportIndividualFact(DataCollection family, Person person)
        {
            IndividualFact theFact = new IndividualFact();
            string familyId = string.Empty;
            string adop = string.Empty;
            int factLevel = gedline.Level;
            string factCategory = null;
            string tag = null;
            theFact.Tag = gedline.Tag;
            while (CanSeek())
            {
                if (nextRecord)
                {
                    break;
                }
                GetNextLine();
                if (MoveNextItem(factLevel))
                {
                    break;
                }
                // Any line whose level is not exactly one below the fact is handled here.
                // ADOPTION_DETAIL_TAG keeps its data for the map entry added after the loop.
                // IGNORED_DETAIL_TAG is dropped silently, and every other tag is logged.
                if (factLevel + 1 != gedline.Level)
                {
                    tag = gedline.Tag;
                    if (tag == "ADOPTION_DETAIL_TAG")
                    {
                        adop = gedline.Data;
                    }
                    else if (tag != "IGNORED_DETAIL_TAG")
                    {
                        LogUnsupportedLine();
                    }
                    continue;
                }
                factCategory = gedline.Tag;
                switch (factCategory)
                {
                    case "IGNORED_TAG":
                        break;
                    case "DATE_TAG":
                        theFact.FactDate = GedcomTypeHelper.GetDate(gedline.Data);
                        break;
                    case "TIME_TAG":
                        // The time is applied to whatever FactDate holds at this point, so it
                        // depends on a DATE_TAG line having been read earlier in the same fact.
                        GedcomDateHelper.GetTime(theFact.FactDate, gedline.Data);
                        break;
                    case "PLACE_TAG":
                        // ImportPlace receives the fact's existing PlaceDetails object rather than
                        // returning a new one.
                        ImportPlace(theFact.PlaceDetails);
                        break;
                    case "AGENCY_TAG":
                        theFact.ResponsibleAgency = gedline.Data;
                        break;
                    case "CAUSE_TAG":
                        theFact.Cause = gedline.Data;
                        break;
                    case "NOTE_TAG":
                        // The first note is stored as is. Each later note is logged, then appended
                        // after the separator text.
                        if (String.IsNullOrEmpty(theFact.Note))
                        {
                            theFact.Note = ImportNote();
                        }
                        else
                        {
                            LogMessage("NOTE_MESSAGE");
                            theFact.Note = String.Concat(theFact.Note, "NOTE_SEPARATOR", ImportNote());
                        }
                        break;
                    case "SOURCE_TAG":
                        // ImportCitation, ImportMultimediaLink and ImportAddress read further
                        // lines through the shared cursor. The loop resumes from the line each of
                        // them leaves current.
                        theFact.Citations.Citations.Add(ImportCitation(family, person));
                        break;
                    case "MEDIA_TAG":
                        ImportMultimediaLink(family, person);
                        break;
                    case "ADDRESS_TAG":
                        theFact.Addresses.Addresses.Add(ImportAddress());
                        break;
                    case "CONTACT_TAG_1":
                    case "CONTACT_TAG_2":
                    case "CONTACT_TAG_3":
                        LogMessage("Unsupported GEDCOM fact");
                        break;
                    case "FAMILY_TAG":
                        familyId = gedline.Data;
                        break;
                    case "UNSUPPORTED_TAG":
                        LogUnsupportedLine();
                        break;
                    default:
                        LogUnsupportedLine();
                        break;
                }
            }
            // The map key is the person Id followed directly by the family id. For example, "I1"
            // and "F2" give "I1F2". Without a FAMILY_TAG line, familyId stays empty, so the key is
            // just the person Id. The value is an empty string when no adoption detail was seen.
            if (theFact.Tag == "ADOPTION_FACT_TAG")
            {
                adopFamMap.Add(String.Concat(person.Id, familyId), adop);
            }
            // These three fact tags are marked as not applying to a living person. All other facts
            // keep their default IsLivingFact value.
            if (theFact.Tag == "NON_LIVING_FACT_TAG_1" || theFact.Tag == "NON_LIVING_FACT_TAG_2" || theFact.Tag == "NON_LIVING_FACT_TAG_3")
            {
                theFact.IsLivingFact = false;
            }
            return theFact;
        }
    }
}
