/*
 * Exercises the static RelationshipHelper calls that link people held in a PeopleCollection. The
 * tests check that each link is stored on both people, and that sibling links follow from the
 * parent links. xUnit builds a new instance of the class for each test, so the fields below start
 * fresh every time, with only the child in the family.
 */
using Xunit;

namespace Telvozo.MyFamilyTree.Tests
{
	public class RelationshipHelperTests
	{
		/// <summary>
		/// These are per test, not shared across tests, because of the per-test instance. A test
		/// can link them freely without affecting the other tests.
		/// </summary>
		private readonly PeopleCollection _family = new PeopleCollection();
		private readonly Person _child = new Person("Anna", "Berg", Gender.Female);
		private readonly Person _father = new Person("Carl", "Berg", Gender.Male);
		private readonly Person _mother = new Person("Dora", "Berg", Gender.Female);

		public RelationshipHelperTests()
		{
			// Only the child is added here. The tests rely on the helper calls to bring the other
			// people in, and the first test checks this for the father.
			_family.Add(_child);
		}

		[Fact]
		public void AddingAParentLinksBothWaysAndMakesTheParentsChildrenSiblings()
		{
			var brother = new Person("Emil", "Berg", Gender.Male);
			// The brother is already the father's child before the child gets that parent. Any
			// siblinghood must therefore come from the parent's existing children.
			RelationshipHelper.AddExistingChild(_family, _father, brother, ParentChildModifier.Natural);

			RelationshipHelper.AddExistingParent(_family, _child, _father, ParentChildModifier.Natural);

			Assert.Contains(_father, _child.NaturalParents);
			Assert.Contains(_child, _father.NaturalChildren);
			Assert.Contains(_father, _family);
			Assert.Contains(brother, _child.Siblings);
			Assert.Contains(_child, brother.Siblings);
		}

		[Fact]
		public void AnAdoptiveParentMakesNoSiblings()
		{
			var brother = new Person("Emil", "Berg", Gender.Male);
			RelationshipHelper.AddExistingChild(_family, _father, brother, ParentChildModifier.Natural);

			// The setup is the same as in the first test, but the link is Adopted, and no sibling
			// links result.
			RelationshipHelper.AddExistingParent(_family, _child, _father, ParentChildModifier.Adopted);

			Assert.Contains(_father, _child.AdoptiveParents);
			Assert.Empty(_child.Siblings);
		}

		[Fact]
		public void AddingASiblingJoinsTheOtherSiblings()
		{
			var brother = new Person("Emil", "Berg", Gender.Male);
			var sister = new Person("Frida", "Berg", Gender.Female);
			RelationshipHelper.AddExistingSibling(_family, _child, brother);

			// After the second call the brother and sister are linked to each other through the
			// child, not only to the child.
			RelationshipHelper.AddExistingSibling(_family, _child, sister);

			Assert.Contains(sister, brother.Siblings);
			Assert.Contains(brother, sister.Siblings);
			Assert.Equal(2, _child.Siblings.Count);
		}

		[Fact]
		public void RemovingAParentRemovesOnlySiblingsNotSharingTheOtherParent()
		{
			var fullSister = new Person("Frida", "Berg", Gender.Female);
			var halfBrother = new Person("Emil", "Berg", Gender.Male);
			RelationshipHelper.AddExistingParent(_family, _child, _father, ParentChildModifier.Natural);
			RelationshipHelper.AddExistingParent(_family, _child, _mother, ParentChildModifier.Natural);
			// The full sister shares both parents. The half brother added next shares only the
			// father.
			RelationshipHelper.AddExistingChild(_family, _father, fullSister, ParentChildModifier.Natural);
			RelationshipHelper.AddExistingChild(_family, _mother, fullSister, ParentChildModifier.Natural);
			RelationshipHelper.AddExistingChild(_family, _father, halfBrother, ParentChildModifier.Natural);

			// Removing the parent link and removing the sibling links are separate calls. This
			// test makes both, parent first.
			RelationshipHelper.RemoveParentChildRelationship(_child, _father);
			RelationshipHelper.RemoveSiblingRelationships(_child, _father);

			Assert.DoesNotContain(_father, _child.Parents);
			Assert.DoesNotContain(_child, _father.Children);
			Assert.Contains(fullSister, _child.Siblings);
			Assert.DoesNotContain(halfBrother, _child.Siblings);
			Assert.DoesNotContain(_child, halfBrother.Siblings);
		}

		[Fact]
		public void SpouseEditsReachBothSides()
		{
			RelationshipHelper.AddExistingSpouse(_family, _father, _mother, SpouseModifier.Current);
			var facts = new FactCollection { new IndividualFact { Tag = "EVEN" } };

			RelationshipHelper.UpdateSpouseStatus(_father, _mother, SpouseModifier.Former);
			RelationshipHelper.UpdateSpouseFacts(_father, _mother, facts);
			RelationshipHelper.UpdateSpouseNote(_father, _mother, "note");
			facts.Clear();

			// The relationship is read from the mother's side to show that edits made through the
			// father reach her copy too.
			SpouseRelationship back = _mother.GetSpouseRelationship(_father);
			Assert.Equal(SpouseModifier.Former, back.SpouseModifier);
			// Clearing the caller's collection before these checks and still finding one fact on
			// each side checks that neither relationship holds that collection itself.
			Assert.Single(back.Facts);
			Assert.Single(_father.GetSpouseRelationship(_mother).Facts);
			Assert.Equal("note", back.Note);

			// The arguments are in the opposite order to the add, and the removal still clears
			// both sides.
			RelationshipHelper.RemoveSpouseRelationship(_mother, _father);

			Assert.Empty(_father.Spouses);
			Assert.Empty(_mother.Spouses);
		}
	}
}
