using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

using Telvozo.MyFamilyTreeLocalization.Properties;

namespace Telvozo.MyFamilyTree
{
    #region Html Exporter

    /// <summary>
    /// Family tree web based report generator
    /// </summary>
    /// <complexity>10/100</complexity>
    public static partial class WebReport
    {

        /// <summary>
        /// Exports a family chart with the specified options
        /// </summary>
        /// <param name="ancestors">If set to true, ancestors tree will be exported, otherwise descendants tree will be used</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static XElement ExportFamilyChart(bool ancestors = false)
        {
            XElement husbandElement, wifeElement, husbandTree, wifeTree, mainSection;

            // The descendants chart follows only the husband, so the wife's other children are not
            // shown.
            if (!ancestors)
                return GetDescendantsTree(_options.SelectedFamily.Husband);

            husbandElement = GetElement(HtmlTags.H1, Resources.Husband, false);
            wifeElement = GetElement(HtmlTags.H1, Resources.Wife, false);
            husbandTree = GetAncestorTree(_options.SelectedFamily.Husband);
            wifeTree = GetAncestorTree(_options.SelectedFamily.Wife);

            mainSection = GetElement(HtmlTags.table, "", false);
            // The two separators keep the husband's chart and the wife's title apart in the
            // output.
            mainSection.Add(husbandElement, husbandTree, GetSparator(), GetSparator(), wifeElement, wifeTree);

            return mainSection;
        }

        /// <summary>
        /// Creates an ancestor chart.
        /// </summary>
        /// <param name="person">Person to create the chart for</param>
        /// <returns>The element contains the report</returns>
        /// <complexity>7/100</complexity>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static XElement GetAncestorTree(Person person)
        {
            HTMLAttribute rightToLeft;
            XElement mainSection, rowElement, personElement, parentsElement, fatherElement, motherElement, fatherParentsElement, motherParentsElement;
            // Every slot starts as a new Person, so a missing parent or grandparent still gets a
            // cell, built from that empty Person.
            Person father = new Person(), mother = new Person(), fatherFather = new Person(), fatherMother = new Person(), motherFather = new Person(), motherMother = new Person();

            //cleave up the father and mother
            GetParents(ref father, ref mother, person);

            //continue to ascend the family tree
            GetParents(ref fatherFather, ref fatherMother, father);
            // This must run after the first GetParents call, because mother is filled in by that
            // call.
            GetParents(ref motherFather, ref motherMother, mother);

            // Right-to-left direction lays the chart out with the person on one side and the
            // ancestors stretching across to the other.
            rightToLeft = new HTMLAttribute("style", "direction: rtl;");

            mainSection = GetElement(HtmlTags.table, "", false, rightToLeft);
            rowElement = GetElement(HtmlTags.tr, "", false);

            // GetGeneration with one person returns exactly one cell, so index 0 is always
            // present.
            personElement = GetGeneration(person)[0];
            // This repeats the rowspan of 3 that GetGeneration already sets on a single cell.
            personElement.SetAttributeValue((XName)"rowspan", "3");

            parentsElement = GetElement(HtmlTags.tr, "", false);

            fatherElement = GetGeneration(father)[0];
            fatherElement.SetAttributeValue((XName)"rowspan", "3");

            motherParentsElement = GetElement(HtmlTags.tr, "", false);
            foreach (XElement element in GetGeneration(motherFather, motherMother))
                motherParentsElement.Add(element);

            motherElement = GetGeneration(mother)[0];
            motherElement.SetAttributeValue((XName)"rowspan", "3");

            fatherParentsElement = GetElement(HtmlTags.tr, "", false);
            foreach (XElement element in GetGeneration(fatherFather, fatherMother))
                fatherParentsElement.Add(element);

            // Each grandparent row is nested inside its parent's cell, and each parent cell inside
            // the person's cell, so the chart is a chain of nested cells rather than a flat grid.
            motherElement.Add(motherParentsElement);
            fatherElement.Add(fatherParentsElement);
            parentsElement.Add(fatherElement, motherElement);
            personElement.Add(parentsElement);
            rowElement.Add(personElement);
            mainSection.Add(rowElement);

            mainSection.Add(GetBreak());
            mainSection.Add(GetBreak());

            return mainSection;
        }

