/*
 * Builds the HTML body of a web report and holds the pieces its section builders share. GetContent
 * reads the report type from _options and places one section between the summary and the footer.
 * Each section builder reads the loaded family through Data.Instance and returns an XElement, or
 * null when it has nothing to show. The builders that output personal details leave them out when
 * the person is private, or is living while Settings.Default.Reports_HideLivingPeople is on. The
 * rest of the file holds element-name constants, sort keys, timeline lookups, small pair classes
 * and the checks behind the discrepancy report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Telvozo.MyFamilyTree.Properties;
using Resources = Telvozo.MyFamilyTreeLocalization.Properties.Resources;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// The body of each report type, the names of the elements the builders write, and the
    /// lookups and sort keys the builders hand to LINQ.
    /// </summary>
    public static partial class WebReport
    {
        #region Content

        /// <summary>
        /// Builds the body: the report header, the part of the chosen report type, the footer.
        /// </summary>
        private static XElement GetContent()
        {
            // The body holds a single div with the class "content", which gets the summary, then
            // the section for the report type, then the footer, in the order of the Add calls
            // below.
            XElement body = GetElement(BodyElement, "");
            XElement content = GetElement(DivElement, "", false, new HTMLAttribute("class", "content"));
            content.Add(ExportSummary());

            // A report type with no case here adds nothing between summary and footer. A builder
            // that returns null also adds nothing, because XContainer.Add ignores null content.
            switch (_options.ReportType)
            {
                case WebReportType.Family:
                    content.Add(ExportFamily());
                    break;
                case WebReportType.Person:
                    content.Add(ExportPerson());
                    break;
                case WebReportType.Relatives:
                    content.Add(ExportRelatives());
                    break;
                case WebReportType.Ahnentafel:
                    content.Add(ExportAhnentafel());
                    break;
                case WebReportType.Story:
                    content.Add(ExportStory());
                    break;
                // Both timeline types go to the same builder.
                case WebReportType.Timeline:
                case WebReportType.PersonTimeline:
                    content.Add(ExportTimeline());
                    break;
                case WebReportType.MarriageList:
                    content.Add(ExportMarriageList());
                    break;
                case WebReportType.Birthdays:
                    content.Add(ExportBirthdays());
                    break;
                case WebReportType.DistinctivePeople:
                    content.Add(ExportDistinctivePeople());
                    break;
                case WebReportType.ToDoList:
                    content.Add(ExportToDoList());
                    break;
                case WebReportType.Places:
                    content.Add(ExportPlaces());
                    break;
                case WebReportType.Sources:
                    content.Add(ExportSources());
                    break;
                case WebReportType.People:
                    content.Add(ExportPeopleList());
                    break;
                case WebReportType.Discrepancies:
                    content.Add(ExportDiscrepencies());
                    break;
            }

            content.Add(ExportFooter());
            body.Add(content);
            return body;
        }

        #endregion Content

        #region Element names

        /// <summary>
        /// Element, attribute and text names of the person report parts.
        /// </summary>
        private static class Tags
        {
            /// <summary>
            /// These constants are built from the shared element-name constants, so changing
            /// DivElement, PElement or SpanElement changes these too.
            /// </summary>
            public const string Content = DivElement;
            public const string WorldHistoryEvent = PElement;
            public const string EventIcon = SpanElement;
            public const string EventIconAttribute = "class";
            public const string EventIconValue = "tick";
            public const string EventIconText = "\u25CF";
            public const string CopyrightAttribute = "class";
            public const string CopyrightAttributeValue = "footer";
            public const string OnThisDaySource = "Wikipedia";
            public const string PersonPhoto = "photo";
        }

        /// <summary>
        /// Element names of the chart parts.
        /// </summary>
        private static class HtmlTags
        {
            public const string H1 = H1Element;
            public const string h3 = H3Element;
            public const string table = TableElement;
            public const string td = TdElement;
            public const string tr = TrElement;
            /// <summary>
            /// Unlike the other names in this class, "ul" is written as a literal instead of
            /// reusing an element-name constant.
            /// </summary>
            public const string ul = "ul";
        }

        #endregion Element names

        #region People list sort keys

        /// <summary>
        /// These fields have no initializer here, so each one is null until something assigns it.
        /// </summary>
        private static Func<Person, object> fdh, fdi, fdj, fdk, fdl, fdm, fdn;

        /// <summary>
        /// Each key returns object, so every sort column fits the single Func&lt;Person, object&gt;
        /// type whatever the type of the value it reads.
        /// </summary>
        private static object FirstNameSortKey(Person person) { return person.PrimaryName.FirstName; }
        private static object LastNameSortKey(Person person) { return person.PrimaryName.Surname; }
        private static object BirthDateSortKey(Person person) { return person.Birth.FactDate.StartDate; }
        private static object DeathDateSortKey(Person person) { return person.Death.FactDate.StartDate; }
        private static object BirthPlaceSortKey(Person person) { return person.Birth.PlaceDetails.Description; }
        private static object DeathPlaceSortKey(Person person) { return person.Death.PlaceDetails.Description; }
        private static object DefaultSortKey(Person person) { return person.PrimaryName.ExtendedFullName; }

        #endregion People list sort keys

        #region Timeline and places lookups

        /// <summary>
        /// The decades a timeline report shows; an entry passes when its decade lies between both.
        /// </summary>
        private sealed class cg
        {
            /// <summary>
            /// Both bounds are inclusive. When startDecade equals endDecade, only entries in that
            /// one decade pass. When startDecade is greater than endDecade, no entry passes.
            /// </summary>
            public int startDecade;
            public int endDecade;

            public bool fsj(TimelineCount entry)
            {
                int decade = DateTimeHelper.GetDecade(entry.StartDate);
                return decade >= startDecade && decade <= endDecade;
            }
        }

        /// <summary>
        /// fkj gives a person's facts, fkk pairs a person with one fact, and fkn makes a
        /// TimelineCount from such a pair.
        /// </summary>
        private static IEnumerable<Fact> fkj(Person person) { return person.Facts; }
        private static eq<Person, Fact> fkk(Person person, Fact fact) { return new eq<Person, Fact>(person, fact); }
        /// <summary>
        /// A pair is kept only when its fact has a start date and its person is not private. fkm
        /// reads StartDate.Value directly, so it relies on this test having removed pairs without a
        /// date.
        /// </summary>
        private static bool fkl(eq<Person, Fact> pair) { return pair.fact.FactDate.StartDate.HasValue && !pair.p.IsPrivate; }
        private static DateTime fkm(eq<Person, Fact> pair) { return pair.fact.FactDate.StartDate.Value; }
        private static TimelineCount fkn(eq<Person, Fact> pair) { return new TimelineCount(pair.fact, pair.p); }
        private static DateTime fko(TimelineCount entry) { return entry.StartDate; }
        /// <summary>
        /// Timeline entries are grouped by the decade DateTimeHelper.GetDecade gives for their
        /// start date. fkq and fkr both return that decade as the group key.
        /// </summary>
        private static int fkp(TimelineCount entry) { return DateTimeHelper.GetDecade(entry.StartDate); }
        private static int fkq(IGrouping<int, TimelineCount> decade) { return decade.Key; }
        private static int fkr(IGrouping<int, TimelineCount> decade) { return decade.Key; }
        /// <summary>
        /// For a group of entries by place, fks gives the place name and fkt the number of entries,
        /// both boxed as object.
        /// </summary>
        private static object fks(IGrouping<string, TimelineCount> place) { return place.Key; }
        private static object fkt(IGrouping<string, TimelineCount> place) { return place.Count(); }
        private static string fku(TimelineCount entry) { return entry.Place; }
        private static IGrouping<string, TimelineCount> fkv(IGrouping<string, TimelineCount> place) { return place; }

        #endregion Timeline and places lookups

        #region Pairs of the lookups

        /// <summary>
        /// el and em expose settable fields. en, eo, ep and eq take both values in their
        /// constructors and keep them read-only.
        /// </summary>
        private sealed class el<TP, TF> { public TP p; public TF f; }
        private sealed class em<TL, TC> { public TL lae; }
        private sealed class en<TP, TC> { public readonly TP p; public readonly TC c; public en(TP p, TC c) { this.p = p; this.c = c; } }
        private sealed class eo<TC, TP> { public readonly TC c; public readonly TP p; public eo(TC c, TP p) { this.c = c; this.p = p; } }
        private sealed class ep<TP, TS> { public readonly TP p; public readonly TS s; public ep(TP p, TS s) { this.p = p; this.s = s; } }
        private sealed class eq<TP, TF> { public readonly TP p; public readonly TF fact; public eq(TP p, TF fact) { this.p = p; this.fact = fact; } }

        #endregion Pairs of the lookups

        #region Builders

        /// <summary>
        /// One box of a chart: the name and, unless hidden, the years of birth and death.
        /// </summary>
        private static XElement GetTreeNodeElement(Person person)
        {
            // The box always holds the name. The years are added after a line break only when the
            // person may be shown. For example, a living person with Reports_HideLivingPeople on
            // gets only the name.
            XElement node = GetElement(DivElement, GetName(person, false), false, new HTMLAttribute("class", "treenode"));
            if (!((person.IsLiving && Settings.Default.Reports_HideLivingPeople) || person.IsPrivate))
            {
                node.Add(GetBreak());
                node.Add(string.Format("{0} - {1}", person.YearOfBirth, person.YearOfDeath));
            }
            return node;
        }

        /// <summary>
        /// The immediate family of the selected person, each with the relationship to that
        /// person; null when there is none.
        /// </summary>
        private static XElement ExportRelatives()
        {
            // Returning null when there are no relatives leaves this section out of the body.
            Person person = _options.SelectedPerson;
            List<Person> relatives = GetImmediateFamily(person).ToList();
            if (relatives.Count == 0)
                return null;

            XElement table = GetElement(TableElement, "");
            foreach (Person relative in relatives)
            {
                // Each row holds the relative's relationship to the selected person first, then
                // the relative's name.
                table.Add(GetRow(new object[] { GetRelationshipDescription(person, relative), GetPersonNameElement(relative) }, null, null, true));
            }
            return table;
        }

        /// <summary>
        /// The facts of the selected person, or of the selected family's marriage; null when there
        /// are none or they are hidden.
        /// </summary>
        private static XElement ExportFacts()
        {
            IEnumerable<Fact> facts;
            // The living and private check applies only to the person branch. The family branch
            // shows the marriage facts whatever the spouses' settings.
            if (_options.ReportType == WebReportType.Person)
            {
                Person person = _options.SelectedPerson;
                if ((person.IsLiving && Settings.Default.Reports_HideLivingPeople) || person.IsPrivate)
                    return null;
                facts = person.Facts;
            }
            else
            {
                if (_options.SelectedFamily.SpouseRelationship == null)
                    return null;
                facts = _options.SelectedFamily.SpouseRelationship.Facts;
            }

            // Null facts and facts without data are dropped. The list is built once so that the
            // empty test and the loop work on the same items.
            List<Fact> shown = facts.Where(fact => fact != null && fact.HasData).ToList();
            if (shown.Count == 0)
                return null;

            XElement table = GetElement(TableElement, "");
            foreach (Fact fact in shown)
            {
                table.Add(GetRow(new object[] { fact.LocalizedTag, fact.FactDateAndPlace ?? string.Empty }, null, null, true));
            }
            return table;
        }

        /// <summary>
        /// Date and place of the selected family's marriage; null when not known.
        /// </summary>
        private static XElement ExportMarriage()
        {
            SpouseRelationship relationship = _options.SelectedFamily.SpouseRelationship;
            // Each link of the chain is checked in turn, so a family without a relationship,
            // without a marriage, or with an empty date and place all give null.
            if (relationship == null || relationship.Marriage == null || string.IsNullOrEmpty(relationship.Marriage.FactDateAndPlace))
                return null;

            return GetElement(PElement, relationship.Marriage.FactDateAndPlace);
        }

        /// <summary>
        /// Every couple once, with the date and place of the marriage.
        /// </summary>
        private static XElement ExportMarriageList()
        {
            // Only families that have both a husband and a wife are listed. A family with just one
            // partner is skipped.
            List<Family> families = Data.Instance.Families.Where(family => family.Husband != null && family.Wife != null).ToList();
            if (families.Count == 0)
                return null;

            XElement table = GetElement(TableElement, "");
            table.Add(GetHeaderRow(new[] { Resources.Husband, Resources.Wife, Resources.Reports_Marriage }, null));
            foreach (Family family in families)
            {
                // If either partner is private, or the hide setting is on and either partner is
                // living, the marriage cell is left empty while both names are still written. For
                // example, with a living husband, a deceased wife and the setting on, the row has
                // both names and an empty marriage cell.
                bool hidden = family.Husband.IsPrivate || family.Wife.IsPrivate
                    || (Settings.Default.Reports_HideLivingPeople && (family.Husband.IsLiving || family.Wife.IsLiving));
                string marriage = hidden || family.SpouseRelationship == null || family.SpouseRelationship.Marriage == null
                    ? string.Empty
                    : family.SpouseRelationship.Marriage.FactDateAndPlace ?? string.Empty;
                table.Add(GetRow(new object[] { GetPersonNameElement(family.Husband), GetPersonNameElement(family.Wife), marriage }, null));
            }
            return table;
        }

        /// <summary>
        /// The tasks of the family file.
        /// </summary>
        private static XElement ExportToDoList()
        {
            if (Data.Instance.Tasks.Count == 0)
                return null;

            XElement list = GetElement(HtmlTags.ul, "");
            foreach (Task task in Data.Instance.Tasks)
            {
                // Each item reads as the summary, then " — description" when there is a
                // description, then the status and priority in parentheses. A task with no
                // description gives "summary (status, priority)".
                XElement item = GetElement("li", task.TaskSummary);
                if (!string.IsNullOrEmpty(task.TaskDescription))
                {
                    item.Add(" \u2014 " + task.TaskDescription);
                }
                item.Add(string.Format(" ({0}, {1})", task.TaskStatus, task.TaskPriority));
                list.Add(item);
            }
            return list;
        }

        /// <summary>
        /// The sources of the family file; a source names its repository by the repository's id.
        /// </summary>
        private static XElement ExportSources()
        {
            // With no sources the section is left out. Otherwise there is one header row and one
            // row per source with five cells in the same order.
            if (Data.Instance.Sources.Count == 0)
                return null;

            XElement table = GetElement(TableElement, "");
            table.Add(GetHeaderRow(new[] { Resources.Sources_Title, Resources.Sources_Author, Resources.Sources_Publisher, Resources.Sources_Place, Resources.Sources_Repository }, null));
            foreach (Source source in Data.Instance.Sources)
            {
                // Missing text values become empty cells. The repository cell is empty when no
                // repository is found for the source's Repository value.
                table.Add(GetRow(new object[] { source.Title ?? string.Empty, source.Author ?? string.Empty, source.Publisher ?? string.Empty, source.Place ?? string.Empty, Data.Instance.Repositories.Find(source.Repository) == null ? string.Empty : Data.Instance.Repositories.Find(source.Repository).Title }, null));
            }
            return table;
        }

        #endregion Builders

        #region Discrepancy lookups

        /// <summary>
        /// Living people older than the oldest age a living person is given.
        /// </summary>
        private static IEnumerable<Person> GetPeopleWhoShouldBeDeceased()
        {
            // Only living people are passed on to flm.
            return Data.Instance.People.Where(p => p.IsLiving).Where(flm);
        }

        /// <summary>
        /// Each chain of natural parents that leads back to where it started, once.
        /// </summary>
        private static IEnumerable<IEnumerable<Person>> GetAncestralLoops()
        {
            // A person who already belongs to a reported loop is skipped, so each loop is listed
            // once. Take A, whose natural parent is B, and B, whose natural parent is A. The
            // search from A returns [A, B]. Both go into found, and B is then skipped.
            var loops = new List<List<Person>>();
            var found = new HashSet<Person>();
            foreach (Person person in Data.Instance.People)
            {
                if (found.Contains(person))
                    continue;
                List<Person> loop = FindAncestralLoop(person, person, new List<Person> { person });
                if (loop != null)
                {
                    loops.Add(loop);
                    found.UnionWith(loop);
                }
            }
            return loops;
        }

        /// <summary>
        /// This is a depth-first search up the natural parents. chain is the path from start to
        /// current. A loop is reported only when a parent is start itself, so a cycle further up is
        /// found from its own members.
        /// </summary>
        private static List<Person> FindAncestralLoop(Person start, Person current, List<Person> chain)
        {
            foreach (Person parent in current.NaturalParents)
            {
                if (parent == start)
                    return chain;
                // Parents already on the path are skipped, so a cycle that does not pass through
                // start cannot make the recursion go on forever.
                if (chain.Contains(parent))
                    continue;
                chain.Add(parent);
                List<Person> loop = FindAncestralLoop(start, parent, chain);
                if (loop != null)
                    return loop;
                // This backtracks, so chain again holds only the path to current before the next
                // parent is tried. The list returned on success is this same chain object.
                chain.RemoveAt(chain.Count - 1);
            }
            return null;
        }

        #endregion Discrepancy lookups
    }

    /// <summary>
    /// Lookups on the relationships of the loaded family.
    /// </summary>
    internal static class DataLookup
    {
        /// <summary>
        /// True when both partners are natural parents of the child.
        /// </summary>
        public static bool ChildIsTheBiologicalChildOfSpouses(Person child, Person parent1, Person parent2)
        {
            // The order of the two parents does not matter. If both arguments are the same person,
            // the result is true whenever that person is a natural parent of the child.
            List<Person> parents = child.NaturalParents;
            return parents.Contains(parent1) && parents.Contains(parent2);
        }
    }
}
