/*
 * Checks the localized resources in two ways. The theory reads one resource string by reflection,
 * formats it with as many distinct markers as its callers pass arguments, and requires every
 * marker to appear in the text. The fact reads each public static field of FamilyTreeResources as
 * a resource key and requires a non-empty string for it.
 */
using System.Globalization;
using System.Linq;
using System.Reflection;
using Telvozo.MyFamilyTreeLocalization;
using Xunit;
using Res = Telvozo.MyFamilyTreeLocalization.Properties.Resources;

namespace Telvozo.MyFamilyTree.Tests
{
	public class LocalizationTests
	{
		[Theory]
		[InlineData(nameof(Res.About_InfosAv), 3)]
		[InlineData(nameof(Res.Child_Marriage), 2)]
		[InlineData(nameof(Res.Child_Marriages), 3)]
		[InlineData(nameof(Res.DateBetSummary), 4)]
		[InlineData(nameof(Res.GedcomDialog_DetectedEncodingMessage), 3)]
		[InlineData(nameof(Res.MergePeopleProgress), 3)]
		[InlineData(nameof(Res.OnThisDay_EventsOnSpace), 2)]
		[InlineData(nameof(Res.RelationshipCalculatorDialog_ResultSummary), 3)]
		[InlineData(nameof(Res.RelationshipCalculatorDialog_XCousin), 2)]
		[InlineData(nameof(Res.RelationshipCalculatorDialog_XCousinXRemoved), 3)]
		[InlineData(nameof(Res.Statistics_MarriedAtXYears), 1)]
		[InlineData(nameof(Res.TimelineView_XMarriedY), 2)]
		[InlineData(nameof(Res.TimelineView_XOfY), 2)]
		public void FormatStringShowsEveryArgumentItsCallersPass(string name, int count)
		{
			string format = (string)typeof(Res).GetProperty(name).GetValue(null);
			// With count 3 the markers are <0>, <1> and <2>; a format that uses only {0} and {1}
			// leaves out <2> and fails, while one naming {3} makes string.Format throw.
			object[] args = Enumerable.Range(0, count).Select(i => (object)("<" + i + ">")).ToArray();

			string text = string.Format(CultureInfo.InvariantCulture, format, args);

			Assert.All(args, a => Assert.Contains((string)a, text));
		}

		[Fact]
		public void EveryFactDescriptorHasALabel()
		{
			var tags = typeof(FamilyTreeResources).GetFields(BindingFlags.Public | BindingFlags.Static).Select(f => (string)f.GetValue(null));

			// The invariant culture reads the neutral resources, and the key is passed as the
			// assertion message so a failure names it.
			Assert.All(tags, tag => Assert.False(string.IsNullOrEmpty(LocalizationManager.ResourceManager.GetString(tag, CultureInfo.InvariantCulture)), tag));
		}
	}
}
