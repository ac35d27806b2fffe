using System.Collections.Generic;
using System.Linq;

namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// Adds, changes and removes relationships between people. Every link is kept on both sides:
	/// parent and child, both siblings, both spouses.
	/// </summary>
	public static class RelationshipHelper
	{
		#region Adding

		/// <summary>
		/// Makes the parent a parent of the person. A natural parent's natural children become the
		/// person's siblings.
		/// </summary>
		public static void AddExistingParent(PeopleCollection family, Person person, Person parent, ParentChildModifier modifier)
		{
			family.AddChild(parent, person, modifier);
			if (!family.Contains(parent))
				family.Add(parent);

			if (modifier == ParentChildModifier.Natural)
				UpdateSiblings(family, person);
		}

		/// <summary>
		/// Makes the child a child of the person. A natural child becomes a sibling of the person's
		/// other natural children.
		/// </summary>
		public static void AddExistingChild(PeopleCollection family, Person person, Person child, ParentChildModifier modifier)
		{
			family.AddChild(person, child, modifier);

			if (modifier == ParentChildModifier.Natural)
				UpdateSiblings(family, child);
		}

		/// <summary>
		/// Makes the two people siblings; the sibling also becomes a sibling of the person's other
		/// siblings.
		/// </summary>
		public static void AddExistingSibling(PeopleCollection family, Person person, Person sibling)
		{
			foreach (Person other in person.Siblings)
				family.AddSibling(other, sibling);

			family.AddSibling(person, sibling);
		}

		/// <summary>
		/// Makes the two people spouses with the given status, unless they already are.
		/// </summary>
		public static void AddExistingSpouse(PeopleCollection family, Person person, Person spouse, SpouseModifier modifier)
		{
			if (person.GetSpouseRelationship(spouse) == null)
				person.Relationships.Add(new SpouseRelationship(spouse, modifier));
			if (spouse.GetSpouseRelationship(person) == null)
				spouse.Relationships.Add(new SpouseRelationship(person, modifier));

			if (!family.Contains(spouse))
				family.Add(spouse);
		}

		/// <summary>
		/// Makes the person a sibling of every natural child of their natural parents.
		/// </summary>
		public static void UpdateSiblings(PeopleCollection family, Person person)
		{
			foreach (Person parent in person.NaturalParents)
				foreach (Person child in parent.NaturalChildren)
					if (!child.Equals(person))
						family.AddSibling(person, child);
		}

		#endregion

		#region Removing

		/// <summary>
		/// Removes the link between the person and the parent on both sides.
		/// </summary>
		public static void RemoveParentChildRelationship(Person person, Person parent)
		{
			Remove(person, parent, RelationshipType.Parent);
			Remove(parent, person, RelationshipType.Child);
		}

		/// <summary>
		/// Removes the sibling links the person has through the parent: with each of the parent's
		/// children who no longer shares a natural parent with the person.
		/// </summary>
		public static void RemoveSiblingRelationships(Person person, Person parent)
		{
			List<Person> naturalParents = person.NaturalParents;
			foreach (Person sibling in parent.Children.Where(child => person.Siblings.Contains(child)))
				if (!sibling.NaturalParents.Any(naturalParents.Contains))
					RemoveSiblingRelationshipsOneToOne(person, sibling);
		}

		/// <summary>
		/// Removes the link between two siblings on both sides.
		/// </summary>
		public static void RemoveSiblingRelationshipsOneToOne(Person person, Person sibling)
		{
			Remove(person, sibling, RelationshipType.Sibling);
			Remove(sibling, person, RelationshipType.Sibling);
		}

		/// <summary>
		/// Removes the link between two spouses on both sides.
		/// </summary>
		public static void RemoveSpouseRelationship(Person person, Person spouse)
		{
			Remove(person, spouse, RelationshipType.Spouse);
			Remove(spouse, person, RelationshipType.Spouse);
		}

		private static void Remove(Person person, Person relative, RelationshipType type)
		{
			foreach (Relationship relationship in person.Relationships.Where(r => r.RelationshipType == type && relative.Equals(r.RelationTo)).ToList())
				person.Relationships.Remove(relationship);
		}

		#endregion

		#region Spouse details

		/// <summary>
		/// Sets the status of the marriage on both sides.
		/// </summary>
		public static void UpdateSpouseStatus(Person person, Person spouse, SpouseModifier modifier)
		{
			foreach (SpouseRelationship relationship in BothSides(person, spouse))
				relationship.SpouseModifier = modifier;
		}

		/// <summary>
		/// Sets the marriage fact on both sides.
		/// </summary>
		public static void UpdateMarriage(Person person, Person spouse, IndividualFact marriage)
		{
			foreach (SpouseRelationship relationship in BothSides(person, spouse))
				relationship.Marriage = marriage;
		}

		/// <summary>
		/// Sets the divorce fact on both sides.
		/// </summary>
		public static void UpdateDivorce(Person person, Person spouse, IndividualFact divorce)
		{
			foreach (SpouseRelationship relationship in BothSides(person, spouse))
				relationship.Divorce = divorce;
		}

		/// <summary>
		/// Copies the facts into both sides' collections (the edited collection is reused by the
		/// editor, so it is never shared with a relationship).
		/// </summary>
		public static void UpdateSpouseFacts(Person person, Person spouse, FactCollection facts)
		{
			foreach (SpouseRelationship relationship in BothSides(person, spouse))
			{
				relationship.Facts.Clear();
				relationship.Facts.AddRange(facts);
			}
		}

		/// <summary>
		/// Copies the LDS facts into both sides' collections.
		/// </summary>
		public static void UpdateSpouseLDSFacts(Person person, Person spouse, FactCollection facts)
		{
			foreach (SpouseRelationship relationship in BothSides(person, spouse))
			{
				relationship.LDSFacts.Clear();
				relationship.LDSFacts.AddRange(facts);
			}
		}

		/// <summary>
		/// Sets the marriage note on both sides.
		/// </summary>
		public static void UpdateSpouseNote(Person person, Person spouse, string note)
		{
			foreach (SpouseRelationship relationship in BothSides(person, spouse))
				relationship.Note = note;
		}

		private static IEnumerable<SpouseRelationship> BothSides(Person person, Person spouse)
		{
			return new[] { person.GetSpouseRelationship(spouse), spouse.GetSpouseRelationship(person) }.Where(r => r != null);
		}

		#endregion
	}
}
