/*
 * Builds the family page of the web report as an XElement tree from the shared
 * _options.SelectedFamily. ExportFamily creates one root element and, in a fixed order, appends a
 * section for each Reports_FamilyInclude setting that is on: husband and wife details, ancestor
 * chart, descendant chart, marriage, the three generations of descendants, photos, story and
 * facts. Each section is an h2 heading followed by its body, and both are added only when the
 * section's exporter returns a non-null element. ExportFamilyPeopleList renders a set of people as
 * a table ordered by birth date, and ExportDetails renders one person's detail block. Both clear
 * the dates and ages of private people, and of living people when Reports_HideLivingPeople is set,
 * but still show the name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace Telvozo.MyFamilyTree
{
    public static partial class WebReport
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static XElement ExportFamily()
        {
            // Every section element starts as null and is assigned only if its setting is on. Root
            // is the single container handed back to the caller.
            XElement root = null;
            XElement detailsElement = null;
            XElement ancestorsChart = null;
            XElement descendantsChart = null;
            XElement marriageElement = null;
            XElement children = null;
            XElement grandChildren = null;
            XElement greatGrandChildren = null;
            XElement photos = null;
            XElement stories = null;
            XElement facts = null;

            // Sections are appended as children of root in the order of the setting checks below,
            // so that order is the page order.
            root = GetElement("root", "");

            // HUSBAND AND WIFE
            if (Properties.Settings.Default.Reports_FamilyIncludeHusbandWifeDetails)
            {
                // The same detailsElement variable is used for the husband and then the wife. The
                // husband block is added before the variable is overwritten, so it comes first on
                // the page.
                detailsElement = ExportDetails(_options.SelectedFamily.Husband);
                // The heading is added only together with its body, so a null result drops both.
                if (detailsElement != null)
                {
                    AddContent(root, GetElement("h2", MyFamilyTreeLocalization.Properties.Resources.Husband));
                    AddContent(root, detailsElement);
                }
                detailsElement = ExportDetails(_options.SelectedFamily.Wife);
                if (detailsElement != null)
                {
                    AddContent(root, GetElement("h2", MyFamilyTreeLocalization.Properties.Resources.Wife));
                    AddContent(root, detailsElement);
                }
            }

            // ANCESTORS
            if (Properties.Settings.Default.Reports_FamilyIncludeAncestors)
            {
                // True selects the ancestor chart. The descendants section below passes false to
                // the same method.
                ancestorsChart = ExportFamilyChart(true);
                if (ancestorsChart != null)
                {
                    AddContent(root, GetElement("h2", MyFamilyTreeLocalization.Properties.Resources.Reports_Ancestors));
                    AddContent(root, ancestorsChart);
                    // Two separators follow each chart. The marriage, list, photo, story and facts
                    // sections add none.
                    AddContent(root, GetSparator());
                    AddContent(root, GetSparator());
                }
            }

            // DESCENDANTS
            if (Properties.Settings.Default.Reports_FamilyIncludeDescendants)
            {
                descendantsChart = ExportFamilyChart(false);
                if (descendantsChart != null)
                {
                    AddContent(root, GetElement("h2", MyFamilyTreeLocalization.Properties.Resources.Reports_Descendants));
                    AddContent(root, descendantsChart);
                    AddContent(root, GetSparator());
                    AddContent(root, GetSparator());
                }
            }

            // MARRIAGE
            if (Properties.Settings.Default.Reports_FamilyIncludeMarriage)
            {
                marriageElement = ExportMarriage();
                if (marriageElement != null)
                {
                    AddContent(root, GetElement("h2", MyFamilyTreeLocalization.Properties.Resources.Reports_Marriage));
                    AddContent(root, marriageElement);
                }
            }

            // CHILDREN
            if (Properties.Settings.Default.Reports_FamilyIncludeChildren)
            {
                // Each generation is checked on its own. For example, a family with children but
                // no grandchildren gets a Children table and no GrandChildren heading, because
                // ExportFamilyPeopleList returns null for an empty collection.
                children = ExportFamilyPeopleList(_options.SelectedFamily.Children);
                if (children != null)
                {
                    AddContent(root, GetElement("h2", MyFamilyTreeLocalization.Properties.Resources.Reports_Children));
                    AddContent(root, children);
                }
                grandChildren = ExportFamilyPeopleList(_options.SelectedFamily.GrandChildren);
                if (grandChildren != null)
                {
                    AddContent(root, GetElement("h2", MyFamilyTreeLocalization.Properties.Resources.Reports_GrandChildren));
                    AddContent(root, grandChildren);
                }
                greatGrandChildren = ExportFamilyPeopleList(_options.SelectedFamily.GreatGrandChildren);
                if (greatGrandChildren != null)
                {
                    AddContent(root, GetElement("h2", MyFamilyTreeLocalization.Properties.Resources.Reports_GreatGrandChildren));
                    AddContent(root, greatGrandChildren);
                }
            }

            // PHOTOS
            if (Properties.Settings.Default.Reports_FamilyIncludePhotos)
            {
                photos = ExportPhotos();
                if (photos != null)
                {
                    AddContent(root, GetElement("h2", MyFamilyTreeLocalization.Properties.Resources.Reports_Photos));
                    AddContent(root, photos);
                }
            }

            // STORY
            if (Properties.Settings.Default.Reports_FamilyIncludeStory)
            {
                // The story section takes its heading from the generic Story resource and its body
                // from the family note.
                stories = ExportFamilyNote();
                if (stories != null)
                {
                    AddContent(root, GetElement("h2", MyFamilyTreeLocalization.Properties.Resources.Story));
                    AddContent(root, stories);
                }
            }

            // FACTS
            if (Properties.Settings.Default.Reports_FamilyIncludeFacts)
            {
                facts = ExportFacts();
                if (facts != null)
                {
                    AddContent(root, GetElement("h2", MyFamilyTreeLocalization.Properties.Resources.Reports_Facts));
                    AddContent(root, facts);
                }
            }

            // If every setting is off, or every section came back null, root holds only its empty
            // text. It is still returned rather than null.
            return root;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static XElement ExportFamilyPeopleList(IEnumerable<Person> people)
        {
            // Count() walks the whole sequence. The null result is what lets ExportFamily skip
            // both the heading and the table.
            if(people.Count()==0) return null;//if none then we don't add it
            // There is one flag per column, in the same order as headers and as the row value
            // arrays below, and all seven are visible. Adding a column means extending all three
            // arrays in step.
            bool[] cellVisible = new bool[] { true, true, true,true,true,true,true};
            string[] headers = new string[] { MyFamilyTreeLocalization.Properties.Resources.Reports_Image, MyFamilyTreeLocalization.Properties.Resources.Reports_Name, MyFamilyTreeLocalization.Properties.Resources.Reports_Age, MyFamilyTreeLocalization.Properties.Resources.Reports_BirthDate, MyFamilyTreeLocalization.Properties.Resources.Reports_BirthPlace, MyFamilyTreeLocalization.Properties.Resources.Reports_DeathDate, MyFamilyTreeLocalization.Properties.Resources.Reports_DeathPlace };
            // Rows are sorted by birth start date, ascending. The query is deferred and runs when
            // the foreach below first enumerates it.
            var orderedPeople = from p in people orderby p.Birth.FactDate.StartDate select p;
            XElement root = GetElement("table", "");
            XElement header = GetHeaderRow(headers, cellVisible);
            root.Add(header);

            foreach (Person p in orderedPeople)
            {
                // Private people, and living people when hiding is on, still get a row. Only the
                // name cell is filled and the other six cells are empty strings.
                if ((p.IsLiving && Properties.Settings.Default.Reports_HideLivingPeople) || p.IsPrivate)
                {
                    object[] values = 
                    {
                        string.Empty,
                        GetPersonNameElement(p),
                        string.Empty,
                        string.Empty,
                        string.Empty,
                        string.Empty,
                        string.Empty
                    };                  
                    root.Add(GetRow(values, cellVisible));
                }
                else
                {
                    GetFirstMarriage(p);
                    
                    // The values follow the header order: image, name, age, birth date, birth
                    // place, death date, death place. Null date or place text becomes an empty
                    // string, and age is blank when it has no value.
                    object[] values = 
                    {
                        GetPrimaryImageElement(p),
                        GetPersonNameElement(p),
                        (p.Age.HasValue ? p.Age.ToString() : string.Empty),
                        (p.Birth.FactDate.TextSummary ?? string.Empty),
                        (p.Birth.PlaceDetails.Description ?? string.Empty),
                        (p.Death.FactDate.TextSummary ?? string.Empty),
                        (p.Death.PlaceDetails.Description ?? string.Empty)
                    };
                    root.Add(GetRow(values, cellVisible));
                }
            }
            return root;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static XElement ExportDetails(Person person)
        {
            HTMLAttribute headingWidthAttribute;
            XElement root;
            XElement imageElement;
            string personName;
            string personAge;
            string birthInfo;
            string deathInfo;
            XElement nameElement;
            XElement imageColumn;
            HTMLAttribute detailColumnAttribute;
            XElement ageElement;
            XElement birthElement;
            XElement deathElement;
            XElement parentsElement;
            XElement parentsList;
            // All values are read first and then cleared for hidden people. Only age, birth and
            // death are cleared, so a hidden person's image and name still appear.
            imageElement = GetImageElement(person.PrimaryImage, "img", string.Empty);
            personName = GetName(person, false);
            // Calling ToString on a nullable with no value gives an empty string, so a person with
            // no age shows a blank age value.
            personAge = person.Age.ToString();
            birthInfo = person.Birth.FactDateAndPlace;
            deathInfo = person.Death.FactDateAndPlace;
            if ((person.IsLiving && Properties.Settings.Default.Reports_HideLivingPeople) || person.IsPrivate)
            {
                personAge = string.Empty;
                birthInfo = string.Empty;
                deathInfo = string.Empty;
            }
            // The whole block is a div carrying an inline width:250px style. GetElement gets null
            // text here, and the label and value columns are added to it as children.
            headingWidthAttribute = new HTMLAttribute("style", @"width:250px");
            root = GetElement("div", null, false, headingWidthAttribute);

            // Name and image
            nameElement = GetElement("column", "");
            // Each section is a column element holding a label div followed by a value div. The
            // name column also holds the image, inside a div with class alignleft.
            AddContent(nameElement, GetElement("div", MyFamilyTreeLocalization.Properties.Resources.Reports_Name));
            AddContent(nameElement, GetElement("div", personName));
            detailColumnAttribute = new HTMLAttribute("class", @"alignleft");
            imageColumn = GetElement("div", null, false, detailColumnAttribute);
            AddContent(imageColumn, imageElement);
            AddContent(nameElement, imageColumn);
            AddContent(root, nameElement);

            // Age
            ageElement = GetElement("column", "");
            AddContent(ageElement, GetElement("div", MyFamilyTreeLocalization.Properties.Resources.Reports_Age));
            AddContent(ageElement, GetElement("div", personAge));
            AddContent(root, ageElement);

            // Birth
            birthElement = GetElement("column", "");
            AddContent(birthElement, GetElement("div", MyFamilyTreeLocalization.Properties.Resources.Reports_Born));
            AddContent(birthElement, GetElement("div", birthInfo));
            AddContent(root, birthElement);

            // Death
            if (!person.IsLiving)
            {
                // The Died column is added only for people who are not living. A living person's
                // block therefore has four columns: name, age, born and parents.
                deathElement = GetElement("column", "");
                AddContent(deathElement, GetElement("div", MyFamilyTreeLocalization.Properties.Resources.Reports_Died));
                AddContent(deathElement, GetElement("div", deathInfo));
                AddContent(root, deathElement);
            }

            // Parents
            parentsElement = GetElement("column", "");
            AddContent(parentsElement, GetElement("div", MyFamilyTreeLocalization.Properties.Resources.Reports_Parents));
            parentsList = GetElement("div", "");
            // Each natural parent's name element is followed by a break, giving one parent per
            // line. With no natural parents the list div stays empty, but the Parents label is
            // still shown.
            foreach (Person parent in person.NaturalParents)
            {
                AddContent(parentsList, GetPersonNameElement(parent));
                AddContent(parentsList, GetBreak());
            }
            AddContent(parentsElement, parentsList);
            AddContent(root, parentsElement);
            // The returned div holds the name, age, born and parents columns, plus the died column
            // for a person who is not living.
            return root;
        }
    }
}
