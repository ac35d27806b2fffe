/*
 * Builds two HTML report sections as XElement trees: a timeline of dated entries grouped by
 * decade, and a list of facts grouped by place. Both methods gather TimelineCount entries through
 * LINQ pipelines whose selectors are separate members, then order them by user settings. Both
 * return null instead of an empty element when nothing qualifies. Markup comes from GetElement and
 * person names from GetPersonNameElement; the timeline reads _options to choose its people, and
 * both read Settings.Default at call time.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;
using System.Collections;
using Telvozo.MyFamilyTree.Properties;
using System.Xml.Serialization;
using System.Xml.XPath;
using Telvozo.MyFamilyTreeLocalization.Properties;

namespace Telvozo.MyFamilyTree
{
    public static partial class WebReport
    {
        #region ExportTimeline

        /// <summary>
        /// Returns a flat element holding, for each decade, a header row followed by one element
        /// per distinct entry in that decade.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static XElement ExportTimeline()
        {
            WebReport.cg decades = new WebReport.cg();

            List<Person> orderedPeople;
            // A PersonTimeline report covers only the selected person; every other report type
            // covers everyone in Data.Instance.People.
            if (_options.ReportType == WebReportType.PersonTimeline)
            {
                orderedPeople = new List<Person>();
                orderedPeople.Add(_options.SelectedPerson);
            }
            else
            {
                orderedPeople = ((IEnumerable<Person>)Data.Instance.People).ToList();
            }

            // The query is deferred, so LastOrDefault, the filter and Count below, and the loops
            // each re-run the whole pipeline.
            IEnumerable<TimelineCount> timeline = orderedPeople
                .SelectMany(fkj, fkk)
                .Where(fkl)
                .OrderBy(fkm)
                .Select(fkn);

            // The end date is the StartDate of the last entry in the pipeline's own sort order.
            TimelineCount lastEntry = timeline.LastOrDefault();
            DateTime endDate = lastEntry.StartDate;

            decades.endDecade = DateTimeHelper.GetDecade(new DateTime?(endDate));
            // Worked example: if endDecade is 1990 and the decade setting is 5, the start is 1940.
            // If endDecade is 30, then 30 - 50 is -20, which Math.Max clamps to 1.
            decades.startDecade = Telvozo.MyFamilyTree.Properties.Settings.Default.Reports_TimeLineAllDecades
                ? 1
                : Math.Max(decades.endDecade - Telvozo.MyFamilyTree.Properties.Settings.Default.Reports_TimeLineNumberOfDecades * 10, 1);

            IEnumerable<TimelineCount> orderedTimeline = timeline.Where(decades.fsj);

            // Returns null when no entry falls inside the decade range.
            if (orderedTimeline.Count() == 0)
                return null;

            // GroupBy keeps source order inside each group, so this descending order carries over
            // into each decade's entries.
            if (Telvozo.MyFamilyTree.Properties.Settings.Default.Reports_TimeLineSortDescending)
                orderedTimeline = orderedTimeline.OrderByDescending(fko);

            IOrderedEnumerable<IGrouping<int, TimelineCount>> decadeGroups = orderedTimeline
                .GroupBy(fkp)
                .OrderBy(fkq);

            // OrderByDescending replaces the earlier OrderBy as the primary key, which reverses
            // the decade order.
            if (Telvozo.MyFamilyTree.Properties.Settings.Default.Reports_TimeLineSortDescending)
                decadeGroups = decadeGroups.OrderByDescending(fkr);

            XElement retval = GetElement(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(55150), "", false, new HTMLAttribute[0]);

            HTMLAttribute rowStyle = new HTMLAttribute(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(55160), ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(55174));
            HTMLAttribute entryStyle = new HTMLAttribute(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(55190), ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(55204));
            HTMLAttribute tableStyle = new HTMLAttribute(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(55218), ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(55232));

            XElement decadeTable = GetElement(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(55244), ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(55256), false, new HTMLAttribute[] { tableStyle });

            foreach (IGrouping<int, TimelineCount> yearEntry in decadeGroups)
            {
                // In descending mode the label is the key plus 10, so a group keyed 1950 is shown
                // as 1960.
                int year = Telvozo.MyFamilyTree.Properties.Settings.Default.Reports_TimeLineSortDescending ? yearEntry.Key + 10 : yearEntry.Key;

                XElement tr = GetElement(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(55262), null, false, new HTMLAttribute[] { rowStyle });
                // The same decadeTable instance is added to every row. LINQ to XML clones an
                // element that already has a parent, so each row after the first gets its own
                // copy.
                tr.Add(decadeTable);
                tr.Add(GetElement(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(55268), year.ToString(), false, new HTMLAttribute[0]));
                // Header rows and entries are siblings under retval; entries are not nested inside
                // their row.
                retval.Add(tr);

                // Distinct uses TimelineCount's own equality to decide which entries are
                // duplicates.
                foreach (TimelineCount timelineEntry in yearEntry.Distinct())
                {
                    XElement entry = GetElement(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(55274), null, false, new HTMLAttribute[] { entryStyle });

                    entry.Add(string.Format(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(55280), timelineEntry.Description, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Of));
                    entry.Add(GetPersonNameElement(timelineEntry.Person));
                    entry.Add(string.Format(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(55300), Telvozo.MyFamilyTreeLocalization.Properties.Resources.Reports_On, DateTimeHelper.DateToString(new DateTime?(timelineEntry.StartDate))));
                    // The place phrase is left out when Place is null or empty.
                    entry.Add(string.IsNullOrEmpty(timelineEntry.Place)
                        ? string.Empty
                        : string.Format(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(55320), Telvozo.MyFamilyTreeLocalization.Properties.Resources.In, timelineEntry.Place));
                    entry.Add(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(55340));

                    retval.Add(entry);
                }
            }

            return retval;
        }
        #endregion

        #region ExportPlaces
        /// <summary>
        /// Returns one heading element per place, each followed by a cell listing that place's
        /// distinct facts, or returns null if there are no facts.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static XElement ExportPlaces()
        {
            IEnumerable<TimelineCount> facts = GetFactsWithPlaces();

            if (facts.Count() == 0)
                return null;

            Func<IGrouping<string, TimelineCount>, object> orderBy = null;

            // PlaceDescription selects fks; any other setting value falls through to fkt.
            PlacesColumnSort sortOrder = Telvozo.MyFamilyTree.Properties.Settings.Default.Reports_PlacesSortOrder;
            switch (sortOrder)
            {
                case PlacesColumnSort.PlaceDescription:
                    orderBy = fks;
                    break;
                default:
                    orderBy = fkt;
                    break;
            }

            IEnumerable<IGrouping<string, TimelineCount>> places = facts
                .GroupBy(fku)
                .Select(fkv);

            // Only one ordering pass is applied to the groups, either ascending or descending,
            // using the selector chosen above.
            if (Telvozo.MyFamilyTree.Properties.Settings.Default.Reports_PlacesSortDescending)
                places = places.OrderByDescending(orderBy);
            else
                places = places.OrderBy(orderBy);

            XElement retval = GetElement(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(55346), "", false, new HTMLAttribute[0]);

            foreach (IGrouping<string, TimelineCount> orderEntry in places)
            {
                // The group key is written as a heading element, and the cell built next is
                // appended after it as a sibling.
                retval.Add(GetElement(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(55356), orderEntry.Key, false, new HTMLAttribute[0]));

                XElement td = GetElement(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(55364), "", false, new HTMLAttribute[0]);

                foreach (TimelineCount timelineEntry in orderEntry.Distinct())
                {
                    td.Add(string.Format(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(55370), timelineEntry.Description, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Of));
                    td.Add(GetPersonNameElement(timelineEntry.Person));
                    // DateTime.MinValue counts as no date, so the date phrase is omitted for it.
                    td.Add(timelineEntry.StartDate == DateTime.MinValue
                        ? string.Empty
                        : string.Format(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(55390), Telvozo.MyFamilyTreeLocalization.Properties.Resources.Reports_On, DateTimeHelper.DateToString(new DateTime?(timelineEntry.StartDate))));
                    // An element is appended after every fact, including the last one in the cell.
                    td.Add(GetElement(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(55410), null, true, new HTMLAttribute[0]));
                }

                retval.Add(td);
            }

            return retval;
        }

        #endregion
    }
}
