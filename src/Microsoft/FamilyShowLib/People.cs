/*
 * Root object deserialized from a file's "Family" element. The XmlInclude attributes let the
 * serializer create the four Relationship subclasses that the importer later casts to.
 */
using System.Xml.Serialization;

namespace Microsoft.FamilyShowLib
{
    /// <summary>
    /// Represents the collection of people in the family tree.
    /// </summary>
    [XmlRoot("Family")]
    [XmlInclude(typeof(ParentRelationship)),
     XmlInclude(typeof(ChildRelationship)),
     XmlInclude(typeof(SpouseRelationship)),
     XmlInclude(typeof(SiblingRelationship))]
    public class People
    {
        public PeopleCollection PeopleCollection { get { return _peopleCollection; } }

        private PeopleCollection _peopleCollection;

        /// <summary>
        /// The collection is created here, since the property exposes only a getter.
        /// </summary>
        public People()
        {
            _peopleCollection = new PeopleCollection();
        }
    }
}
