/*
 * Builds the XML content for a person web report from optional sections, each switched on by a
 * user setting and driven by the shared _options state. ExportPerson calls the section builders in
 * a fixed order and adds a localized heading only when a builder returns a non-null element.
 * ExportWorldHistory and ExportPhotos return null when they have nothing to show, which keeps both
 * the heading and the body out of the output. ExportDistinctivePeople builds filtered queries over
 * all people in Data.Instance and passes each query to ExportMiniPeopleList together with its own
 * setting flag.
 */
namespace Telvozo.MyFamilyTree
{
    using Telvozo.MyFamilyTree.Properties;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Xml.Linq;
    using Resources = Telvozo.MyFamilyTreeLocalization.Properties.Resources;

    public static partial class WebReport
    {
        /// <summary>
        /// Assembles the report sections in a fixed order: details, ancestors, descendants,
        /// relatives, photos, world history, story, facts. Each section needs its setting to be on
        /// and a non-null result. The heading element goes in just before its body, so a null
        /// result leaves out both.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static XElement ExportPerson()
        {
            XElement parent = GetElement(Tags.Content, "", false, new HTMLAttribute[0]);

            if (Settings.Default.Reports_PersonIncludeDetails)
            {
                XElement details = ExportDetails(_options.SelectedPerson);
                if (details != null)
                {
                    parent.Add(GetElement(Tags.Content, Resources.Reports_Details, false, new HTMLAttribute[0]));
                    parent.Add(details);
                }
            }

            if (Settings.Default.Reports_PersonIncludeAncestors)
            {
                // The boolean picks the chart direction: true for ancestors here, false for
                // descendants below.
                XElement ancestors = ExportPersonChart(true);
                if (ancestors != null)
                {
                    parent.Add(GetElement(Tags.Content, Resources.Reports_Ancestors, false, new HTMLAttribute[0]));
                    parent.Add(ancestors);
                    // Only the two chart sections are followed by a pair of separators. The other
                    // sections are added with none.
                    parent.Add(GetSparator());
                    parent.Add(GetSparator());
                }
            }

            if (Settings.Default.Reports_PersonIncludeDescendants)
            {
                XElement descendants = ExportPersonChart(false);
                if (descendants != null)
                {
                    parent.Add(GetElement(Tags.Content, Resources.Reports_Descendants, false, new HTMLAttribute[0]));
                    parent.Add(descendants);
                    parent.Add(GetSparator());
                    parent.Add(GetSparator());
                }
            }

            if (Settings.Default.Reports_PersonIncludeRelatives)
            {
                XElement relatives = ExportRelatives();
                if (relatives != null)
                {
                    parent.Add(GetElement(Tags.Content, Resources.Relatives, false, new HTMLAttribute[0]));
                    parent.Add(relatives);
                }
            }

            if (Settings.Default.Reports_PersonIncludePhotos)
            {
                XElement photos = ExportPhotos();
                if (photos != null)
                {
                    parent.Add(GetElement(Tags.Content, Resources.Reports_Photos, false, new HTMLAttribute[0]));
                    parent.Add(photos);
                }
            }

            if (Settings.Default.Reports_PersonIncludeWorldHistory)
            {
                XElement worldHistory = ExportWorldHistory();
                if (worldHistory != null)
                {
                    parent.Add(GetElement(Tags.Content, Resources.Reports_WorldHistory, false, new HTMLAttribute[0]));
                    parent.Add(worldHistory);
                }
            }

            if (Settings.Default.Reports_PersonIncludeStory)
            {
                XElement story = ExportStory();
                if (story != null)
                {
                    parent.Add(GetElement(Tags.Content, Resources.Story, false, new HTMLAttribute[0]));
                    parent.Add(story);
                }
            }

            if (Settings.Default.Reports_PersonIncludeFacts)
            {
                XElement facts = ExportFacts();
                if (facts != null)
                {
                    parent.Add(GetElement(Tags.Content, Resources.Reports_Facts, false, new HTMLAttribute[0]));
                    parent.Add(facts);
                }
            }

            return parent;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static XElement ExportWorldHistory()
        {
            DateRange range = new DateRange();
            range.startdate = _options.SelectedPerson.Birth.FactDate.StartDate;
            range.endDate = _options.SelectedPerson.Death.FactDate.StartDate;

            // With neither a birth date nor a death date there is no window, so the section is
            // left out.
            if (!range.startdate.HasValue && !range.endDate.HasValue)
            {
                return null;
            }

            // Birth is known but death is not. A living person's window runs to the present.
            // Otherwise the end is capped at birth plus MaxLivingAge, but only when the person's
            // age is above that limit. A null age makes the lifted comparison false, which leaves
            // endDate null.
            if (range.startdate.HasValue && !range.endDate.HasValue)
            {
                if (_options.SelectedPerson.IsLiving)
                {
                    range.endDate = new DateTime?(DateTime.Now);
                }
                else
                {
                    // For example, with MaxLivingAge 100 and an age of 120 for someone born in
                    // 1900, endDate becomes 2000. With an age of 90 the end stays unset.
                    int? age = _options.SelectedPerson.Age;
                    if (age > Settings.Default.MaxLivingAge)
                    {
                        // AddYears throws when the result falls outside the DateTime range. The
                        // empty catch then leaves endDate as it was, which is null.
                        try
                        {
                            range.endDate = new DateTime?(range.startdate.Value.AddYears(Settings.Default.MaxLivingAge));
                        }
                        catch
                        {
                        }
                    }
                }
            }

            // Death is known but birth is not, so the start is placed MaxLivingAge years before
            // death. For example, a death in 1950 with a limit of 100 gives a start of 1850. A
            // failed AddYears leaves startdate null.
            if (!range.startdate.HasValue && range.endDate.HasValue)
            {
                try
                {
                    range.startdate = new DateTime?(range.endDate.Value.AddYears(-1 * Settings.Default.MaxLivingAge));
                }
                catch
                {
                }
            }

            XElement element = GetElement(Tags.Content, "", false, new HTMLAttribute[0]);

            // The ten events are picked by UniqueId order, not by date, and are only re-sorted by
            // date for display. Changing the first OrderBy changes which events appear. The query
            // is deferred and runs when the foreach enumerates it.
            IEnumerable<OnThisDayEvent> events = OnThisDayManager.Instance.EventsList
                .Where(range.IsInRange)
                .OrderBy(v => v.UniqueId)
                .Take(10);

            foreach (OnThisDayEvent onThisDayEvent in events.OrderBy(v => v.Date))
            {
                XElement eventElement = GetElement(Tags.WorldHistoryEvent, "", false, new HTMLAttribute[0]);
                HTMLAttribute iconAttribute = new HTMLAttribute(Tags.EventIconAttribute, Tags.EventIconValue);
                XElement icon = GetElement(Tags.EventIcon, Tags.EventIconText, false, new HTMLAttribute[] { iconAttribute });
                eventElement.Add(icon);
                eventElement.Add(onThisDayEvent.Date.ToShortDateString());
                eventElement.Add(GetBreak());
                eventElement.Add(onThisDayEvent.Description);
                element.Add(eventElement);
            }

            HTMLAttribute item = new HTMLAttribute(Tags.CopyrightAttribute, Tags.CopyrightAttributeValue);
            XElement copyright = GetElement(Tags.Content, null, false, new HTMLAttribute[] { item });
            copyright.Add(string.Format(Resources.OnThisDay_Copyright, Tags.OnThisDaySource));
            element.Add(copyright);

            return element;
        }

        /// <summary>
        /// Gathers photos for either the single selected person, for a person report, or for
        /// everyone in the selected family, for any other report type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static XElement ExportPhotos()
        {
            List<Person> list;
            if (_options.ReportType == WebReportType.Person)
            {
                list = new List<Person>();
                list.Add(_options.SelectedPerson);
            }
            else
            {
                list = _options.SelectedFamily.AllPeople;
            }

            // People without photos are filtered out before their Photos collections are flattened
            // into one sequence.
            IEnumerable<Photo> photos = list
                .Where(v => v.HasPhoto)
                .SelectMany<Person, Photo>(v => v.Photos);

            // The deferred query is enumerated here to count it, and again in the loop below.
            // Returning null on zero photos lets ExportPerson drop the Photos heading.
            if (photos.Count<Photo>() == 0)
            {
                return null;
            }

            XElement element = GetElement(Tags.Content, "", false, new HTMLAttribute[0]);
            foreach (Photo photo in photos)
            {
                // Each photo is emitted as an image element built from its fully qualified path,
                // with an empty third argument.
                element.Add(GetImageElement(photo.FullyQualifiedPath, Tags.PersonPhoto, string.Empty));
            }
            return element;
        }

        /// <summary>
        /// Builds eight deferred queries over every person and hands each one to
        /// ExportMiniPeopleList along with its setting flag and localized title. Nothing is
        /// evaluated until that call enumerates the query.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static XElement ExportDistinctivePeople()
        {
            // A count above 4 means five or more natural children.
            IEnumerable<Person> moreThanFourChildren = Data.Instance.People
                .Where(p => p.NaturalChildren.Count > 4);

            // Age is compared through lifted nullable operators, so people with no known age match
            // neither the over-80 filter nor the under-10 filter.
            IEnumerable<Person> diedOver80 = Data.Instance.People
                .Where(fli)
                .Where(p => p.Age > 80);

            IEnumerable<Person> diedUnderTen = Data.Instance.People
                .Where(fli)
                .Where(p => p.Age < 10);

            // The age bounds of parents and marriages are the report settings read by the lookups.
            IEnumerable<Person> parentsUnder18 = Data.Instance.People
                .Where(fmr)
                .Where(fms);

            IEnumerable<Person> parentsOver40 = Data.Instance.People
                .Where(fmu)
                .Where(fmv);

            IEnumerable<Person> marriedUnder18 = Data.Instance.People
                .Where(fnm)
                .Where(fnn);

            IEnumerable<Person> marriedOver40 = Data.Instance.People
                .Where(fno)
                .Where(fnp);

            IEnumerable<Person> moreThanTwoSpouses = Data.Instance.People
                .Where(p => p.Spouses.Count > 2);

            XElement parent = GetElement(Tags.Content, "", false, new HTMLAttribute[0]);

            // The output order differs from the order of the queries above: the under-ten list is
            // emitted before the over-80 list.
            ExportMiniPeopleList(Settings.Default.Reports_DistinctivePeopleMoreThanFourChildren, parent, moreThanFourChildren, Resources.Reports_MoreThan4Children);
            ExportMiniPeopleList(Settings.Default.Reports_DistinctivePeopleDiedUnderTen, parent, diedUnderTen, Resources.Reports_ChildrenDiedUnder10);
            ExportMiniPeopleList(Settings.Default.Reports_DistinctivePeopleDiedOver80, parent, diedOver80, Resources.Reports_PeopleDiedOver80);
            ExportMiniPeopleList(Settings.Default.Reports_DistinctivePeopleParentsUnder18, parent, parentsUnder18, Resources.Reports_ParentsUnder18);
            ExportMiniPeopleList(Settings.Default.Reports_DistinctivePeopleParentsOver40, parent, parentsOver40, Resources.Reports_ParentsOver40);
            ExportMiniPeopleList(Settings.Default.Reports_DistinctivePeopleMarriedUnder18, parent, marriedUnder18, Resources.Reports_MarriedUnder18);
            ExportMiniPeopleList(Settings.Default.Reports_DistinctivePeopleMarriedOver40, parent, marriedOver40, Resources.Reports_MarriedOver40);
            ExportMiniPeopleList(Settings.Default.Reports_DistinctivePeopleMoreThanTwoSpouses, parent, moreThanTwoSpouses, Resources.Reports_MoreThan2Spouses);

            return parent;
        }
    }
}
