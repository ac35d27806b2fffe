using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Telvozo.MyFamilyTree.Properties;
using Xunit;

namespace Telvozo.MyFamilyTree.Tests
{
	public class ReportsTests
	{
		private static readonly XNamespace Kml = "http://www.opengis.net/kml/2.2";

		private static Person PersonBornAt(string first, string last, int year, string latitude, string longitude)
		{
			Person person = new Person(first, last);
			person.Birth.FactDate.StartDate = new DateTime(year, 1, 1);
			person.Birth.PlaceDetails.Latitude = latitude;
			person.Birth.PlaceDetails.Longitude = longitude;
			return person;
		}

		// The places map holds a mark for each place with coordinates; people's paths need
		// two dated places.
		[Fact]
		public void KmlExportWritesPlacesAndMovements()
		{
			Person john = PersonBornAt("John", "Smith", 1900, "51.5", "-0.1");
			john.Death.FactDate.StartDate = new DateTime(1970, 1, 1);
			john.Death.PlaceDetails.Latitude = "48.8";
			john.Death.PlaceDetails.Longitude = "2.3";
			// The same place in degrees and minutes, with the hemisphere letters.
			Person ann = PersonBornAt("Ann", "Smith", 1905, "51° 30' N", "0° 6' W");
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".kml");

			Assert.Equal(2, PlacesReport.ExportPlaces(new[] { john, ann }, file, PlacesReportType.Places));
			XDocument map = XDocument.Load(file);
			Assert.Contains(map.Descendants(Kml + "coordinates"), c => c.Value == "-0.1,51.5");

			Assert.Equal(1, PlacesReport.ExportPlaces(new[] { john, ann }, file, PlacesReportType.PeopleMovements));
			Assert.Equal("-0.1,51.5 2.3,48.8", XDocument.Load(file).Descendants(Kml + "coordinates").Single().Value);
		}

		private static void Married(PeopleCollection people, Person husband, Person wife, int year)
		{
			people.Add(husband);
			people.Add(wife);
			var relationship = new SpouseRelationship(wife, SpouseModifier.Current);
			relationship.Marriage.FactDate.StartDate = new DateTime(year, 6, 1);
			husband.Relationships.Add(relationship);
			wife.Relationships.Add(new SpouseRelationship(husband, SpouseModifier.Current) { Marriage = relationship.Marriage });
		}

		// The marriage statistics and the family report share the one family of Data.Instance, so
		// they run as one test.
		[Fact]
		public void StatisticsCountAMarriageOnceAndAFamilyReportNamesTheCouple()
		{
			// the parts of a new family the reports read (ResetDataCollection needs WPF)
			Data.Instance.Family.FamilyProperties = new FamilyProperties();
			PeopleCollection people = Data.Instance.People;
			people.Clear();
			var husband = new Person("Carl", "Berg", Gender.Male);
			var wife = new Person("Dora", "Lind", Gender.Female);
			Married(people, husband, wife, 1950);
			people.Add(new Person("Erik", "Berg", Gender.Male));

			// A couple is one marriage, in its decade, whichever partner lists it.
			Assert.Equal(1, MarriageStatistics.MarriagesCount);
			NameCount decade = Assert.Single(MarriageStatistics.MarriagesByDecadeCount);
			Assert.Equal(1, decade.Count);
			Assert.Single(MarriageStatistics.MostMarriedMale);

			// The family report is written with both partners and its gender icons.
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			string file = Path.Combine(folder, "family.html");
			var options = new WebReportOptions { ReportType = WebReportType.Family, SelectedFamily = new Family(husband, husband.GetSpouseRelationship(wife)) };
			WebReport.CreateReport(options, file);

			string html = File.ReadAllText(file);
			Assert.Contains("Carl", html);
			Assert.Contains("Dora", html);
			Assert.True(File.Exists(Path.Combine(folder, "family", "_M_.png")));
		}

		// Genetics: a blood group chosen for a person is counted under the localized name of its
		// value, and people with none are left out.
		[Fact]
		public void GeneticStatisticsCountAChosenValueUnderItsName()
		{
			PeopleCollection people = Data.Instance.People;
			people.Clear();
			var carl = new Person("Carl", "Berg", Gender.Male);
			carl.Biology.BloodGroup = BloodGroup.ABNegative;
			people.Add(carl);
			people.Add(new Person("Dora", "Lind", Gender.Female));

			NameCount bloodGroup = Assert.Single(GeneticStatistics.BloodGroupDistribution);
			Assert.Equal("AB-", bloodGroup.Name);
			Assert.Equal(1, bloodGroup.Count);
		}

