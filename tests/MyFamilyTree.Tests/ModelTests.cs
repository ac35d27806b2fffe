/*
 * Unit tests for the model types: people and their links, citations, date arithmetic and parsing,
 * name display, genetics summaries and attachments. Most tests build their objects in isolation.
 * Two touch shared state and put it back in a finally block: the name test changes the saved
 * display option, and the attachment test adds a person to Data.Instance and uses the folders
 * manager's temporary data folder.
 */
using System;
using System.IO;
using Xunit;

namespace Telvozo.MyFamilyTree.Tests
{
	public class ModelTests
	{
		[Fact]
		public void ANewPersonCarriesTheGivenNamesAndLives()
		{
			var person = new Person("Anna Maria", "Berg");

			Assert.Equal("Anna Maria", person.PrimaryName.Names);
			Assert.Equal("Berg", person.PrimaryName.Surname);
			Assert.True(person.PrimaryName.IsPrimary);
			Assert.True(person.IsLiving);
			// Two people with the same names still get different Ids.
			Assert.NotEqual(person.Id, new Person("Anna Maria", "Berg").Id);
		}

		// The citation editor's Remove deletes the selected citation, though another has the same Id.
		[Fact]
		public void DeletingACitationRemovesThatOneAndSelectsThePrevious()
		{
			var citations = new CitationCollection();
			// Both citations have a null Id, so DeleteCitation must remove the given object by
			// reference and not by Id.
			var kept = new Citation { Id = null, Page = "kept" };
			citations.AddCitation(kept);
			citations.AddCitation(new Citation { Id = null, Page = "deleted" });

			citations.DeleteCitation(citations.Citations[1]);

			Assert.Same(kept, Assert.Single(citations.Citations));
			// After the second of two citations is deleted, Index points at the one before it,
			// position 0.
			Assert.Equal(0, citations.Index);
		}

		[Fact]
		public void AChildAddedToBothSpousesIsTheirFamilysChildAndTheModifierCanChange()
		{
			var people = new PeopleCollection();
			var husband = new Person("Carl", "Berg", Gender.Male);
			var wife = new Person("Dora", "Berg", Gender.Female);
			var child = new Person("Anna", "Berg", Gender.Female);
			var sister = new Person("Frida", "Berg", Gender.Female);
			people.Add(husband);
			people.Add(wife);
			// The spouse link is added on both sides, so that GetSpouseRelationship can later find
			// it from the husband.
			husband.Relationships.Add(new SpouseRelationship(wife, SpouseModifier.Current));
			wife.Relationships.Add(new SpouseRelationship(husband, SpouseModifier.Current));

			// as the GEDCOM import joins a family record: each parent, then the siblings
			people.AddChild(wife, child, ParentChildModifier.Natural);
			// The child is added once for each parent, and the collection keeps one child with two
			// natural parents.
			people.AddChild(husband, child, ParentChildModifier.Natural);
			people.AddChild(wife, sister, ParentChildModifier.Natural);
			people.AddChild(husband, sister, ParentChildModifier.Natural);
			people.AddSibling(child, sister);

			Assert.Contains(child, people);
			Assert.Equal(2, child.NaturalParents.Count);
			Assert.Contains(wife, child.NaturalParents);
			Assert.Contains(child, husband.NaturalChildren);
			Assert.Contains(sister, child.Siblings);
			Assert.Contains(child, sister.Siblings);
			// The Family is built from the husband's relationship to the wife, and it must find
			// her as Wife and both children.
			var family = new Family(husband, husband.GetSpouseRelationship(wife));
			Assert.Equal(2, family.Children.Count);
			Assert.Same(wife, family.Wife);

			// Adding the same child again with Adopted changes the existing link rather than
			// adding a second one, which is why husband.Children still holds the child only once.
			people.AddChild(husband, child, ParentChildModifier.Adopted);

			Assert.Contains(husband, child.AdoptiveParents);
			Assert.Contains(child, husband.AdoptedChildren);
			Assert.Single(husband.Children, child);
		}

		[Fact]
		public void DeletingAPersonRemovesTheLinksToThemAndMovesCurrent()
		{
			var people = new PeopleCollection();
			var parent = new Person("Carl", "Berg");
			var child = new Person("Anna", "Berg");
			people.Add(parent);
			people.AddChild(parent, child, ParentChildModifier.Natural);
			people.Current = child;
			bool everyoneDeleted = false;
			people.EveryoneDeleted += (sender, e) => everyoneDeleted = true;

			// Deleting Current removes the child's links from the parent and moves Current to the
			// person who remains.
			people.DeleteCurrentPerson();

			Assert.DoesNotContain(child, people);
			Assert.Empty(parent.Relationships);
			Assert.Same(parent, people.Current);
			Assert.Null(people.Find(child.Id));
			Assert.False(everyoneDeleted);
			// as DetailsHeader does on every change
			people.CurrentChanged += (sender, e) => Assert.NotNull(people.Current.Id);

			// This deletes the last person. The handler above checks that Current never has a null
			// Id while it changes, and EveryoneDeleted fires only now.
			people.DeleteCurrentPerson();

			Assert.True(everyoneDeleted);
		}