        /// <summary>
        /// Creates a decendant chart for a specified person
        /// </summary>
        /// <param name="person">Person to make the chart for</param>
        /// <returns>The element containing the report</returns>
        /// <complexity>8/100</complexity>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static XElement GetDescendantsTree(Person person)
        {
            HTMLAttribute rightToLeft;
            XElement mainSection, nodeElement, personElement, childrenElement;
            List<XElement> generationList;
            int counter = 0;

            IEnumerator<XElement> desenum;
            rightToLeft = new HTMLAttribute("style", "direction: rtl;");

            //Main Section
            mainSection = GetElement(HtmlTags.table, "", false, rightToLeft);

            //Node Section
            nodeElement = GetElement(HtmlTags.table, "", false);

            personElement = GetGeneration(person)[0];
            personElement.SetAttributeValue((XName)"rowspan", "3");

            //Children Section
            childrenElement = GetElement(HtmlTags.tr, "", false);
            // Each child's cell in this list lines up by index with person.NaturalChildren, which
            // the loop below relies on when it reads counter.
            generationList = GetGeneration(person.NaturalChildren.ToArray());

            desenum = generationList.GetEnumerator();

            while (desenum.MoveNext())
            {
                var elementtable = GetElement(HtmlTags.table, "", false);
                // counter moves in step with the enumerator, so this reads the children of the
                // same child whose cell is desenum.Current; only two generations below the person
                // are drawn.
                var v = GetGeneration(person.NaturalChildren[counter].NaturalChildren.ToArray());

                // A table is nested under a child only when that child has children of their own,
                // so childless children get no empty table.
                if (v.Count() > 0)
                {
                    elementtable.Add(v);
                    desenum.Current.Add(elementtable);
                }

                counter++;
            }


            // With no children the person cell stays on its own, with no empty row under it.
            if (generationList.Count > 0)
            {
                childrenElement.Add(generationList);
                personElement.Add(childrenElement);
            }

            nodeElement.Add(personElement);
            mainSection.Add(nodeElement);
            mainSection.Add(GetBreak());
            mainSection.Add(GetBreak());

            return mainSection;
        }

        /// <summary>
        /// Returns a generation report part depending on the person it gives
        /// </summary>
        /// <param name="people">Array of people wanted to create a generation part for</param>
        /// <returns>A list of generation parts</returns>
        /// <complexity>4/100</complexity>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<XElement> GetGeneration(params Person[] people)
        {
            List<XElement> elements = null;

            elements = new List<XElement>();
            foreach (var person in people)
            {
                XElement element = GetElement(HtmlTags.td, "", false);
                element.Add(GetTreeNodeElement(person));
                elements.Add(element);
            }
            //Count the elements
            if (elements.Count == 1)
            {
                elements.First().SetAttributeValue((XName)"rowspan", "3");
            }
            else if (elements.Count >= 2)
            {
                elements.First().SetAttributeValue((XName)"rowspan", "2");
                elements.Last().SetAttributeValue((XName)"rowspan", "2");
            }

            return elements;
        }

        /// <summary>
        /// Calls person chart function with the specified options
        /// </summary>
        /// <param name="ancestors">If set to true, ancestors tree will be exported, otherwise descendants tree will be used</param>
        /// <returns>The report chart element</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static XElement ExportPersonChart(bool ancestors = false)
        {
            if (ancestors)
            {
                return GetAncestorTree(_options.SelectedPerson);
            }

            return GetDescendantsTree(_options.SelectedPerson);
        }

