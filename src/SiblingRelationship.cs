using System;
using System.Windows; // System.Windows.Size

namespace Telvozo.MyFamilyTree
{ // classes in the model represent the genealogical data about individuals and their relationships
	/// <summary>
	/// Represents the relationship of two siblings. At most one instance of this class is allowed to represent
	/// the relationship of the same two siblings. The same instance may be used regardless of direction,
	/// i.e. it may be used by the sibling relationship of A->B and the sibling relationship of B->A.
	/// </summary>
	[Serializable()]
	public sealed class SiblingRelationship : Relationship
	{
	}
}
