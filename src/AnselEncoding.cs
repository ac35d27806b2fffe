/*
 * Converts between ANSEL-style single bytes and .NET chars as an Encoding subclass, using static
 * lookup tables and their inverses. Decoding passes each byte through GetUnicodeChar, and bytes at
 * or above 0xE0 are held on a stack until the next lower byte is written, so they come after it in
 * the char output. Encoding passes each char through GetAnselByte and reverses that order by
 * holding each lower byte back until the next one arrives. Both directions keep state in instance
 * stacks, and GetChars can leave pending items that carry into its next call on the same instance.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Telvozo.MyFamilyTree
{
    public class AnselEncoding : Encoding
    {
        /// <summary>
        /// Filled by GetChars with the chars for bytes at or above 0xE0, and emptied after each
        /// lower byte is written; left filled if the buffer ends before such a byte.
        /// </summary>
        readonly Stack<char> _diacritics = new Stack<char>();
        /// <summary>
        /// Holds at most one byte between iterations of GetBytes, because every push follows a full
        /// pop; GetBytes empties it before returning.
        /// </summary>
        readonly Stack<byte> _unicodeSpacingCharacter = new Stack<byte>();

        internal const int AnselCodePage = 20127;

        #region Encoding tables
        static readonly Dictionary<int, int> AnseltoUtf8 = new Dictionary<int, int>
        {
            {161, 321},
            {162, 216},
            {163, 272},
            {164, 222},
            {165, 198},
            {166, 338},
            {167, 697},
            {168, 183},
            {169, 9837},
            {170, 174},
            {171, 177},
            {172, 416},
            {173, 431},
            {174, 700},
            {176, 699},
            {177, 322},
            {178, 248},
            {179, 273},
            {180, 254},
            {181, 230},
            {182, 339},
            {183, 698},
            {184, 305},
            {185, 163},
            {186, 240},
            {188, 417},
            {189, 432},
            {192, 176},
            {193, 8467},
            {194, 8471},
            {195, 169},
            {196, 9839},
            {197, 191},
            {198, 161},
            {224, 777},
            {225, 768},
            {226, 769},
            {227, 770},
            {228, 771},
            {229, 772},
            {230, 774},
            {231, 775},
            {232, 776},
            {233, 780},
            {234, 778},
            {235, 65056},
            {236, 65057},
            {237, 789},
            {238, 779},
            {239, 784},
            {240, 807},
            {241, 808},
            {242, 803},
            {243, 804},
            {244, 805},
            {245, 819},
            {246, 818},
            {247, 806},
            {248, 796},
            {249, 814},
            {250, 65058},
            {251, 65059},
            {254, 787}
        };

        static readonly Dictionary<int, int> Marc21toUtf8 = new Dictionary<int, int>
        {
            {199, 223},
            {200, 8364}
        };

        static readonly Dictionary<int, int> Gedcom53toUtf8 = new Dictionary<int, int>
        {
            {190, 9633},
            {191, 9632},
            {205, 101},
            {206, 111},
            {252, 824}
        };

        static readonly Dictionary<int, int> Gedcom5toUtf = new Dictionary<int, int>
        {
            {207, 223}
        };

        /// <summary>
        /// Inverse lookups are built at type load; ToDictionary throws if a source table repeats a
        /// value, so the values within each table must stay unique.
        /// </summary>
        static readonly Dictionary<int, int> Utf8toAnsel = AnseltoUtf8.ToDictionary(i => i.Value, i => i.Key);

        static readonly Dictionary<int, int> Utf8toGedcom5 = Gedcom5toUtf.ToDictionary(i => i.Value, i => i.Key);

        static readonly Dictionary<int, int> Utf8toGedcom53 = Gedcom53toUtf8.ToDictionary(i => i.Value, i => i.Key);

        static readonly Dictionary<int, int> Utf8toMarc21 = Marc21toUtf8.ToDictionary(i => i.Value, i => i.Key);
        #endregion

        public override string BodyName { get { return "ansel"; } }
        public override string HeaderName { get { return "ansel"; } }
        public override string WebName { get { return "ansel"; } }
        public override string EncodingName { get { return "ANSEL"; } }
        public override bool IsMailNewsDisplay { get { return false; } }
        public override bool IsMailNewsSave { get { return false; } }
        public override bool IsSingleByte { get { return true; } }

        private static char GetUnicodeChar(byte anselCodePoint)
        {
            // Bytes below 128 pass through unchanged; higher bytes are tried against the tables in
            // this order, the first match wins, and '?' is returned when none match.
            if (anselCodePoint < 128)
                return (char)anselCodePoint;

            if (AnseltoUtf8.ContainsKey(anselCodePoint))
                return (char)AnseltoUtf8[anselCodePoint];

            if (Gedcom53toUtf8.ContainsKey(anselCodePoint))
                return (char)Gedcom53toUtf8[anselCodePoint];

            if (Gedcom5toUtf.ContainsKey(anselCodePoint))
                return (char)Gedcom5toUtf[anselCodePoint];

            if (Marc21toUtf8.ContainsKey(anselCodePoint))
                return (char)Marc21toUtf8[anselCodePoint];

            return '?';
        }

        private static byte GetAnselByte(char unicodeChar)
        {
            if (unicodeChar < 128)
                return (byte)unicodeChar;

            // Only the ANSEL and Gedcom5 inverses are consulted; unmatched chars become 0x3F,
            // which is below 0xE0 and so is handled as a lower byte by GetBytes.
            if (Utf8toAnsel.ContainsKey(unicodeChar))
                return (byte)Utf8toAnsel[unicodeChar];
            if (Utf8toGedcom5.ContainsKey(unicodeChar))
                return (byte)Utf8toGedcom5[unicodeChar];
            return 0x3F;
        }

        public override int GetMaxByteCount(int charCount) { return charCount * 3; }

        /// <summary>
        /// Matches GetBytes, which writes exactly one byte per input char.
        /// </summary>
        public override int GetByteCount(char[] chars, int index, int count) { return count; }

        public override int GetBytes(char[] chars, int charIndex, int charCount, byte[] bytes, int byteIndex)
        {
            var bytesUsed = 0;
            for (var b = charIndex; b < charIndex + charCount; b++)
            {
                var u = GetAnselByte(chars[b]);
                // Bytes at or above 0xE0 are written at once while the preceding lower byte waits
                // in the stack, so the chars 'e' then one mapping to 0xE2 come out as 0xE2, 0x65.
                if (u >= 0xE0)
                {
                    bytes[bytesUsed + byteIndex] = u;
                    bytesUsed++;
                    continue;
                }
                // Writes the held lower byte before holding the new one, which keeps the stack at
                // one item.
                while (_unicodeSpacingCharacter.Count > 0)
                {
                    bytes[bytesUsed + byteIndex] = _unicodeSpacingCharacter.Pop();
                    bytesUsed++;
                }
                _unicodeSpacingCharacter.Push(u);
            }
            // The last held byte is written here so nothing remains for a later call.
            if (_unicodeSpacingCharacter.Count == 0)
                return bytesUsed;
            while (_unicodeSpacingCharacter.Count > 0)
            {
                bytes[bytesUsed + byteIndex] = _unicodeSpacingCharacter.Pop();
                bytesUsed++;
            }
            return bytesUsed;
        }

        /// <summary>
        /// Does the max char count.
        /// </summary>
        /// <param name="byteCount">The byte count.</param>
        /// <returns></returns>
        public override int GetMaxCharCount(int byteCount) { return byteCount * 3; }

        /// <summary>
        /// Matches GetChars, which writes one char per input byte overall, though chars for
        /// trailing high bytes may appear only in a later call.
        /// </summary>
        public override int GetCharCount(byte[] bytes, int index, int count) { return count; }

        public override int GetChars(byte[] bytes, int byteIndex, int byteCount, char[] chars, int charIndex)
        {
            var i = 0;
            for (var c = byteIndex; c < byteCount + byteIndex; c++)
            {
                var ch = GetUnicodeChar(bytes[c]);
                // The 0xE0 test uses the raw byte, not the converted char.
                if (bytes[c] >= 0xE0)
                {
                    _diacritics.Push(ch);
                    continue;
                }
                chars[i + charIndex] = ch;
                i++;
                // Pops in reverse arrival order, so bytes 0xE2, 0xE3, 0x65 give 'e', then the char
                // for 0xE3, then the char for 0xE2.
                while (_diacritics.Count > 0)
                {
                    chars[i + charIndex] = _diacritics.Pop();
                    i++;
                }
            }
            // Counts only chars written by this call; chars still on the stack are not included.
            return i;
        }
    }
}
