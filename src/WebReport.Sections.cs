/*
 * Builds the separate XElement sections of an HTML report: a header, a footer, a family note, a
 * person's story, a birthday calendar and an Ahnentafel ancestor table. Each method reads the
 * shared static `_options` (selected person or family, title, focus), the `Settings.Default`
 * report flags and `Data.Instance`. It assembles markup through the `GetElement`, `GetRow` and
 * image helpers and returns one element. The note and story sections return null when there is no
 * text, so callers must allow a missing section. None of these methods depends on another having
 * run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Runtime.CompilerServices;
using System.Globalization;
using Telvozo.MyFamilyTree.Properties;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Implements the functions for reports as HTML formatted printouts.
    /// </summary>
    public static partial class WebReport
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static XElement ExportFamilyNote()
        {
            // Whitespace-only stories count as empty, so no empty paragraph is emitted.
            if (String.IsNullOrWhiteSpace(_options.SelectedFamily.Story))
                return null;

            return GetElement("p", _options.SelectedFamily.Story, false, new HTMLAttribute[0]);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private static XElement ExportStory()
        {
            Person person = _options.SelectedPerson;

            if (!person.HasStory)
                return null;

            // A private record, or a living person when the hide-living setting is on, gets the
            // localized placeholder text instead of the story.
            if (person.IsPrivate)
            {
                return GetElement("p", MyFamilyTreeLocalization.Properties.Resources.PrivateRecord, false, new HTMLAttribute[0]);
            }
            else if (person.IsLiving && Settings.Default.Reports_HideLivingPeople)
            {
                return GetElement("p", MyFamilyTreeLocalization.Properties.Resources.PrivateRecord, false, new HTMLAttribute[0]);
            }
            else
                return GetElement("p", person.Story.StoryText, false, new HTMLAttribute[0]);

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static XElement ExportBirthdays()
        {
            // Get birthdays from data snapshot and sort the result in ascending order
            IEnumerable<Person> people;
            // The living-only filter is applied before grouping, so dates belonging only to
            // filtered-out people get no heading at all.
            if (Settings.Default.Reports_BirthdaysOnlyShowLivingPeople)
                people = Data.Instance.People.Where(p => p.IsLiving);
            else
                people = Data.Instance.People;

            // Grouping is on the full birth date, including the year, but ordering uses only month
            // and day. Two people born on 3 May 1950 and 3 May 1980 therefore land in separate
            // groups that sort next to each other.
            var orderedList = from p in people
                where p.Birth.FactDate.StartDate.HasValue
                group p by p.Birth.FactDate.StartDate.Value into g
                orderby g.Key.Month, g.Key.Day
                select g;

            // `current` holds the month-and-day heading text last written. It starts empty, so the
            // first group always opens a heading.
            string current = string.Empty;
            bool[] hasElement = new bool[] {true, true};

            XElement above = GetElement("p", "", false, new HTMLAttribute[0]);
            HTMLAttribute rowClassAttribute = new HTMLAttribute("class", "nobreak");
            XElement below = GetElement("table", null, false, new HTMLAttribute[] { rowClassAttribute });

            foreach (var grouping in orderedList)
            {
                // A new heading starts only when the month and day change.
                if (grouping.Key.ToString("MMMM d", CultureInfo.CurrentCulture) != current)
                {
                    // A table is closed and a fresh one started only when a heading already
                    // exists. Adjacent groups from different years that share a heading therefore
                    // keep adding rows to the same table.
                    if (string.Empty != current)
                    {
                        above.Add(below);
                        below = GetElement("table", null, false, new HTMLAttribute[] { rowClassAttribute });
                    }

                    current = grouping.Key.ToString("MMMM d", CultureInfo.CurrentCulture);
                    above.Add(GetElement("h1", current, false, new HTMLAttribute[0]));
                }

                // Add birthdays for every date.
                foreach (Person person in grouping.ToList())
                {
                    below.Add(
                        GetRow(new object[]{person.Birth.FactDate.TextSummary,
                            GetPersonNameElement(person)},
                            hasElement, null, true));
                }
            }

            // The last table is never closed inside the loop, so it is appended here. With no
            // birthdays at all this adds an empty table.
            above.Add(below);

            return above;
        }



        [MethodImpl(MethodImplOptions.NoInlining)]
        private static XElement ExportSummary()
        {
            string subTitleText = _options.ReportTitle;

            // Overlong titles are cut before being placed in the h1 heading.
            if (subTitleText.Length > 500)
            {
                subTitleText = subTitleText.Substring(0, 501);
            }

            XElement above = GetElement("div", null, false, new HTMLAttribute[] { new HTMLAttribute("class", "header") });

            // The crest image is added first, with "left" passed to the image helper, so it comes
            // before the title in the header div.
            if (Data.Instance.Family.FamilyProperties.HasFamilyCrest && Settings.Default.Reports_ShowFamilyCrest)
            {
                XElement imageElement = GetImageElement(Data.Instance.Family.FamilyProperties.FamilyCrest.FullyQualifiedPath, null, "left");
                above.Add(imageElement);
            }

            XElement subTitle = GetElement("h1", subTitleText, false, new HTMLAttribute[0]);
            XElement focus = GetElement("h2", _options.ReportFocus, false, new HTMLAttribute[0]);

            above.Add(subTitle);

            if (Settings.Default.Reports_ShowDate)
            {
                HTMLAttribute dateAttribute = new HTMLAttribute("class", "date");
                // The pattern comes from the current culture, but formatting with the invariant
                // culture takes month and day names from invariant data.
                var date = DateTime.Now.ToString(CultureInfo.CurrentCulture.DateTimeFormat.LongDatePattern, CultureInfo.InvariantCulture);
                above.Add(GetElement("h3", date, false, new HTMLAttribute[] { dateAttribute }));
            }

            above.Add(focus);
            above.Add(GetBreak());

            return above;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static XElement ExportFooter()
        {
            XElement above = GetElement("div", null, false, new HTMLAttribute[] { new HTMLAttribute("class", "footer") });

            above.Add(GetBreak());
            above.Add(MyFamilyTreeLocalization.Properties.Resources.DiagramPrintManager_Footer);
            above.Add(GetBreak());
            above.Add(string.Format(CultureInfo.CurrentCulture,
                MyFamilyTreeLocalization.Properties.Resources.DiagramPrintManager_Copyright, DateTime.Now.Year));

            return above;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static XElement ExportAhnentafel()
        {
            // `count` is the Ahnentafel number. It runs on across generations, so person n's
            // father and mother become 2n and 2n+1.
            int generation = 1;
            int count = 1;

            // Generation 1
            Person firstPerson = _options.SelectedPerson;
            // `tempPeople` is the generation being written and `people` gathers the next one. Both
            // keep null slots so positions stay aligned with the numbering.
            List<Person> tempPeople = new List<Person>();
            List<Person> people = new List<Person>();
            tempPeople.Add(firstPerson);

            bool[] hasElement = new bool[] {true, Settings.Default.Reports_AhnentafelShowPhotos, true};
            string[] dimensions = new string[] {"width:24px; font-weight:Bold; font-size:16px;", "width:auto;", string.Empty};

            // Maps a person's Id to the number at which they first appeared, so an ancestor
            // reached through several lines is fully shown only once.
            Dictionary<string, int> hasBeenAdded = new Dictionary<string, int>();

            XElement above = GetElement("table", "", false, new HTMLAttribute[0]);
            HTMLAttribute tableClassAttribute = new HTMLAttribute("class", "ahnentafel");

            // Each pass doubles the list, so generation k has 2^(k-1) rows. For example, 5
            // generations give 16 rows in the last table.
            for (int i = 0; i < Settings.Default.Reports_AhnentafelNumberOfGenerations; i++)
            {
                above.Add(GetElement("h2",
                    MyFamilyTreeLocalization.Properties.Resources.Reports_Generation.Replace("{0}", generation.ToString()),
                    false, new HTMLAttribute[0]));

                XElement metaTable = GetElement("table", null, false, new HTMLAttribute[] { tableClassAttribute });

                foreach (Person p in tempPeople)
                {
                    object name = string.Empty;
                    object image = string.Empty;

                    // An unknown ancestor shows a question mark but still pushes two null parents.
                    // This way the unknown father and mother of number 3 keep numbers 6 and 7.
                    if (p == null)
                    {
                        name = MyFamilyTreeLocalization.Properties.Resources.QuestionMark;
                        people.Add(null);
                        people.Add(null);
                    }
                    else
                    {
                        if (hasBeenAdded.ContainsKey(p.Id))
                        {
                            // A repeat appearance shows only the earlier number, with no image.
                            // Its parents are still queued, so their lines repeat under new
                            // numbers.
                            name = string.Format("{0}", hasBeenAdded[p.Id]);
                        }
                        else
                        {
                            image = GetPrimaryImageElement(p);
                            name = GetPersonNameElement(p);
                            hasBeenAdded.Add(p.Id, count);
                        }

                        // The father is always added before the mother. `FirstOrDefault` yields
                        // null when no natural parent of that gender exists.
                        people.Add(p.NaturalParents.Where(x => x.Biology.Gender == Gender.Male).FirstOrDefault());
                        people.Add(p.NaturalParents.Where(x => x.Biology.Gender == Gender.Female).FirstOrDefault());
                    }

                    // With photos turned off, this blanks the image cell even when one was
                    // fetched.
                    if (!Settings.Default.Reports_AhnentafelShowPhotos)
                        image = string.Empty;

                    metaTable.Add(GetRow(new object[] { count.ToString(), image, name }, hasElement, dimensions, true));
                    count++;
                }

                above.Add(metaTable);
                // The next generation's list replaces the current one and `people` is emptied for
                // reuse on the following pass.
                tempPeople.Clear();
                tempPeople.AddRange(people);
                people.Clear();
                generation++;
            }

            return above;
        }
    }
}
