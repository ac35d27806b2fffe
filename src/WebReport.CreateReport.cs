/*
 * Writes a family tree as one HTML page, together with the gender icons the page uses.
 * CreateReport stores the options and an image path prefix in static fields, saves four icons
 * under that prefix, and builds an html element that holds the head and content elements. In
 * preview mode it moves every element into the XHTML namespace. It then writes the document as
 * tab-indented UTF-8 and finishes with CleanUp. The private helpers turn a person into text or
 * lists: the first marriage, a relationship label, the immediate family, a pair of parents padded
 * with placeholders, a display name that respects privacy, and the facts and addresses that carry
 * a place.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Telvozo.MyFamilyTree
{
    public static partial class WebReport
    {
        #region Static methods

        /// <summary>
        /// fileName is both the output HTML path and the base for the image location. Outside
        /// backup mode, a file such as C:\r\tree.html gets a new folder named tree inside C:\r.
        /// </summary>
        public static void CreateReport(WebReportOptions options, string fileName)
        {
            // Stored in a static field for use while the page is built.
            _options = options;
            if (!options.IsBackup)
            {
                // Icon names such as _M_.png are appended directly to this string, so it works as
                // a file name prefix and not as a bare folder path.
                _htmlFilePath = FoldersManager.CreateNewFolder(Path.GetDirectoryName(Path.GetFullPath(fileName)), Path.GetFileNameWithoutExtension(fileName)).FullName + Constants.ImagePath;
            }
            else
            {
                _htmlFilePath = FoldersManager.CreateReportImageFolder(fileName) + Constants.ImagePath;
            }

            // Copy the gender icons to the image folder under the names the name cells (.gif) and
            // the missing-photo placeholders (.png) use.
            Telvozo.MyFamilyTreeLocalization.Properties.Resources.male_icon.Save(
                _htmlFilePath + "_M_.png");

            Telvozo.MyFamilyTreeLocalization.Properties.Resources.female_icon.Save(
                _htmlFilePath + "_F_.png");

            Telvozo.MyFamilyTreeLocalization.Properties.Resources.male1.Save(
                _htmlFilePath + "_M_.gif");

            Telvozo.MyFamilyTreeLocalization.Properties.Resources.female1.Save(
                _htmlFilePath + "_F_.gif");

            // CheckCharacters set to false lets characters that are invalid in XML pass through
            // instead of raising an error while the page is saved.
            var xmlWriterSettings = new XmlWriterSettings() { CheckCharacters = false, Indent = true, IndentChars = "\t" };

            // A document type with no public or system identifier is written as the short HTML5
            // form <!DOCTYPE html>.
            var head = new XDocumentType("html", null, null, null);
            HTMLAttribute namespaceAttribute = null;
            if (options.IsPreview)
            {
                namespaceAttribute = new HTMLAttribute("xmlns", "http://www.w3.org/1999/xhtml");
            }
            var body = GetElement("html", null, false, new[] { namespaceAttribute });
            body.Add(GetHeadElement(), GetContent());
            if (namespaceAttribute != null)
            {
                // The attribute declares the XHTML namespace as the default one, so every element of
                // the preview page is put in it; an element outside it could not be written.
                foreach (var element in body.DescendantsAndSelf())
                {
                    element.Name = XNamespace.Get(namespaceAttribute.Value) + element.Name.LocalName;
                }
            }

            // Both writers are released in the finally block even when saving throws. The
            // XmlWriter closes first so its buffered output is flushed into the StreamWriter
            // before that one closes.
            TextWriter writer = null;
            XmlWriter htmlWriter = null;
            try
            {
                // The false argument overwrites any existing file. UTF8Encoding(false) writes no
                // byte order mark.
                writer = new StreamWriter(fileName, false, new UTF8Encoding(false));
                htmlWriter = XmlWriter.Create(writer, xmlWriterSettings);
                var document = new XDocument(head, body);
                document.Save(htmlWriter);
            }
            finally
            {
                if (htmlWriter != null)
                {
                    htmlWriter.Close();
                }
                if (writer != null)
                {
                    writer.Close();
                }
            }

            // CleanUp is reached only after the file has been written; if saving throws, it is
            // skipped.
            CleanUp();
        }

        /// <summary>
        /// Never returns null: a person with no recorded marriage gets an empty IndividualFact, so
        /// callers can read it without a check. OrderBy is stable, so marriages on the same start
        /// date keep their collection order.
        /// </summary>
        private static Fact GetFirstMarriage(Person person)
        {
            // Spouse relationships are ordered by marriage date, so the earliest marriage comes
            // first.
            Fact marriage = person.SpouseRelationships.Where(spouseRelationship => spouseRelationship.Marriage != null).OrderBy(spouseRelationship => spouseRelationship.Marriage.FactDate.StartDate).Select(spouseRelationship => (Fact)spouseRelationship.Marriage).FirstOrDefault();
            if (marriage == null)
            {
                marriage = new IndividualFact();
            }

            return marriage;
        }

        /// <summary>
        /// Describes person2 as seen from person1. A Parent relationship means person2 is the
        /// parent, so person2's gender picks Mother or Father.
        /// </summary>
        private static string GetRelationshipDescription(Person person1, Person person2)
        {
            Relationship relationship = person1.Relationships.Find(person2.Id);
            string relation = string.Empty;
            string modifier = string.Empty;
            var relationshipType = relationship.RelationshipType;
            switch (relationshipType)
            {
                case RelationshipType.Parent:
                    var parentRelationship = (ParentRelationship)relationship;
                    relation = person2.Biology.Gender == Gender.Female ? Telvozo.MyFamilyTreeLocalization.Properties.Resources.Mother : Telvozo.MyFamilyTreeLocalization.Properties.Resources.Father;

                    if (parentRelationship.ParentChildModifier == ParentChildModifier.Natural)
                    {
                        modifier = Telvozo.MyFamilyTreeLocalization.Properties.Resources.Natural;
                    }
                    else if (parentRelationship.ParentChildModifier == ParentChildModifier.Adopted)
                    {
                        modifier = Telvozo.MyFamilyTreeLocalization.Properties.Resources.Adopted;
                    }
                    else if (parentRelationship.ParentChildModifier == ParentChildModifier.Foster)
                    {
                        modifier = Telvozo.MyFamilyTreeLocalization.Properties.Resources.Foster;
                    }

                    // Only a natural parent gets the bare label. For example, an adopted father
                    // becomes "Father (Adopted)", with the parts joined by the {0} ({1}) format.
                    if (modifier != Telvozo.MyFamilyTreeLocalization.Properties.Resources.Natural)
                    {
                        relation = string.Format(CultureInfo.CurrentCulture, "{0} ({1})", relation, modifier);
                    }
                    break;

                case RelationshipType.Child:
                    if (person2.Biology.Gender == Gender.Female)
                    {
                        relation = Telvozo.MyFamilyTreeLocalization.Properties.Resources.Daughter;
                    }
                    else
                    {
                        relation = Telvozo.MyFamilyTreeLocalization.Properties.Resources.Son;
                    }
                    break;

                case RelationshipType.Sibling:
                    if (person2.Biology.Gender == Gender.Female)
                    {
                        relation = Telvozo.MyFamilyTreeLocalization.Properties.Resources.Sister;
                    }
                    else
                    {
                        relation = Telvozo.MyFamilyTreeLocalization.Properties.Resources.Brother;
                    }
                    break;

                // Any relationship type not handled here falls through and returns the empty
                // string.
                case RelationshipType.Spouse:
                    relation = Telvozo.MyFamilyTreeLocalization.Properties.Resources.SpousePartner;
                    break;
            }

            return relation;
        }

        /// <summary>
        /// Builds the list in a fixed order: parents, then siblings, spouses and children.
        /// </summary>
        private static IEnumerable<Person> GetImmediateFamily(Person person)
        {
            var immediateFamily = new PeopleCollection();
            immediateFamily.AddRange(person.Parents);
            immediateFamily.AddRange(person.Siblings);
            immediateFamily.AddRange(person.Spouses);
            immediateFamily.AddRange(person.Children);
            return immediateFamily;
        }

        /// <summary>
        /// Fills two display slots through ref. When NaturalParents is null both arguments keep the
        /// values the caller passed.
        /// </summary>
        private static void GetParents(ref Person parentLeft, ref Person parentRight, Person person)
        {
            if (person.NaturalParents == null)
            {
                return;
            }

            switch (person.NaturalParents.Count())
            {
                // The count of natural parents picks the case. Two parents fill the slots in
                // collection order. One parent is paired with an Unknown placeholder of the
                // opposite gender. Zero, or more than two, gives two Unknown placeholders.
                case 2:
                    parentLeft = person.NaturalParents[0];
                    parentRight = person.NaturalParents[1];
                    break;

                case 1:
                    parentLeft = person.NaturalParents[0];
                    // Unlike the placeholders in the default case, this one does not set IsLiving
                    // to false.
                    parentRight = new Person(Telvozo.MyFamilyTreeLocalization.Properties.Resources.Unknown, string.Empty, parentLeft.Biology.Gender == Gender.Male ? Gender.Female : Gender.Male);
                    break;

                default:
                    // The female placeholder always takes the left slot and the male one the
                    // right.
                    parentLeft = new Person(Telvozo.MyFamilyTreeLocalization.Properties.Resources.Unknown, string.Empty, Gender.Female) { IsLiving = false };
                    parentRight = new Person(Telvozo.MyFamilyTreeLocalization.Properties.Resources.Unknown, string.Empty, Gender.Male) { IsLiving = false };
                    break;
            }
        }

        /// <summary>
        /// The hide setting comes from application settings, not from options. A living person who
        /// is not private and is hidden shows as the Living label plus the surname, for example
        /// "Living Smith", or the Unknown label when the surname is empty. A private person always
        /// shows the private record label, whether living or not.
        /// </summary>
        private static string GetName(WebReportOptions options, Person person)
        {
            string name = person.PrimaryName.ExtendedFullName;
            if (person.IsLiving && Properties.Settings.Default.Reports_HideLivingPeople && !person.IsPrivate)
            {
                string surname = string.IsNullOrEmpty(person.PrimaryName.Surname) ? Telvozo.MyFamilyTreeLocalization.Properties.Resources.Unknown : person.PrimaryName.Surname;
                name = Telvozo.MyFamilyTreeLocalization.Properties.Resources.Living + " " + surname;
            }
            else if (person.IsPrivate)
            {
                name = Telvozo.MyFamilyTreeLocalization.Properties.Resources.PrivateRecord;
            }

            return name;
        }

        /// <summary>
        /// Private people are skipped in both parts. A fact with both a place and addresses counts
        /// once for the place and once for each address whose ShortSummary is not empty. The query
        /// is lazy, so it reads Data.Instance.People only when it is enumerated.
        /// </summary>
        private static IEnumerable<TimelineCount> GetFactsWithPlaces()
        {
            // Get counts of facts with a place for people
            return
                Data.Instance.People.
                    Where(person => !person.IsPrivate).
                    SelectMany(person => person.Facts, (person, fact) => new { person, fact }).
                    Where(anon => !string.IsNullOrEmpty(anon.fact.Place)).
                    Select(anon => new TimelineCount(anon.fact, anon.person)).
                Concat(
                // Then addresses
                Data.Instance.People.
                    Where(person => !person.IsPrivate).
                    SelectMany(person => person.Facts, (person, fact) => new { person, fact }).
                    Where(anon => anon.fact.Addresses != null).
                    SelectMany(anon => anon.fact.Addresses.Addresses, (anon, address) => new { anon.person, anon.fact, address }).
                    Where(anon => !string.IsNullOrEmpty(anon.address.ShortSummary)).
                    Select(anon => new TimelineCount(anon.address, anon.person))
                );
        }
        #endregion Static methods
    }
}
