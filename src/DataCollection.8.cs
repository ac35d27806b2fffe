#define TraceOut
#define DebugOut

using System;
using System.Xml.Serialization;

namespace Telvozo.MyFamilyTree {
	[Serializable()]
	[XmlRootAttribute(ElementName="Family")]
	[XmlInclude(typeof(Fact))]
	[XmlInclude(typeof(IndividualFact))]
	[XmlInclude(typeof(AttributeFact))]
	[XmlInclude(typeof(LDSFact))]
	[XmlInclude(typeof(LDSBaptismFact))]
	[XmlInclude(typeof(LDSEndowmentFact))]
	[XmlInclude(typeof(LDSChildSealingFact))]
	[XmlInclude(typeof(LDSSpouseSealingFact))]
	[XmlInclude(typeof(Relationship))]
	[XmlInclude(typeof(ChildRelationship))]
	[XmlInclude(typeof(ParentRelationship))]
	[XmlInclude(typeof(SpouseRelationship))]
	[XmlInclude(typeof(SiblingRelationship))]
	[XmlInclude(typeof(RelationshipCollection))]
	[XmlInclude(typeof(PeopleCollection))]
	[XmlInclude(typeof(SourceCollection))]
	[XmlInclude(typeof(CitationCollection))]
	[XmlInclude(typeof(RepositoryCollection))]
	[XmlInclude(typeof(AddressCollection))]
	[XmlInclude(typeof(TaskCollection))]
	[XmlInclude(typeof(FactCollection))]
	public partial class DataCollection : NotifyPropertyChangedBase, IDisposable {
	}
}
