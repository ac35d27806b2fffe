using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// The GEDCOM family records of an export (FAM): one per couple, and one per set of parents of
	/// a child for each kind of parent link, so adopted and natural children of a couple stand in
	/// two families.
	/// </summary>
	internal class GedcomFamilyMap
	{
		readonly Dictionary<string, GedcomFamily> _families = new Dictionary<string, GedcomFamily>();
		readonly List<GedcomFamily> _values = new List<GedcomFamily>();

		/// <summary>
		/// The families, in the order they were found.
		/// </summary>
		public IEnumerable<GedcomFamily> Values
		{
			get { return _values; }
		}

		/// <summary>
		/// Builds the families of the people, replacing any built before. Families get the ids F1, F2, ...
		/// </summary>
		/// <param name="people"></param>
		public void Create(PeopleCollection people)
		{
			_families.Clear();
			_values.Clear();

			foreach (Person person in people)
			{
				foreach (SpouseRelationship relationship in person.SpouseRelationships)
				{
					GedcomFamily family = GetFamily(person, relationship.RelationTo, ParentChildModifier.Natural);
					if (family.Relationship == null)
					{
						family.Relationship = relationship;
					}
				}

				// The parents of one kind (natural, adopted, ...) form one family; more than two
				// parents of a kind keep the first two.
				foreach (IGrouping<ParentChildModifier, ParentRelationship> parents in person.ParentRelationships.GroupBy(relationship => relationship.ParentChildModifier))
				{
					List<Person> parentList = parents.Select(relationship => relationship.RelationTo).ToList();
					GetFamily(parentList[0], parentList.Count > 1 ? parentList[1] : null, parents.Key).Children.Add(person);
				}
			}
		}

		/// <summary>
		/// Returns the family of the two partners (second may be null) with that pedigree, making it
		/// when new. The man is the husband; partners of one gender are ordered by id, so both
		/// partners find the same family.
		/// </summary>
		GedcomFamily GetFamily(Person first, Person second, ParentChildModifier modifier)
		{
			Person husband = first;
			Person wife = second;
			bool swap = second == null
				? first.Biology.Gender == Gender.Female
				: (first.Biology.Gender == second.Biology.Gender
					? string.CompareOrdinal(first.Id, second.Id) > 0
					: first.Biology.Gender == Gender.Female || second.Biology.Gender == Gender.Male);
			if (swap)
			{
				husband = second;
				wife = first;
			}

			// GEDCOM writes a natural link as "birth"; the other kinds by their name.
			string pedigree = modifier == ParentChildModifier.Natural ? "birth" : modifier.ToString().ToLowerInvariant();
			string key = string.Format(CultureInfo.InvariantCulture, "{0}|{1}|{2}", husband == null ? string.Empty : husband.Id, wife == null ? string.Empty : wife.Id, pedigree);

			GedcomFamily family;
			if (!_families.TryGetValue(key, out family))
			{
				family = new GedcomFamily(string.Format(CultureInfo.InvariantCulture, "F{0}", _values.Count + 1), husband, wife, pedigree);
				_families.Add(key, family);
				_values.Add(family);
			}
			return family;
		}
	}

	/// <summary>
	/// One GEDCOM family record: the partners, their children of one kind and, for the couple's
	/// own family, their spouse relationship.
	/// </summary>
	internal class GedcomFamily
	{
		readonly List<Person> _children = new List<Person>();

		public GedcomFamily(string id, Person husband, Person wife, string pedigree)
		{
			Id = id;
			Husband = husband;
			Wife = wife;
			Pedigree = pedigree;
		}

		public string Id { get; private set; }

		public Person Husband { get; private set; }

		public Person Wife { get; private set; }

		public List<Person> Children
		{
			get { return _children; }
		}

		/// <summary>
		/// The children's link to the partners: "birth", "adopted", "foster" or "witness".
		/// </summary>
		public string Pedigree { get; private set; }

		/// <summary>
		/// The partners' spouse relationship; null for a family of adopted, fostered or witnessed
		/// children, and for a single parent.
		/// </summary>
		public SpouseRelationship Relationship { get; set; }
	}
}
