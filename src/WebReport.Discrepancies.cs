/*
 * Builds the discrepancy section of the web report as one "ul" XElement by running a fixed
 * sequence of LINQ checks over Data.Instance.People. The checks compare fact start dates,
 * relationship counts, names and ancestral loops against thresholds from RulesOfLife settings.
 * Most checks pass their matches to ExportMiniPeopleList along with a Reports_Discrepancies
 * setting and a localized heading. Five sections are rendered inline: duplicate child names,
 * ancestral loops, facts before birth, facts after death and deceased events. Each of these adds
 * its h3 and items only when it has matches and its setting is on. The queries are deferred, so
 * each reads the current data when it is counted or enumerated, and sections appear in the order
 * of the blocks below.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using System.Xml.Linq;
using static Telvozo.MyFamilyTreeLocalization.Languages;



namespace Telvozo.MyFamilyTree
{
    public static partial class WebReport
    {
        #region PotentialDiscrepanciesForWebReport



        /// <summary>Returns the details of all current potential discrepancies as an XHTML list element for the web report.</summary>
        /// <returns>The details of all current potential discrepancies as an XHTML list element.</returns>
        static XElement ExportDiscrepencies()
        {
            // This is the list element returned to the caller. Every section below appends its
            // headings and items to it, so the report follows the order of the blocks in this
            // method.
            XElement result = GetElement("ul", "", false);



            // people born after they died - Birth fact is after death fact

            IEnumerable<Person> peopleBornAfterTheyDied = from person in Data.Instance.People where person.Birth != null where person.Death != null where person.Birth.FactDate.StartDate.HasValue where person.Death.FactDate.StartDate.HasValue
                                                          where person.Birth.FactDate.StartDate > person.Death.FactDate.StartDate select person;
            // The query above keeps people whose birth and death both have a start date and whose
            // birth start is later than their death start. Anyone lacking either date is left out
            // rather than flagged. ExportMiniPeopleList receives the enabling setting, the list
            // element, the still-deferred query and the heading.
            ExportMiniPeopleList(Telvozo.MyFamilyTree.Properties.Settings.Default.Reports_DiscrepanciesPeopleBornAfterTheyDied, result, peopleBornAfterTheyDied, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Reports_PeopleBornAfterTheyDied);





            // people who lived too long ...................................

            IEnumerable<Person> peopleWhoLivedTooLong = from person in Data.Instance.People where person.Birth != null where person.Death != null where person.Birth.FactDate.StartDate.HasValue where person.Death.FactDate.StartDate.HasValue
                                                        where person.Death.FactDate.StartDate - person.Birth.FactDate.StartDate > Telvozo.MyFamilyTree.Properties.Settings.Default.RulesOfLife_OldestHumanEver select person;
            // A person is listed when death start minus birth start exceeds
            // RulesOfLife_OldestHumanEver. Example: born 1800-01-01 and died 1925-01-01 gives a
            // span of about 125 years, which is flagged only if the setting is smaller than that.
            ExportMiniPeopleList(Telvozo.MyFamilyTree.Properties.Settings.Default.Reports_DiscrepanciesPeopleWhoLivedTooLong, result, peopleWhoLivedTooLong, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Reports_PeopleWhoLivedTooLong);





            // people who should be dead ...................................

            IEnumerable<Person> peopleWhoShouldBeDead = GetPeopleWhoShouldBeDeceased();
            // GetPeopleWhoShouldBeDeceased decides who belongs in this list. This block only
            // renders its result under its own setting and heading.
            ExportMiniPeopleList(Telvozo.MyFamilyTree.Properties.Settings.Default.Reports_DiscrepanciesPeopleWhoShouldBeDead, result, peopleWhoShouldBeDead, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Reports_PeopleWhoShouldBeDead);





            // parents born after having children - Child is born before biological parents

            IEnumerable<Person> peopleWithParentsBornTooLate = from person in Data.Instance.People where person.Birth != null where person.Birth.FactDate.StartDate.HasValue
                                                               where person.Spouses.Count > 0 from spouse in person.Spouses where spouse.Birth != null where spouse.Birth.FactDate.StartDate.HasValue
                                                               where person.NaturalChildren.Count > 0 from child in person.NaturalChildren where child.Birth != null where child.Birth.FactDate.StartDate.HasValue
                                                               where child.Birth.FactDate.StartDate < person.Birth.FactDate.StartDate
                                                               where DataLookup.ChildIsTheBiologicalChildOfSpouses(child, person, spouse)
                                                               select person;
            // The query above walks each person's spouses and natural children. It keeps the
            // person when a child was born before them and
            // DataLookup.ChildIsTheBiologicalChildOfSpouses holds for that child, person and
            // spouse. Because of the nested from clauses, a person is yielded once per matching
            // spouse and child pair, so the sequence can hold the same person more than once.
            ExportMiniPeopleList(Telvozo.MyFamilyTree.Properties.Settings.Default.Reports_DiscrepanciesParentsBornAfterHavingChildren, result, peopleWithParentsBornTooLate, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Reports_ParentsBornAfterHavingChildren);





            // mothers who died before having children ...................................

            IEnumerable<Person> mothersWhoDiedBeforeHavingChildren = from person in Data.Instance.People where person.Death != null where person.Death.FactDate.StartDate.HasValue where person.NaturalChildren.Count > 0
                                                                     from child in person.NaturalChildren where child.Birth != null && child.Birth.FactDate.StartDate.HasValue
                                                                     where child.Birth.FactDate.StartDate > person.Death.FactDate.StartDate
                                                                     select person;
            // The query keeps anyone with a dated death and natural children, and yields them once
            // for each child whose birth start falls after that death. It tests no other property
            // of the person.
            ExportMiniPeopleList(Telvozo.MyFamilyTree.Properties.Settings.Default.Reports_DiscrepanciesMothersWhoDiedBeforeHavingChildren, result, mothersWhoDiedBeforeHavingChildren, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Reports_MothersWhoDiedBeforeHavingChildren);





            // children born before their mother's birth ...................................

            IEnumerable<Person> childrenBornBeforeMothersBirth = from person in Data.Instance.People where person.NaturalChildren.Count > 0 from child in person.NaturalChildren
                                                                 where person.Birth != null && person.Birth.FactDate.StartDate.HasValue
                                                                 where child.Birth != null && child.Birth.FactDate.StartDate.HasValue
                                                                 where child.Birth.FactDate.StartDate < person.Birth.FactDate.StartDate
                                                                 select person;
            // Each parent is yielded once per natural child whose birth start precedes the
            // parent's own birth start. Both dates must have a value for the pair to be compared.
            ExportMiniPeopleList(Telvozo.MyFamilyTree.Properties.Settings.Default.Reports_DiscrepanciesChildrenBornBeforeMothersBirth, result, childrenBornBeforeMothersBirth, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Reports_ChildrenBornBeforeMothersBirth);





            // children born after their mother's death ..................................

            IEnumerable<Person> peopleWithChildrenBornTooOld = from person in Data.Instance.People where person.NaturalChildren.Count > 0 from child in person.NaturalChildren
                                                               where person.Death != null
                                                               where person.Death.FactDate.StartDate.HasValue
                                                               where child.Birth != null && child.Birth.FactDate.StartDate.HasValue
                                                               where child.Birth.FactDate.StartDate > person.Death.FactDate.StartDate
                                                               select person;
            // This uses the same comparison as the mothers-who-died check above, a child born
            // after the parent's dated death, but sends the result under its own setting and
            // heading.
            ExportMiniPeopleList(Telvozo.MyFamilyTree.Properties.Settings.Default.Reports_DiscrepanciesChildrenBornAfterMothersDeath, result, peopleWithChildrenBornTooOld, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Reports_ChildrenBornAfterMothersDeath);





            // mothers who bore children who were born too young ...................................

            IEnumerable<Person> mothersBoreChildrenTooYoung = from person in Data.Instance.People where person.Birth != null where person.Birth.FactDate.StartDate.HasValue
                                                              where person.NaturalChildren.Count > 0 where person.Birth.FactDate.StartDate.HasValue
                                                              where person.NaturalChildren.Min(child => child.Birth.FactDate.StartDate) - person.Birth.FactDate.StartDate < Telvozo.MyFamilyTree.Properties.Settings.Default.RulesOfLife_FertileAgeMother select person;
            // Min over nullable dates picks the earliest child birth; it ignores null start dates
            // and returns null if none remain. A null difference makes the lifted comparison
            // false, so that parent is not listed. Example: a parent born 1870 whose first child
            // was born 1880 gives about ten years, which is flagged when that is below
            // RulesOfLife_FertileAgeMother.
            ExportMiniPeopleList(Telvozo.MyFamilyTree.Properties.Settings.Default.Reports_DiscrepanciesMothersWhoBoreChildrenTooYoung, result, mothersBoreChildrenTooYoung, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Reports_MothersWhoBoreChildrenTooYoung);





            // mothers who bore children who were born too old ...................................

            IEnumerable<Person> mothersBoreChildrenTooOld = from person in Data.Instance.People where person.Birth != null where person.Birth.FactDate.StartDate.HasValue
                                                            where person.NaturalChildren.Count > 0 where person.Birth.FactDate.StartDate.HasValue
                                                            where person.NaturalChildren.Max(child => child.Birth.FactDate.StartDate) - person.Birth.FactDate.StartDate > Telvozo.MyFamilyTree.Properties.Settings.Default.RulesOfLife_FertileAgeMother select person;
            // This mirrors the previous check. Max picks the latest child birth, and the parent is
            // listed when the span from their own birth exceeds the same
            // RulesOfLife_FertileAgeMother setting.
            ExportMiniPeopleList(Telvozo.MyFamilyTree.Properties.Settings.Default.Reports_DiscrepanciesMothersWhoBoreChildrenTooOld, result, mothersBoreChildrenTooOld, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Reports_MothersWhoBoreChildrenTooOld);





            // people with duplicately named children ...................................

            IEnumerable<IGrouping<string, Person>> duplicatelyNamedChildren = from person in Data.Instance.People from child in person.NaturalChildren
                                                                              group child by person.PrimaryName.ExtendedFullName + "|" + child.PrimaryName.ExtendedFullName into children
                                                                              where children.Count() > 1
                                                                              select children;
            // The grouping query keys each child by parent full name, then "|", then child full
            // name, and keeps groups of two or more. Here it only decides through Count() whether
            // the section is written at all; the loop below rebuilds the duplicates per parent for
            // display.
            if (duplicatelyNamedChildren.Count() > 0 && Telvozo.MyFamilyTree.Properties.Settings.Default.Reports_DiscrepanciesPeopleWithDuplicatelyNamedChildren)
            {
                // The heading is written once, before any parent entry.
                result.Add(GetElement("h3", Telvozo.MyFamilyTreeLocalization.Properties.Resources.Reports_PeopleWithDuplicatelyNamedChildren, false));

                // Parents with fewer than two natural children are skipped, since a duplicate
                // needs at least two.
                foreach (Person person in from parent in Data.Instance.People where parent.NaturalChildren.Count > 1 select parent)
                {
                    List<Person> loopedNaturalChildren = person.NaturalChildren as List<Person>;

                    // Groups this parent's children by ExtendedFullName and keeps names shared by
                    // two or more children. Names match only when the strings are exactly equal.
                    var loopedChildrenWithSameName = loopedNaturalChildren.GroupBy(p => p.PrimaryName.ExtendedFullName).Where(group => group.Count() > 1);
                    if (loopedChildrenWithSameName.Count() > 0)
                    {
                        // Each parent gets one list item holding a line for every repeated name.
                        XElement xPeopleWithLoopedChildren = GetElement("li", "", false);
                        foreach (var duplicateChildName in loopedChildrenWithSameName)
                        {
                            // The parent's name element is added again for each duplicated name. A
                            // parent with two different repeated names therefore appears on two
                            // lines inside the same item.
                            xPeopleWithLoopedChildren.Add(GetPersonNameElement(person));

                            xPeopleWithLoopedChildren.Add(" &#8212; ");

                            // The counter i tracks the position within the group so that the last
                            // child gets no trailing "and ".
                            int i = 1;
                            string separator = "and ";
                            // Example: two children both named Ann Lee produce "\"Ann Lee\" and "
                            // followed by "\"Ann Lee\" ", since the last pass formats with an
                            // empty separator.
                            foreach (var duplicateChild in duplicateChildName)
                            {
                                // Count() on the group is evaluated again on every pass.
                                if (i == duplicateChildName.Count()) { separator = string.Empty; }
                                xPeopleWithLoopedChildren.Add(string.Format("\"{0}\" {1}", duplicateChild.PrimaryName.ExtendedFullName, separator));

                                i++;
                            }

                            // A break ends the line for this repeated name before the next group
                            // starts.
                            xPeopleWithLoopedChildren.Add(GetBreak());
                        }

                        result.Add(xPeopleWithLoopedChildren);
                    }
                }
            }





            // people with cyclical ancestors ...................................

            IEnumerable<IEnumerable<Person>> ancestralLoops = GetAncestralLoops();
            // GetAncestralLoops is called once, and its result is counted here and then
            // enumerated. Each element is one loop, given as a sequence of people.
            if (ancestralLoops.Count() > 0 && Telvozo.MyFamilyTree.Properties.Settings.Default.Reports_DiscrepanciesAncestralLoops)
            {
                result.Add(GetElement("h3", Telvozo.MyFamilyTreeLocalization.Properties.Resources.Reports_AncestralLoops, false));

                // Loop numbers in the h4 headings start at 1 and follow enumeration order.
                int loopNumber = 1;
                foreach (IEnumerable<Person> ancestralLoop in ancestralLoops)
                {
                    result.Add(GetElement("h4", string.Format("{0} {1}", Telvozo.MyFamilyTreeLocalization.Properties.Resources.Reports_AncestralLoop, loopNumber), false));

                    XElement xAncestralLoop = GetElement("li", "", false);
                    int index = 0;
                    // The last member is fetched first because the text opens by naming it as the
                    // parent of the first member, which closes the cycle.
                    Person lastPerson = ancestralLoop.Last();
                    foreach (Person loopMember in ancestralLoop)
                    {
                        // Only the first pass writes the opening line.
                        if (index == 0)
                        {
                            xAncestralLoop.Add(string.Format("{0} {1}", GetName(lastPerson, false), Telvozo.MyFamilyTreeLocalization.Properties.Resources.Reports_IsTheParentOf));
                            xAncestralLoop.Add(GetBreak());
                        }

                        // Members before the last are written as "who is the parent of" each name,
                        // and the last member is written with its name alone. Example: loop A, B,
                        // C reads "C is the parent of", "who is the parent of A", "who is the
                        // parent of B", "C", so the chain ends where it began. A one-member loop A
                        // reads "A is the parent of", then "A".
                        if (index >= ancestralLoop.Count() - 1)
                        {
                            xAncestralLoop.Add(GetName(loopMember, false));
                        }
                        else
                        {
                            xAncestralLoop.Add(string.Format("{0} {1}", Telvozo.MyFamilyTreeLocalization.Properties.Resources.Reports_WhoIsTheParentOf, GetName(loopMember, false)));
                        }
                        // Every member line, including the last, ends with a break.
                        xAncestralLoop.Add(GetBreak());

                        index++;
                    }

                    // The finished item is added after the h4 for its loop, and the number then
                    // advances.
                    result.Add(xAncestralLoop);
                    loopNumber++;
                }
            }

            // This break is added even when the loop section is switched off or empty.
            result.Add(GetBreak());





            // people missing parents ...........................................

            IEnumerable<Person> peopleMissingParents = from person in Data.Instance.People where person.NaturalParents.Count.Equals(0) where !(person.Siblings.Count > 0) select person;
            // People with no natural parents are listed only if they also have no siblings.
            // Someone with recorded siblings but no parents is left out.
            ExportMiniPeopleList(Telvozo.MyFamilyTree.Properties.Settings.Default.Reports_DiscrepanciesPeopleWithNoParents, result, peopleMissingParents, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Reports_PeopleWithNoParents);





            // people with only 1 parent ........................................

            IEnumerable<Person> peopleWithOneParent = from person in Data.Instance.People where person.NaturalParents.Count.Equals(1) select person;
            // Only a natural parent count of exactly one matches.
            ExportMiniPeopleList(Telvozo.MyFamilyTree.Properties.Settings.Default.Reports_DiscrepanciesPeopleWithOnlyOneParent, result, peopleWithOneParent, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Reports_PeopleWithOnlyOneParent);





            // people with more than 2 parents ..................................

            IEnumerable<Person> peopleWithTooManyParents = from person in Data.Instance.People where person.NaturalParents.Count.Equals(3) select person;
            // Only a natural parent count of exactly three matches.
            ExportMiniPeopleList(Telvozo.MyFamilyTree.Properties.Settings.Default.Reports_DiscrepanciesPeopleWithMoreThan2NaturalParents, result, peopleWithTooManyParents, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Reports_PeopleWithMoreThan2NaturalParents);





            // people whose partners are too old/young - Spouses at marriage differing in age by too much  ..............................

            IEnumerable<Person> peopleWithExtremelyYoungOrOldSpouse = from person in Data.Instance.People where person.Birth != null where person.Birth.FactDate.StartDate.HasValue
                                                                      where person.Spouses.Count > 0 from spouse in person.Spouses where spouse.Birth != null where spouse.Birth.FactDate.StartDate.HasValue
                                                                      where spouse.Birth.FactDate.StartDate.HasValue where spouse.Birth.FactDate.StartDate.HasValue
                                                                      where Math.Abs(person.Birth.FactDate.StartDate.Value.Year - spouse.Birth.FactDate.StartDate.Value.Year) >= Telvozo.MyFamilyTree.Properties.Settings.Default.RulesOfLife_AgeDifferenceBetweenSpouses
                                                                      select person;
            // Only birth years are compared, not full dates; the absolute difference is flagged at
            // or above RulesOfLife_AgeDifferenceBetweenSpouses. Example: births in 1850 and 1875
            // give 25, which is flagged when the setting is 25 or less. A person is yielded once
            // per qualifying spouse.
            ExportMiniPeopleList(Telvozo.MyFamilyTree.Properties.Settings.Default.Reports_DiscrepanciesPeopleMuchOlderThanTheirSpouse, result, peopleWithExtremelyYoungOrOldSpouse, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Reports_PeopleMuchOlderThanTheirSpouse);





            // people who married too young

            IEnumerable<Person> peopleWhoMarriedTooYoung = from person in Data.Instance.People where person.Birth != null where person.Birth.FactDate.StartDate.HasValue where person.Spouses.Count > 0
                                                           where person.SpouseRelationships.Where(relationship => relationship.Marriage != null).Min(relationship => relationship.Marriage.FactDate.StartDate) - person.Birth.FactDate.StartDate < Telvozo.MyFamilyTree.Properties.Settings.Default.RulesOfLife_MarryingTooYoung
                                                           select person;
            // The earliest marriage start across relationships that have a Marriage fact is
            // subtracted from the birth start. If there is no marriage fact or none is dated, Min
            // over the nullable dates returns null and the person is not listed. Otherwise the
            // person is flagged when the span is below RulesOfLife_MarryingTooYoung.
            ExportMiniPeopleList(Telvozo.MyFamilyTree.Properties.Settings.Default.Reports_DiscrepanciesPeopleMarriedTooYoung, result, peopleWhoMarriedTooYoung, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Reports_PeopleMarriedTooYoung);





            // people who married too old

            IEnumerable<Person> peopleWhoMarriedTooOld = from person in Data.Instance.People where person.Birth != null where person.Birth.FactDate.StartDate.HasValue where person.Spouses.Count > 0
                                                         where person.SpouseRelationships.Where(relationship => relationship.Marriage != null).Min(relationship => relationship.Marriage.FactDate.StartDate) - person.Birth.FactDate.StartDate > Telvozo.MyFamilyTree.Properties.Settings.Default.RulesOfLife_MarryingTooOld
                                                         select person;
            // This also measures from the earliest marriage, not the latest, and flags the person
            // when that span exceeds RulesOfLife_MarryingTooOld.
            ExportMiniPeopleList(Telvozo.MyFamilyTree.Properties.Settings.Default.Reports_DiscrepanciesPeopleMarriedTooOld, result, peopleWhoMarriedTooOld, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Reports_PeopleMarriedTooOld);





            // people who have facts BEFORE their birth

            IEnumerable<Person> peopleWithEventsBeforeBirth = from person in Data.Instance.People from fact in person.AllFacts where fact.FactDate.StartDate.HasValue
                                                             where person.Birth != null where person.Birth.FactDate.StartDate.HasValue
                                                             where fact.FactDate.StartDate < person.Birth.FactDate.StartDate
                                                             select person;
            // The selection above yields a person once for each dated fact that starts before
            // their dated birth. The section is written only if there is at least one match and
            // its setting is on.
            if (peopleWithEventsBeforeBirth.Count() > 0 && Telvozo.MyFamilyTree.Properties.Settings.Default.Reports_DiscrepanciesEventsBeforeBirth)
            {
                result.Add(GetElement("h3", Telvozo.MyFamilyTreeLocalization.Properties.Resources.Reports_PeopleWithEventsBeforeBirth, false));

                // Because of that repetition, a person with two early facts gets two identical
                // list items.
                foreach (Person person in peopleWithEventsBeforeBirth)
                {
                    XElement xPersonWithEvents = GetElement("li", "", false);
                    // This recomputes just this person's early facts so they can be named,
                    // skipping null facts. person.Birth is known to be dated here because the
                    // outer query required it.
                    IEnumerable<Fact> factsBeforeBirth = from fact in person.AllFacts where fact != null where fact.FactDate.StartDate.HasValue
                                                         where fact.FactDate.StartDate < person.Birth.FactDate.StartDate
                                                         select fact;

                    xPersonWithEvents.Add(GetPersonNameElement(person));
                    xPersonWithEvents.Add(" &#8212; ");

                    // Facts are joined with ", ", and the separator is cleared for the last one.
                    // Example: two early facts render as "tag (date summary), tag (date summary)".
                    int i = 1;
                    string separator = ", ";
                    foreach (Fact eventFact in factsBeforeBirth)
                    {
                        // Count() reruns the fact query on every pass.
                        if (i == factsBeforeBirth.Count()) { separator = string.Empty; }
                        xPersonWithEvents.Add(string.Format("{0} ({1}){2}", eventFact.LocalizedTag, eventFact.FactDate.TextSummary, separator));

                        i++;
                    }

                    // Each person's item ends with a break before being appended to the list.
                    xPersonWithEvents.Add(GetBreak());
                    result.Add(xPersonWithEvents);
                }
            }





            // people who have facts AFTER their (first) death

            IEnumerable<Person> peopleWithEventsAfterDeath = from person in Data.Instance.People from fact  in person.AllFacts where fact.FactDate.StartDate.HasValue
                                                             where person.Death != null  where person.Death.FactDate.StartDate.HasValue
                                                             where fact.FactDate.StartDate > person.Death.FactDate.StartDate
                                                             select person;
            // This section has the same shape as the before-birth section, but selects dated facts
            // whose start is after the dated death start; a person is repeated once per such fact.
            if (peopleWithEventsAfterDeath.Count() > 0 && Telvozo.MyFamilyTree.Properties.Settings.Default.Reports_DiscrepanciesEventsAfterDeath)
            {
                result.Add(GetElement("h3", Telvozo.MyFamilyTreeLocalization.Properties.Resources.Reports_PeopleWithEventsAfterDeath, false));

                foreach (Person person in peopleWithEventsAfterDeath)
                {
                    XElement xPersonWithEvents = GetElement("li", "", false);
                    // This rebuilds the late facts for the current person; the outer query
                    // guarantees that person.Death has a start date.
                    IEnumerable<Fact> factsAfterDeath = from fact in person.AllFacts where fact != null where fact.FactDate.StartDate.HasValue
                                                        where fact.FactDate.StartDate > person.Death.FactDate.StartDate
                                                        select fact;

                    xPersonWithEvents.Add(GetPersonNameElement(person));
                    xPersonWithEvents.Add(" &#8212; ");

                    int i = 1;
                    string separator = ", ";
                    foreach (Fact eventFact in factsAfterDeath)
                    {
                        // The last fact gets no trailing comma; Count() reruns the query on every
                        // pass.
                        if (i == factsAfterDeath.Count()) { separator = string.Empty; }
                        xPersonWithEvents.Add(string.Format("{0} ({1}){2}", eventFact.LocalizedTag, eventFact.FactDate.TextSummary, separator));

                        i++;
                    }

                    xPersonWithEvents.Add(GetBreak());
                    result.Add(xPersonWithEvents);
                }
            }





            // people whose DEATH events are prior to other deathlike events

            IEnumerable<Person> peopleWithEventsAfterDeceasedEvents = from person in Data.Instance.People from fact  in person.AllFacts where fact.FactDate.StartDate.HasValue
                                                                      where person.Death != null where person.Death.FactDate.StartDate.HasValue
                                                                      where fact.FactDate.StartDate > person.Death.FactDate.StartDate
                                                                      select person;
            // The selection and the per-person fact list here match the after-death section
            // exactly. This block differs only in its enabling setting and its heading, so when
            // both settings are on, the same people and facts appear twice.
            if (peopleWithEventsAfterDeceasedEvents.Count() > 0 && Telvozo.MyFamilyTree.Properties.Settings.Default.Reports_DiscrepanciesDeathEventsBeforeDeath)
            {
                result.Add(GetElement("h3", Telvozo.MyFamilyTreeLocalization.Properties.Resources.Reports_PeopleWithDeceasedEventsBeforeDeath, false));

                foreach (Person person in peopleWithEventsAfterDeceasedEvents)
                {
                    XElement xPersonWithEvents = GetElement("li", "", false);
                    // The late facts are gathered in the same way as in the previous section.
                    IEnumerable<Fact> factsAfterDeceasedEvents = from fact in person.AllFacts where fact != null where fact.FactDate.StartDate.HasValue
                                                                 where fact.FactDate.StartDate > person.Death.FactDate.StartDate
                                                                 select fact;

                    xPersonWithEvents.Add(GetPersonNameElement(person));
                    xPersonWithEvents.Add(" &#8212; ");

                    int i = 1;
                    string separator = ", ";
                    foreach (Fact eventFact in factsAfterDeceasedEvents)
                    {
                        // The last fact gets no trailing comma; Count() reruns the query on every
                        // pass.
                        if (i == factsAfterDeceasedEvents.Count()) { separator = string.Empty; }
                        xPersonWithEvents.Add(string.Format("{0} ({1}){2}", eventFact.LocalizedTag, eventFact.FactDate.TextSummary, separator));

                        i++;
                    }

                    xPersonWithEvents.Add(GetBreak());
                    result.Add(xPersonWithEvents);
                }
            }





            // The list holds every enabled section that had matches, in the order of the blocks
            // above, plus the break after the loop section.
            return result;
        }

        #endregion

    }


}
