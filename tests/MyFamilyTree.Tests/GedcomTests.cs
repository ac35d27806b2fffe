using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

// The program keeps one temporary folder and its managers as singletons, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Telvozo.MyFamilyTree.Tests
{
	public class GedcomTests
	{
		private static string NewFile(string name)
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return Path.Combine(folder, name);
		}

		// As FileManager.ImportGedcom: GedcomImport.Import, then DataCollection.LoadGedcomComplete.
		private static DataCollection Import(string gedcomFile)
		{
			DataCollection family = new DataCollection();
			Assert.True(new GedcomImport().Import(family, gedcomFile, Encoding.UTF8));
			family.LoadGedcomComplete();
			return family;
		}

		internal static DataCollection ImportText(params string[] lines)
		{
			string file = NewFile("import.ged");
			File.WriteAllLines(file, lines);
			return Import(file);
		}

		// As FileManager.ExportGedcom calls it, without the media folder.
		private static string[] Export(DataCollection family, string file)
		{
			new GedcomExport().Export(family, file, string.Empty, new Version(5, 5, 1), true, "UTF-8");
			return File.ReadAllLines(file);
		}

		private static DataCollection NewFamily(params Person[] people) => FamilyFileTests.NewFamily(people);

		private static Fact Even(Person person)
		{
			return person.Facts.First(fact => fact.Tag == "EVEN");
		}

		// Header, individual and source records reach the family the loader opens.
		[Fact]
		public void ImportReadsHeaderPeopleAndSources()
		{
			DataCollection family = ImportText(
				"0 HEAD",
				"1 DATE 02 MAR 2020",
				"2 TIME 10:20:30",
				"1 COPR Family copyright",
				"0 @I1@ INDI",
				"1 NAME John /Smith/",
				"1 DEAT Y",
				"1 EVEN Baptism",
				"2 SOUR Church book",
				"0 @I2@ INDI",
				"1 NAME Mary /Jones/",
				"0 @S1@ SOUR",
				"1 AUTH Parish clerk",
				"1 TITL Parish register",
				"1 ABBR Register",
				"1 PUBL Diocese",
				"0 TRLR");

			Assert.Equal(new DateTime(2020, 3, 2, 10, 20, 30), family.FileProperties.CreationDate);
			Assert.Equal("Family copyright", family.FamilyProperties.Copyright);
			Person john = family.PeopleCollection.Single(person => person.PrimaryName.Surname == "Smith");
			Assert.Equal("John", john.PrimaryName.Names);
			Assert.False(john.IsLiving);
			Assert.True(family.PeopleCollection.Single(person => person.PrimaryName.Names == "Mary").IsLiving);
			// A source given inline with the citation is kept as a source of its own.
			string inlineSource = Even(john).Citations.Citations.Single().Source;
			Assert.Equal("Church book", family.SourceCollection.Single(item => item.Id == inlineSource).Title);
			Source source = family.SourceCollection.Single(item => item.Id != inlineSource);
			Assert.Equal("Parish register", source.Title);
			Assert.Equal("Parish clerk", source.Author);
			Assert.Equal("Register", source.Abbreviation);
			Assert.Equal("Diocese", source.Publisher);
		}

		// Family, note and multimedia records are read behind hidden flags: each is skipped like an
		// unknown record, and the import ends (the test fails rather than hangs if it loops).
		[Fact]
		public void ImportSkipsFamilyNoteAndMultimediaRecords()
		{
			var import = System.Threading.Tasks.Task.Run(() => ImportText(
				"0 HEAD",
				"0 @I1@ INDI",
				"1 NAME John /Smith/",
				"1 FAMS @F1@",
				"0 @F1@ FAM",
				"1 HUSB @I1@",
				"0 @N1@ NOTE A note",
				"1 CONT more",
				"0 @M1@ OBJE",
				"1 FILE photo.jpg",
				"0 @I2@ INDI",
				"1 NAME Mary /Jones/",
				"0 TRLR"));

			Assert.True(import.Wait(TimeSpan.FromSeconds(30)), "the import did not end");
			Assert.Equal(new[] { "John", "Mary" }, import.Result.PeopleCollection.Select(person => person.PrimaryName.Names).OrderBy(name => name));
		}

		// The export writes a GEDCOM file with header, individual, submitter and trailer
		// records; a new family's author, named in the properties view, has no address yet.
		[Fact]
		public void ExportWritesHeaderIndividualAndTrailer()
		{
			DataCollection family = NewFamily(new Person("Ann Mary", "Smith"));
			family.Author.Name = "Eva Berg";
			string[] lines = Export(family, NewFile("export.ged"));

			Assert.Equal("0 HEAD", lines.First());
			Assert.Matches(@"^2 TIME \d\d:\d\d:\d\d$", lines.Single(line => line.StartsWith("2 TIME", StringComparison.Ordinal)));
			Assert.Contains("0 @I1@ INDI", lines);
			Assert.Contains("1 NAME Ann Mary /Smith/", lines);
			Assert.Contains("1 NAME Eva Berg", lines);
			Assert.Equal("0 TRLR", lines.Last());
		}

		// Names, a dated event and its address come back from an exported file.
		// Gender, family links and most facts pass through hidden tags and do not come back.
		[Fact]
		public void ExportedFamilyImportsBack()
		{
			Person person = new Person("Ann", "Smith");
			AttributeFact even = new AttributeFact { Tag = "EVEN" };
			even.FactDate = new CustomDate { Descriptor = SingleDateDescriptor.About, StartDate = new DateTime(1900, 5, 3) };
			even.Addresses.Addresses.Add(new Address { Line1 = "1 High Street", Line2 = "Flat 2", Line3 = "Back door", City = "York", State = "Yorkshire", PostalCode = "YO1 7HH", Country = "England", Phone = "01904 000000", Email = "ann@example.org" });
			person.Facts.Add(even);
			string file = NewFile("roundtrip.ged");
			Export(NewFamily(person, new Person("Bob", "Brown")), file);

			DataCollection family = Import(file);

			Assert.Equal(2, family.PeopleCollection.Count);
			Person ann = family.PeopleCollection.Single(p => p.PrimaryName.Names == "Ann");
			Assert.Equal("Smith", ann.PrimaryName.Surname);
			Fact fact = Even(ann);
			Assert.Equal(SingleDateDescriptor.About, fact.FactDate.Descriptor);
			Assert.Equal(new DateTime(1900, 5, 3), fact.FactDate.StartDate);
			Address address = fact.Addresses.Addresses.Single();
			Assert.Equal(new[] { "1 High Street", "Flat 2", "Back door", "York", "Yorkshire", "YO1 7HH", "England", "01904 000000", "ann@example.org" },
				new[] { address.Line1, address.Line2, address.Line3, address.City, address.State, address.PostalCode, address.Country, address.Phone, address.Email });
		}

		// The line parser: a line without data, a record line and a line with data.
		[Fact]
		public void LineParserReadsLinesWithAndWithoutData()
		{
			GedcomLine line = new GedcomLine();

			Assert.True(line.Parse("0 HEAD"));
			Assert.Equal(0, line.Level);
			Assert.Equal("HEAD", line.Tag);
			Assert.Equal(string.Empty, line.Data);

			Assert.True(line.Parse("0 @I1@ INDI"));
			Assert.Equal("INDI", line.Tag);
			Assert.Equal("@I1@", line.Data);

			Assert.True(line.Parse("1 NAME John /Smith/"));
			Assert.Equal(1, line.Level);
			Assert.Equal("NAME", line.Tag);
			Assert.Equal("John /Smith/", line.Data);
		}

		// Date qualifiers, the end of a French month after AFT, day 31 of a Julian month, the
		// calendar's first day and a Hebrew month after Tammuz.
		[Fact]
		public void ImportedDatesKeepQualifiersAndCalendarDays()
		{
			string[] dates = { "ABT 3 MAY 1900", "BEF 3 MAY 1900", "AFT 1900", "CAL 3 MAY 1900", "EST 3 MAY 1900", "INT 3 MAY 1900", "AFT @#DFRENCH R@ VEND 3", "@#DJULIAN@ 31 JAN 1700", "@#DFRENCH R@ 1 VEND 1", "@#DHEBREW@ 1 AV 5779" };
			DataCollection family = ImportText(new[] { "0 HEAD" }
				.Concat(dates.SelectMany((date, index) => new[] { "0 @I" + index + "@ INDI", "1 NAME P" + index + " /Dates/", "1 EVEN", "2 DATE " + date }))
				.Concat(new[] { "0 TRLR" }).ToArray());
			Func<int, CustomDate> date = index => Even(family.PeopleCollection.Single(p => p.PrimaryName.Names == "P" + index)).FactDate;

			Assert.Equal(new[] { SingleDateDescriptor.About, SingleDateDescriptor.Before, SingleDateDescriptor.After, SingleDateDescriptor.Calculated, SingleDateDescriptor.Estimated, SingleDateDescriptor.Interpreted },
				Enumerable.Range(0, 6).Select(index => date(index).Descriptor).ToArray());
			Assert.Equal(new DateTime(1900, 12, 31), date(2).StartDate);
			Assert.Equal(FrenchDateHelper.FrenchToDateTime(3, 1, 30), date(6).StartDate);
			Assert.Equal(new DateTime(1700, 1, 31, new System.Globalization.JulianCalendar()), date(7).StartDate);
			Assert.Equal(new DateTime(1792, 9, 22), date(8).StartDate);
			Assert.Equal(new DateTime(2019, 8, 2), date(9).StartDate);
		}

		// A time may leave out the seconds or give them with a fraction.
		[Fact]
		public void ImportedTimesMayLeaveOutSecondsOrCarryAFraction()
		{
			DataCollection family = ImportText("0 HEAD", "0 @I1@ INDI", "1 NAME Ann /Times/", "1 EVEN", "2 DATE 3 MAY 1900", "2 TIME 10:20",
				"0 @I2@ INDI", "1 NAME Bob /Times/", "1 EVEN", "2 DATE 3 MAY 1900", "2 TIME 10:20:30.5", "0 TRLR");
			Func<string, DateTime?> time = name => Even(family.PeopleCollection.Single(p => p.PrimaryName.Names == name)).FactDate.StartDate;

			Assert.Equal(new DateTime(1900, 5, 3, 10, 20, 0), time("Ann"));
			Assert.Equal(new DateTime(1900, 5, 3, 10, 20, 30, 500), time("Bob"));
		}

		// A long value is cut into CONC parts at no space, and a blank line is kept as CONT.
		[Fact]
		public void LongAndMultiLineValuesUseConcAndCont()
		{
			string longLine = string.Join(" ", Enumerable.Range(0, 80).Select(index => "word" + index));
			DataCollection family = NewFamily(new Person("Ann", "Smith"));
			family.FamilyProperties.Description = longLine + "\n\nlast line";
			string file = NewFile("notes.ged");

			string[] lines = Export(family, file);

			int start = Array.FindIndex(lines, line => line.StartsWith("1 NOTE ", StringComparison.Ordinal));
			string[] note = lines.Skip(start).TakeWhile((line, index) => index == 0 || line.StartsWith("2 ", StringComparison.Ordinal)).ToArray();
			Assert.All(note, line => Assert.True(line.Length <= 255));
			string[] conc = note.Where(line => line.StartsWith("2 CONC ", StringComparison.Ordinal)).ToArray();
			Assert.NotEmpty(conc);
			Assert.All(note.Take(conc.Length + 1), line => Assert.False(line.EndsWith(" ", StringComparison.Ordinal)));
			Assert.All(conc, line => Assert.False(line.Substring(7).StartsWith(" ", StringComparison.Ordinal)));
			Assert.Equal(new[] { "2 CONT", "2 CONT last line" }, note.Skip(conc.Length + 1).Select(line => line.TrimEnd()));
			Assert.StartsWith(longLine, Import(file).FamilyProperties.Description);
		}
	}
}