		[Fact]
		public void RebuildTreesNumbersTheUnconnectedGroups()
		{
			var people = new PeopleCollection();
			var parent = new Person("Carl", "Berg");
			var child = new Person("Anna", "Berg");
			var stranger = new Person("Emil", "Lund");
			people.Add(parent);
			people.Add(stranger);
			people.AddChild(parent, child, ParentChildModifier.Natural);

			// People joined by relationships share a Tree number, and an unconnected person gets a
			// different one.
			people.RebuildTrees();

			Assert.Equal(parent.Tree, child.Tree);
			Assert.NotEqual(parent.Tree, stranger.Tree);
		}

		/// <summary>
		/// Each row gives the expected years, months and days, and either argument order must give
		/// the same result. For example, 1950-01-15 to 2000-01-14 is one day short of 50 years, so
		/// it splits into 49 years, 11 months and 30 days.
		/// </summary>
		[Theory]
		[InlineData("2001-01-31", "2001-03-01", 0, 1, 1)]
		[InlineData("2000-12-31", "2001-01-01", 0, 0, 1)]
		[InlineData("2001-02-28", "2001-03-01", 0, 0, 1)]
		[InlineData("1950-01-15", "2000-01-14", 49, 11, 30)]
		[InlineData("1950-06-15", "1975-06-15", 25, 0, 0)]
		public void DateDifferenceSplitsIntoYearsMonthsAndDays(string earlier, string later, int years, int months, int days)
		{
			var difference = new DateDifference(DateTime.Parse(earlier), DateTime.Parse(later));
			var reversed = new DateDifference(DateTime.Parse(later), DateTime.Parse(earlier));

			Assert.Equal(new[] { years, months, days }, new[] { difference.Years, difference.Months, difference.Days });
			Assert.Equal(new[] { years, months, days }, new[] { reversed.Years, reversed.Months, reversed.Days });
		}

		[Fact]
		public void DatesParseIntoQualifiedSingleDatesAndRanges()
		{
			// The qualifier and the month may be in lower case; BET … AND gives a range whose
			// start and end years are checked.
			CustomDate about = GedcomDateHelper.GetDate("abt 12 mar 1900");
			CustomDate range = GedcomDateHelper.GetDate("BET 1900 AND 1910");

			Assert.Equal(SingleDateDescriptor.About, about.Descriptor);
			Assert.Equal(new DateTime(1900, 3, 12), about.StartDate);
			Assert.True(range.IsDateRange);
			Assert.Equal(1900, range.StartDate.Value.Year);
			Assert.Equal(1910, range.EndDate.Value.Year);
		}

		[Fact]
		public void NamesFollowTheDisplayOption()
		{
			var name = new Name("John", "Smith", true);
			// The setting is saved first and restored in finally, so the tests that follow see the
			// value they started with.
			var option = Properties.Settings.Default.NameDisplayOption;
			try
			{
				Properties.Settings.Default.NameDisplayOption = NameDisplayOption.LastCommaFirst;
				Assert.Equal("Smith, John", name.FullName);
				Properties.Settings.Default.NameDisplayOption = NameDisplayOption.LastFirst;
				Assert.Equal("Smith John", name.FullName);
			}
			finally
			{
				Properties.Settings.Default.NameDisplayOption = option;
			}
		}

		[Fact]
		public void OnlyAReadOnlyDeadPersonIsReadOnlyAndDeceased()
		{
			var person = new Person("Anna", "Berg");
			person.IsReadOnly = true;
			// Being read-only alone is not enough; the person must also be dead, and the flag
			// clears as soon as either condition stops holding.
			Assert.False(person.IsReadOnlyAndDeceased);

			person.IsLiving = false;
			Assert.True(person.IsReadOnlyAndDeceased);

			person.IsReadOnly = false;
			Assert.False(person.IsReadOnlyAndDeceased);
		}

		// The merge view compares two people's genetics through this summary; each part keeps its label.
		[Fact]
		public void GeneticsSummaryPairsEachLabelWithItsValue()
		{
			var biology = new Biology { Note = "Twin" };

			// Only the end of the summary is checked. Each part is "Label: value" joined by "; ",
			// and a haplogroup that was never set reads Unknown.
			Assert.EndsWith("Haplogroup (mtDNA): Unknown; Note: Twin", biology.TextSummary);
		}

		// An attachment added for a person is copied into the family's Attachments folder,
		// linked with a saved tag, and named by the family in the form the viewer and the save
		// check before deleting a file.
		[Fact]
		public void AnAttachmentIsCopiedIntoTheFamilyDataAndLinkedToThePerson()
		{
			string source = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".txt");
			File.WriteAllText(source, "letter");
			var person = new Person("Anna", "Berg");
			// The person goes into the shared Data.Instance so that the family's attachment names
			// include the new file; finally takes the person out again.
			Data.Instance.People.Add(person);
			try
			{
				var attachment = new Attachment(source);
				attachment.Link(person);

				Assert.Equal("letter", File.ReadAllText(Path.Combine(FoldersManager.Instance.TemporaryDataFolderPath,
					Attachment.AttachmentsFolderName, Path.GetFileName(source))));
				Assert.Contains(attachment, person.Attachments);
				Assert.Contains(attachment.RelativePath, Data.Instance.Family.AllAttachmentNames);
				// A new Attachment that knows only the relative path reads its saved tags back,
				// which shows that Link stored the person's Id with the file.
				var reloaded = new Attachment { RelativePath = attachment.RelativePath };
				reloaded.LoadProperties();
				Assert.Contains(person.Id, reloaded.Tags);
			}
			finally
			{
				Data.Instance.People.Remove(person);
			}
		}
	}
}
