using System.Configuration;
using Telvozo.MyFamilyTree.Properties;
using Xunit;

namespace Telvozo.MyFamilyTree.Tests
{
	public class FoundationTests
	{
		[Fact]
		public void EverySettingLoadsItsDefault()
		{
			// Settings the jobs read (ages, report options, name order, rules of life) come from
			// these defaults until the user changes them; one that fails to convert reads as null.
			foreach (SettingsProperty property in Settings.Default.Properties)
			{
				Assert.NotNull(Settings.Default[property.Name]);
			}
		}
	}
}