		// The source report names each source's repository by its title.
		[Fact]
		public void SourceReportNamesTheRepository()
		{
			Data.Instance.Family.FamilyProperties = new FamilyProperties();
			var archive = new Repository("County Archive", string.Empty);
			Data.Instance.Repositories.Add(archive);
			Data.Instance.Sources.Add(new Source("Anders", "Parish Book", string.Empty, string.Empty, string.Empty) { Repository = archive.Id });
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".html");

			WebReport.CreateReport(new WebReportOptions { ReportType = WebReportType.Sources }, file);

			Assert.Contains("<td>County Archive</td>", File.ReadAllText(file));
		}

		// The people list sorted by birth place follows the places its column shows.
		[Fact]
		public void PeopleReportSortedByBirthPlaceFollowsTheShownPlaces()
		{
			Data.Instance.Family.FamilyProperties = new FamilyProperties();
			PeopleCollection people = Data.Instance.People;
			people.Clear();
			foreach (string[] entry in new[] { new[] { "Carl", "York" }, new[] { "Dora", "Bath" }, new[] { "Erik", "Leeds" } })
			{
				var person = new Person(entry[0], "Berg");
				person.Birth.PlaceDetails.Description = entry[1];
				people.Add(person);
			}
			Settings.Default.Reports_PeopleListSortOrder = PeopleListColumnSort.BirthPlace;
			Settings.Default.Reports_HideLivingPeople = false;
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".html");

			WebReport.CreateReport(new WebReportOptions { ReportType = WebReportType.People }, file);

			string html = File.ReadAllText(file);
			Assert.True(html.IndexOf("Bath") < html.IndexOf("Leeds") && html.IndexOf("Leeds") < html.IndexOf("York"));
		}

		// The preview page, which Print goes through too, is written in the XHTML namespace.
		[Fact]
		public void PreviewPageIsWrittenInTheXhtmlNamespace()
		{
			Data.Instance.Family.FamilyProperties = new FamilyProperties();
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".html");

			WebReport.CreateReport(new WebReportOptions { ReportType = WebReportType.Sources, IsPreview = true }, file);

			XNamespace xhtml = "http://www.w3.org/1999/xhtml";
			Assert.NotEmpty(XDocument.Load(file).Root.Elements(xhtml + "body"));
		}

		// Every star sign a birth date gives has the icon the star-sign bars load
		// (Images/Logos/images/sign-<name>.png).
		[Fact]
		public void EveryStarSignHasItsIcon()
		{
			string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", "src", "Images", "Logos", "images");
			if (!Directory.Exists(folder))
				folder = "/work/main/src/Images/Logos/images";
			for (DateTime day = new DateTime(2001, 1, 1); day.Year == 2001; day = day.AddDays(1))
			{
				Person person = new Person("Ann", "Lee");
				person.Birth.FactDate.StartDate = day;
				Assert.True(File.Exists(Path.Combine(folder, "sign-" + person.StarSign + ".png")), day.ToString("M"));
			}
		}

		// The shipped events file reads in the form OnThisDayManager reads it.
		[Fact]
		public void OnThisDayFileReadsAsEvents()
		{
			string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", "src", "OnThisDay-en.xml");
			if (!File.Exists(file))
				file = Path.Combine("/work/main/src", "OnThisDay-en.xml");
			var serializer = new XmlSerializer(typeof(ObservableCollection<OnThisDayEvent>));
			using (XmlReader reader = XmlReader.Create(file))
			{
				var events = (ObservableCollection<OnThisDayEvent>)serializer.Deserialize(reader);
				Assert.Contains(events, e => e.Date == new DateTime(1969, 7, 20) && e.Description.Contains("Moon"));
			}
		}

		// A check made within the last days is not repeated; an old one goes on to the
		// network, which fails here and leaves no description.
		[Fact]
		public void UpdateCheckWaitsFourDaysAfterTheLastOne()
		{
			Settings.Default.UpdateCheckEnabled = true;
			Settings.Default.LastCheckedForUpdate = DateTime.Now.AddDays(-10);
			UpdateManager.CheckForProgramUpdate();
			Assert.Null(UpdateManager.ProgramUpdateDescription);

			Settings.Default.LastCheckedForUpdate = DateTime.Now;
			UpdateManager.CheckForProgramUpdate();
			Assert.Equal(string.Empty, UpdateManager.ProgramUpdateDescription);
		}
	}
}
