using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Telvozo.MyFamilyTree {
	/// <summary>
	/// Soundex is a phonetic algorithm for indexing names by sound, as pronounced in English.
	/// The goal is for names with the same pronunciation to be encoded to the same representation so that they can be matched despite minor differences in spelling.
	/// </summary>
	public static class Soundex
	{
		/// <summary>
		/// Soundex table
		/// </summary>
		readonly static List<KeyValuePair<string, string>> _SoundExTable;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
        static Soundex() {
            // The table is built once, before the first call to GenerateSoundex, and is only read
            // afterwards.
            _SoundExTable = GenerateSoundexTable();
        }

		/// <summary>
		/// Generates the Soundex table.
		/// </summary>
		/// <returns>Returns a list with a key-value pair that contains the letters and their position in the Soundex table.</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
        private static List<KeyValuePair<string, string>> GenerateSoundexTable() {
            List<KeyValuePair<string, string>> soundexTable;
            soundexTable = new List<KeyValuePair<string, string>>();

            // Vowels and the letters H, W and Y appear in no group, so they get no digit and are
            // skipped.
            soundexTable.Add(new KeyValuePair<string, string>("BFPV", "1"));
            soundexTable.Add(new KeyValuePair<string, string>("CGJKQSXZ", "2"));
            soundexTable.Add(new KeyValuePair<string, string>("DT", "3"));
            soundexTable.Add(new KeyValuePair<string, string>("L", "4"));
            soundexTable.Add(new KeyValuePair<string, string>("MN", "5"));
            soundexTable.Add(new KeyValuePair<string, string>("R", "6"));

            return soundexTable;
		}

        /// <summary>
        /// Generates a Soundex code for a specific text.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>The Soundex code, or an empty string if the text is empty.</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
        public static string GenerateSoundex(string text) {
            StringBuilder soundexText;
            string soundexCode;
            string previousCode;
            KeyValuePair<string, string> soundexKeyValuePair;

            // A null or empty text gives an empty string, not "0000".
            if (string.IsNullOrEmpty(text)) return string.Empty;

            // Upper-casing with the current culture lets lower-case input match the upper-case
            // groups; under some cultures a letter may map outside A to Z and then gets no digit.
            text = text.ToUpper(System.Globalization.CultureInfo.CurrentCulture);

            soundexText = new StringBuilder();

            // The first letter's digit is not written, but a letter of its group right after it
            // is collapsed into it, e.g. "Pfister" gives P236.
            previousCode = _SoundExTable.FirstOrDefault(keyValuePair => keyValuePair.Key.Contains(text[0])).Value;

            // At least the first character.
            soundexText.Append(text[0]);

            // The first character is kept as it is, even when it is a digit or a symbol, and its
            // own digit is never added.
            for (int i = 1; i < text.Length; i++) {
                // FirstOrDefault on a list of key-value pairs returns a pair with a null Value
                // when no group holds the letter.
                soundexKeyValuePair = _SoundExTable.FirstOrDefault(keyValuePair => keyValuePair.Key.Contains(text[i]));

                soundexCode = soundexKeyValuePair.Value;

                // Characters without a code are ignored; a vowel (or Y) between two equal digits
                // keeps both, while H and W do not, e.g. "Tymczak" gives T522.
                if (soundexCode == null) {
                    if ("AEIOUY".IndexOf(text[i]) >= 0) previousCode = string.Empty;
                    continue;
                }

                if (soundexCode != previousCode) // Check for consecutive occurrences of the same digit. Remove the second digit.
                {
                    soundexText.Append(soundexCode);

                    // One letter plus three digits fills the code, so the rest of the text is not
                    // read.
                    if (soundexText.Length == 4) {
                        break;
                    }

                    previousCode = soundexCode;
                }
            }

            // Pad the resulting string with zeros.
            if (soundexText.Length < 4) {
                // For example, "Lee" has no coded letters after the L, so it becomes "L" plus
                // "000", giving "L000".
                soundexText.Append(new string('0', 4 - soundexText.Length));
            }

            return soundexText.ToString();
        }
	}
}
