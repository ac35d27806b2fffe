/*
 * Checks assorted tool code: the generation-distance calculator, the task, family, fact and name
 * filters, web-link checking, import of the older family-file format, and the photo colour
 * filters. Most tests build their own data. The fact and name filter tests touch the shared
 * Data.Instance people and the saved settings, and tidy up in finally blocks. The import test
 * writes a file with the older library's serializer and then reads it through the importer, so
 * both must agree on the XML form.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Xunit;
using FS = Microsoft.FamilyShowLib;

namespace Telvozo.MyFamilyTree.Tests
{
	public class ToolsTests
	{
		// Cousins share grandparents two generations up on both sides; a parent is one up.
		[Fact]
		public void RelationshipCalculatorFindsCousinsAndParent()
		{
			// The grandfather has two children, and each of them has one child, so the two
			// grandchildren are first cousins.
			var family = new PeopleCollection();
			var grandfather = new Person("Carl", "Berg", Gender.Male);
			var father = new Person("Emil", "Berg", Gender.Male);
			var aunt = new Person("Dora", "Berg", Gender.Female);
			var anna = new Person("Anna", "Berg", Gender.Female);
			var olle = new Person("Olle", "Lund", Gender.Male);
			family.Add(grandfather);
			family.AddChild(grandfather, father, ParentChildModifier.Natural);
			family.AddChild(grandfather, aunt, ParentChildModifier.Natural);
			family.AddChild(father, anna, ParentChildModifier.Natural);
			family.AddChild(aunt, olle, ParentChildModifier.Natural);

			var annaSet = GenerationSetHelper.GetGenerationSetList(anna);
			var olleSet = GenerationSetHelper.GetGenerationSetList(olle);
			var fatherSet = GenerationSetHelper.GetGenerationSetList(father);

			Assert.Equal(2, GenerationSetHelper.GetDistance(annaSet, olleSet));
			Assert.Equal(2, GenerationSetHelper.GetDistance(olleSet, annaSet));
			// The distance is not symmetric on a direct line. From the child up to the father it
			// is 1, but from the father to the child it is 0, so the argument order matters.
			Assert.Equal(1, GenerationSetHelper.GetDistance(annaSet, fatherSet));
			Assert.Equal(0, GenerationSetHelper.GetDistance(fatherSet, annaSet));

			// The cousins' child reaches the grandfather through both parents and still walks on
			// to his father.
			var greatGrandfather = new Person("Nils", "Berg", Gender.Male);
			var kim = new Person("Kim", "Lund", Gender.Male);
			family.Add(greatGrandfather);
			family.AddChild(greatGrandfather, grandfather, ParentChildModifier.Natural);
			family.AddChild(anna, kim, ParentChildModifier.Natural);
			family.AddChild(olle, kim, ParentChildModifier.Natural);
			// The new child has both cousins as parents, so the grandfather is reached by two
			// paths. The walk still counts on: child, cousin, parent, grandfather,
			// great-grandfather, giving 4.
			Assert.Equal(4, GenerationSetHelper.GetDistance(GenerationSetHelper.GetGenerationSetList(kim), GenerationSetHelper.GetGenerationSetList(greatGrandfather)));
		}

		// The task filter picks tasks from the collection by their summary.
		[Fact]
		public void TaskFilterPicksTasksBySummary()
		{
			var tasks = new TaskCollection();
			var archive = new Task { TaskSummary = "Visit the archive" };
			tasks.Add(archive);
			tasks.Add(new Task { TaskSummary = "Call uncle" });
			var filter = new TaskFilter();

			// The filter is parsed once and then used as a predicate. Only the task whose summary
			// contains the parsed text passes, while the other task is dropped.
			filter.Parse("archive");

			Assert.Equal(new[] { archive }, tasks.Where(filter.FilterCallback));
			// Find looks a task up by its Id, and the same instance comes back.
			Assert.Same(archive, tasks.Find(archive.Id));
		}

		// An age range keeps only the people whose age lies in it.
		[Fact]
		public void FamilyFilterKeepsPeopleInTheAgeRange()
		{
			var young = new Person("Anna", "Berg", Gender.Female);
			// Each birth date lies one day past the birthday, so the whole-year ages are 35 and 70
			// whatever today is. With the range parsed below, 35 lies inside it and 70 does not.
			young.Birth.FactDate.StartDate = DateTime.Today.AddYears(-35).AddDays(-1);
			var old = new Person("Carl", "Berg", Gender.Male);
			old.Birth.FactDate.StartDate = DateTime.Today.AddYears(-70).AddDays(-1);
			var filter = new FamilyFilter();

			filter.Parse("30-40");

			Assert.True(filter.FilterCallback(young));
			Assert.False(filter.FilterCallback(old));
		}

		// For a living current person only living facts pass, matched on their place.
		[Fact]
		public void FactFilterShowsOnlyLivingFactsOfALivingPerson()
		{
			var person = new Person("Anna", "Berg", Gender.Female);
			// Both facts share the same place. Any difference in the result can then only come
			// from the kind of fact.
			person.Birth.PlaceDetails.Description = "Oslo";
			person.Death.PlaceDetails.Description = "Oslo";
			Data.Instance.People.Add(person);
			// Adding the person to the shared people and making them Current puts the filter in
			// the living-current case. The finally block takes the person out again.
			Data.Instance.People.Current = person;
			var filter = new FactFilter();
			try
			{
				filter.Parse("Oslo");

				Assert.True(filter.FilterCallback(person.Birth));
				// Death fails although its place matches the parsed text.
				Assert.False(filter.FilterCallback(person.Death));
			}
			finally
			{
				Data.Instance.People.Remove(person);
			}
		}

		// The name filter matches similar spellings only when the setting asks for it.
		[Fact]
		public void NameFilterMatchesSimilarSpellingsOnlyWhenAsked()
		{
			// The filter is parsed once, before the setting changes. The two results at the
			// different setting values show that the setting counts at match time.
			var filter = new Filter();
			filter.Parse("Schmidt");
			// The saved setting is kept so the finally block can put it back for other tests.
			bool before = Properties.Settings.Default.MatchSimilarSpellings;
			try
			{
				Properties.Settings.Default.MatchSimilarSpellings = true;
				Assert.True(filter.Matches("Smith"));
				Assert.False(filter.Matches("Jones"));

				Properties.Settings.Default.MatchSimilarSpellings = false;
				Assert.False(filter.Matches("Smith"));
			}
			finally
			{
				Properties.Settings.Default.MatchSimilarSpellings = before;
			}
		}

		// Only web and ftp addresses are opened.
		[Fact]
		public void OnlyWebAndFtpLinksAreValid()
		{
			// The scheme is matched without regard to case, and a bare www address is accepted,
			// while a file address is refused.
			Assert.True(InternetHelper.IsValidLink("HTTPS://example.org"));
			Assert.True(InternetHelper.IsValidLink("www.example.org"));
			Assert.False(InternetHelper.IsValidLink("file:///etc/passwd"));
		}

		// An old-format family file is read into people and relationships.
		[Fact]
		public void OldFormatFileImportsPeopleAndRelationships()
		{
			var file = new FS.People();
			var father = new FS.Person { Id = "f", FirstName = "Carl", LastName = "Berg", Gender = FS.Gender.Male };
			var child = new FS.Person { Id = "c", FirstName = "Anna", LastName = "Berg", Gender = FS.Gender.Female, IsLiving = false, DeathDate = new DateTime(1990, 1, 2) };
			// Each side records the link by the other person's Id, and the importer pairs these
			// into one parent-child link.
			father.Relationships.Add(new FS.ChildRelationship { PersonId = "c", RelationshipType = FS.RelationshipType.Child });
			child.Relationships.Add(new FS.ParentRelationship { PersonId = "f", RelationshipType = FS.RelationshipType.Parent });
			file.PeopleCollection.Add(father);
			file.PeopleCollection.Add(child);
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".family");
			using (var stream = File.Create(path))
				new XmlSerializer(typeof(FS.People)).Serialize(stream, file);
			// The target collection gets fresh file, family and author properties before the
			// import fills it.
			var family = new DataCollection { FileProperties = new FileProperties(), FamilyProperties = new FamilyProperties(), Author = new Author() };
			bool loaded = false;
			family.FileLoaded += (sender, e) => loaded = true;

			// The FileLoaded handler above sets the flag only when the collection raises that
			// event during this call.
			FamilyShowImport.LoadFamilyShowFile(path, null, 2, family);

			Assert.True(loaded);
			Person anna = family.PeopleCollection.Single(p => p.PrimaryName.FirstName == "Anna");
			Assert.False(anna.IsLiving);
			Assert.Equal(new DateTime(1990, 1, 2), anna.Death.FactDate.StartDate);
			Assert.Equal("Carl", anna.NaturalParents.Single().PrimaryName.FirstName);
		}
			// The photo filters draw the picture through their colour matrix.
		[Fact]
		public void GreyscaleAndNegativeFiltersChangeThePixels()
		{
			// A one-pixel image with a known colour keeps each filter's effect checkable by exact
			// values.
			string source = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
			string grey = Path.ChangeExtension(source, ".grey.png"), negative = Path.ChangeExtension(source, ".neg.png");
			using (var bitmap = new System.Drawing.Bitmap(1, 1))
			{
				bitmap.SetPixel(0, 0, System.Drawing.Color.FromArgb(200, 100, 0));
				bitmap.Save(source, System.Drawing.Imaging.ImageFormat.Png);
			}

			ImageManipulations.ColorTransform(source, grey, ImageManipulations.Instance.GreyScaleMatrix);
			ImageManipulations.ColorTransform(source, negative, ImageManipulations.Instance.InversionMatrix);

			using (var result = new System.Drawing.Bitmap(grey))
			{
				var pixel = result.GetPixel(0, 0);
				// A grey result has all three channels equal. The band from 100 to 130 allows for
				// how the matrix weights 200, 100 and 0.
				Assert.True(pixel.R == pixel.G && pixel.G == pixel.B && pixel.R > 100 && pixel.R < 130);
			}
			// Inversion gives 255 minus each channel: 255−200=55, 255−100=155, 255−0=255.
			using (var result = new System.Drawing.Bitmap(negative))
				Assert.Equal(System.Drawing.Color.FromArgb(55, 155, 255).ToArgb(), result.GetPixel(0, 0).ToArgb());
		}
	}
}
