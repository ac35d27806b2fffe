/*
 * xUnit facts that pin expected Soundex.GenerateSoundex codes for how equal-coded letters merge,
 * for cutting and zero-padding, and for null input.
 */
using Xunit;

namespace Telvozo.MyFamilyTree.Tests
{
	public class SoundexTests
	{
		[Fact]
		public void VowelBetweenEqualDigitsKeepsBoth()
		{
			// The z and the k share a digit, but the vowel between them keeps both, giving 522.
			Assert.Equal("T522", Soundex.GenerateSoundex("Tymczak"));
		}

		[Fact]
		public void HBetweenEqualDigitsCollapsesThem()
		{
			// The s and the c share a digit; the h between them does not separate them, so they
			// merge.
			Assert.Equal("A261", Soundex.GenerateSoundex("Ashcraft"));
		}

		[Fact]
		public void LetterAfterTheFirstInItsGroupCollapsesIntoIt()
		{
			// The f codes like the leading P, so it adds no digit.
			Assert.Equal("P236", Soundex.GenerateSoundex("Pfister"));
		}

		[Fact]
		public void CodeIsCutAtThreeDigitsAndPaddedWithZeros()
		{
			Assert.Equal("R163", Soundex.GenerateSoundex("robertson"));
			Assert.Equal("L000", Soundex.GenerateSoundex("Lee"));
		}

		[Fact]
		public void EmptyTextGivesEmptyCode()
		{
			Assert.Equal(string.Empty, Soundex.GenerateSoundex(null));
		}
	}
}
