/*
 * Parses GEDCOM-style provenance records by walking a shared line cursor. Each reader saves the
 * level of the current line, then calls GetNextLine until a line at or above that level appears,
 * nextRecord is set or CanSeek fails. Repository records and source repository citations share
 * repositoryIdMap, so a cross-reference seen first in either place resolves to one repository Id.
 * Submitter lines fill family.Author only for the record whose id equals _submitterId, and
 * submission and header-source content is read and logged as unsupported. Child tags are compared
 * with strings from ProtectedStrings.Get, and many unknown lines go to LogUnsupportedLine.
 */
namespace Telvozo.MyFamilyTree
{
    using System;
    using System.Runtime.CompilerServices;

    public partial class GedcomImport
    {
        /// <summary>
        /// Builds a Repository from the current level-0 record and its level-1 children, and adds
        /// it to family.RepositoryCollection on every exit path of the loop.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private static void ReadRepositoryRecord(DataCollection family)
        {
            Repository r = new Repository();
            int line = gedline.Level;

            while (CanSeek())
            {
                if (nextRecord)
                    break;

                // This test only matches on the first pass, before GetNextLine moves off the
                // record line. If a source citation already registered this cross-reference, the
                // repository takes that earlier Id so the citation points at it.
                if (gedline.Tag == ProtectedStrings.Get(38242) && gedline.Level == 0)
                {
                    if (!repositoryIdMap.ContainsKey(gedline.Data))
                        repositoryIdMap.Add(gedline.Data, r.Id);
                    else
                        r.Id = repositoryIdMap[gedline.Data];
                }

                GetNextLine();

                // For a record at level 0, the next level-0 line ends it and stays current for the
                // caller.
                if (gedline.Level <= line)
                    break;

                // Lines deeper than level 1 that a sub-import did not consume are logged and
                // skipped here.
                if (gedline.Level != 1)
                {
                    LogUnsupportedLine();
                    continue;
                }

                string code = gedline.Tag;
                if (code == null)
                    continue;

                if (code == ProtectedStrings.Get(38254))
                {
                    r.Title = gedline.Data;
                }
                else if (code == ProtectedStrings.Get(38266))
                {
                    // A second note is appended to the first after a separator instead of
                    // replacing it, and a message is logged.
                    if (string.IsNullOrEmpty(r.Note))
                    {
                        r.Note = ImportNote();
                    }
                    else
                    {
                        LogMessage(ProtectedStrings.Get(38324));
                        r.Note = r.Note + ProtectedStrings.Get(38376) + ImportNote();
                    }
                }
                else if (code == ProtectedStrings.Get(38278))
                {
                    r.Addresses.Addresses.Add(ImportAddress());
                }
                else if (code == ProtectedStrings.Get(38290))
                {
                    ImportChangeDate();
                }
                else if (code == ProtectedStrings.Get(38312))
                {
                    LogUnsupportedLine();
                }
            }

            family.RepositoryCollection.Add(r);
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private static void ReadSubmitterRecord(DataCollection family)
        {
            int line = gedline.Level;
            string address = string.Empty;

            while (CanSeek())
            {
                if (nextRecord)
                    break;

                // Holds the record's cross-reference id so the loop can compare it with
                // _submitterId.
                if (gedline.Tag == ProtectedStrings.Get(38384) && gedline.Level == 0)
                    address = gedline.Data;

                GetNextLine();

                if (gedline.Level <= line)
                    return;

                // Children of any other submitter are logged and dropped. If two records carry the
                // matching id, the later name overwrites the earlier one and addresses accumulate.
                if (gedline.Level != 1 || address != _submitterId)
                {
                    LogUnsupportedLine();
                    continue;
                }

                string code = gedline.Tag;
                if (code == null)
                    continue;

                if (code == ProtectedStrings.Get(38396))
                {
                    family.Author.Name = gedline.Data;
                }
                else if (code == ProtectedStrings.Get(38408))
                {
                    family.Author.Addresses.Addresses.Add(ImportAddress());
                }
                else if (code == ProtectedStrings.Get(38420))
                {
                    ImportChangeDate();
                }
                else if (code == ProtectedStrings.Get(38432))
                {
                    // Passes null as the owner, so the link is not attached to a person here.
                    ImportMultimediaLink(family, null);
                }
                else if (code == ProtectedStrings.Get(38454) || code == ProtectedStrings.Get(38466))
                {
                    LogUnsupportedLine();
                }
            }
        }

        /// <summary>
        /// Consumes a submission record. Only the listed tags are logged as unsupported, and any
        /// other level-1 tag is skipped without a log entry.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private static void ReadSubmissionRecord(DataCollection family)
        {
            int line = gedline.Level;

            while (CanSeek())
            {
                if (nextRecord)
                    break;

                GetNextLine();

                if (gedline.Level <= line)
                    return;

                if (gedline.Level != 1)
                {
                    LogUnsupportedLine();
                    continue;
                }

                string code = gedline.Tag;
                if (code == null)
                    continue;

                if (code == ProtectedStrings.Get(38498)
                    || code == ProtectedStrings.Get(38510)
                    || code == ProtectedStrings.Get(38522)
                    || code == ProtectedStrings.Get(38534)
                    || code == ProtectedStrings.Get(38546)
                    || code == ProtectedStrings.Get(38558))
                {
                    LogUnsupportedLine();
                }
            }
        }

        /// <summary>
        /// Reads the children of a source data structure at levels 2 and 3. MoveNextItem, given the
        /// starting level, decides when the structure has ended.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private static void ImportSourceData(Source s)
        {
            int line = gedline.Level;

            while (CanSeek())
            {
                if (nextRecord)
                    break;

                GetNextLine();

                if (MoveNextItem(line))
                    return;

                if (gedline.Level != 2 && gedline.Level != 3)
                {
                    LogUnsupportedLine();
                    continue;
                }

                string code = gedline.Tag;

                if (code == ProtectedStrings.Get(38570))
                {
                    LogUnsupportedLine();
                }
                else if (code == ProtectedStrings.Get(38582))
                {
                    s.Date = GedcomTypeHelper.GetDate(gedline.Data);
                    // The date read on the line above is flagged as a range.
                    s.Date.IsDateRange = true;
                }
                else if (code == ProtectedStrings.Get(38594))
                {
                    // The time is applied to whatever s.Date holds at this point, so it only joins
                    // a parsed date if the date line came first.
                    GedcomDateHelper.GetTime(s.Date, gedline.Data);
                }
                else if (code == ProtectedStrings.Get(38608))
                {
                    s.Place = gedline.Data;
                }
                else if (code == ProtectedStrings.Get(38620))
                {
                    s.ResponsibleAgency = gedline.Data;
                }
                else if (code == ProtectedStrings.Get(38632))
                {
                    // Each note replaces the previous DataNote, unlike repository notes, which are
                    // concatenated.
                    s.DataNote = ImportNote();
                }
                else
                {
                    LogUnsupportedLine();
                }
            }
        }

        /// <summary>
        /// Links a source to the repository whose cross-reference is in the current line's data.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private static void ImportSourceRepository(Source s)
        {
            int line = gedline.Level;

            if (!repositoryIdMap.ContainsKey(gedline.Data))
            {
                // The Repository is created here only to reserve an Id and is not added to any
                // collection. A later ReadRepositoryRecord for the same cross-reference reuses
                // this Id through the map.
                Repository r = new Repository();
                repositoryIdMap.Add(gedline.Data, r.Id);
                s.Repository = r.Id;
            }
            else
            {
                s.Repository = repositoryIdMap[gedline.Data];
            }

            while (CanSeek())
            {
                if (nextRecord)
                    break;

                GetNextLine();

                if (MoveNextItem(line))
                    return;

                if (gedline.Level != 2 && gedline.Level != 3)
                {
                    LogUnsupportedLine();
                    continue;
                }

                string strCode = gedline.Tag;

                if (strCode == ProtectedStrings.Get(38644))
                {
                    s.RepositoryNote = ImportNote();
                }
                else if (strCode == ProtectedStrings.Get(38656))
                {
                    s.CallNumber = gedline.Data;
                }
                else if (strCode == ProtectedStrings.Get(38668))
                {
                    SourceMediaType oSourceMediaType = SourceMediaType.Blank;
                    // Case-insensitive parse. Enum.TryParse also accepts numeric text, and any
                    // failure leaves the media type as Blank.
                    bool blIsParsed = Enum.TryParse(gedline.Data, true, out oSourceMediaType);
                    if (!blIsParsed)
                        oSourceMediaType = SourceMediaType.Blank;
                    s.MediaType = oSourceMediaType;
                }
                else
                {
                    LogUnsupportedLine();
                }
            }
        }

        /// <summary>
        /// Skips every child line of the header source, logging each one, until MoveNextItem
        /// reports the end of the structure.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private static void ImportHeaderSource(DataCollection family)
        {
            int line = gedline.Level;

            while (CanSeek())
            {
                if (nextRecord)
                    break;

                GetNextLine();

                if (MoveNextItem(line))
                    return;

                LogUnsupportedLine();
            }
        }
    }
}