        /// <summary>
        /// Exports a list of people, normally used to display a list of spouses and siblings for a given person
        /// </summary>
        /// <param name="export">Whether to export this section or not.</param>
        /// <param name="mainSection">The main section to add the list to.</param>
        /// <param name="people">The list of people to export.</param>
        /// <param name="title">Title of the miniclist</param>
        /// <complexity>3/100</complexity>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ExportMiniPeopleList(bool export, XElement mainSection, IEnumerable<Person> people, string title)
        {
            if (export)
            {
                // The export check here repeats the outer one; only the empty-list check can
                // return. If people is a deferred query, Count() runs it once here and the loop
                // runs it again.
                if (!export || people.Count() == 0)
                    return;
                XElement container = GetElement(HtmlTags.ul, "", false);
                XElement titleElement = GetElement(HtmlTags.h3, title, false);
                foreach (Person item in people)
                {
                    container.Add(GetPersonNameElement(item));
                    container.Add(GetBreak());
                }

                mainSection.Add(titleElement, container);
            }
        }

        /// <summary>
        /// Gets the name of the person.
        /// </summary>
        /// <param name="person">The person.</param>
        /// <param name="firstLast">Return this person's name in "First Last" format.</param>
        /// <returns>
        /// Name of the person
        /// </returns>
        /// <complexity>5/100</complexity>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetName(Person person, bool firstLast = false)
        {
            string name;

            // With the hide setting on, a living person is shown only by surname, or by the
            // Unknown text when the surname is null or empty.
            if (person.IsLiving && Properties.Settings.Default.Reports_HideLivingPeople)
            {
                name = String.Format(Resources.Living, String.IsNullOrEmpty(person.PrimaryName.Surname) ? Resources.Unknown : person.PrimaryName.Surname);
            }
            else
            {
                name = firstLast ? person.PrimaryName.FirstLast : person.PrimaryName.ExtendedFullName;
            }

            // This check comes last so it overrides both the living text and the real name.
            if (person.IsPrivate)
                name = Resources.PrivateRecord;

            return name;
        }

        /// <summary>
        /// Gets the <see cref="XElement"/> for person name.
        /// </summary>
        /// <returns>
        /// A table cell holding the person's name and a gender icon
        /// </returns>
        /// <complexity>8/100</complexity>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static XElement GetPersonNameElement(Person person)
        {
            string name, imagePath;
            XElement element;

            name = GetName(person);
            // Gender icons are read from a folder next to the HTML file that takes the file's name
            // without extension; for example, report.html uses the folder report. Every gender
            // other than Male gets the female icon.
            imagePath = Path.Combine(Path.Combine(Path.GetDirectoryName(_htmlFilePath), Path.GetFileNameWithoutExtension(_htmlFilePath)), person.Biology.Gender == Gender.Male ? "_M_.gif" : "_F_.gif");

            element = new XElement(HtmlTags.td, name);
            element.Add(GetImageElement(imagePath, "16px", string.Empty));

            return element;
        }

        /// <summary>
        /// Gets person picture as an element
        /// </summary>
        /// <param name="person">The person whose picture is to be fetched</param>
        /// <returns>An html image element</returns>
        /// <complexity>9/100</complexity>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static XElement GetPrimaryImageElement(Person person)
        {
            string imagePath;

            // The placeholder is used when there is no image, when the image file is not on disk,
            // when the person is private, or when living people are hidden and this person is
            // living.
            if (!person.HasPrimaryImage || person.IsPrivate || !File.Exists(person.PrimaryImage) || (Properties.Settings.Default.Reports_HideLivingPeople && person.IsLiving))
            {
                // Unlike the name icon, only Female gets the female picture here, so every other
                // gender falls back to the male picture.
                imagePath = Path.Combine(Path.Combine(Path.GetDirectoryName(_htmlFilePath), Path.GetFileNameWithoutExtension(_htmlFilePath)), person.Biology.Gender == Gender.Female ? "_F_.png" : "_M_.png");
            }
            else
            {
                // The person's own image path is used as it is and is not copied into the report
                // folder.
                return GetImageElement(person.PrimaryImage, "200px", "");
            }

            return GetImageElement(imagePath, "200px", "");
        }
    }

    #endregion
}
