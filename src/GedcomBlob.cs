using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
namespace Telvozo.MyFamilyTree
{
	static class GedcomBlob
	{
		/// <summary>
		/// Maps each 6-bit value (0 to 63) to one readable character. Every key from 0 to 63 must
		/// be present, because encoding looks up any value that fits in six bits.
		/// </summary>
		static readonly Dictionary<int, char> Encoding;
		/// <summary>
		/// This is the reverse of Encoding, built from it so the two tables always agree. Any
		/// character that is not a key here ends the decoding.
		/// </summary>
		static readonly Dictionary<char, int> Decoding;

		static GedcomBlob()
		{
			Encoding = new Dictionary<int, char>
			{
				{ 0, '.' },
				{ 1, '/' },
				{ 2, '0' },
				{ 3, '1' },
				{ 4, '2' },
				{ 5, '3' },
				{ 6, '4' },
				{ 7, '5' },
				{ 8, '6' },
				{ 9, '7' },
				{ 10, '8' },
				{ 11, '9'  },
				{ 12, 'A' },
				{ 13, 'B' },
				{ 14, 'C' },
				{ 15, 'D' },
				{ 16, 'E' },
				{ 17, 'F' },
				{ 18, 'G' },
				{ 19, 'H' },
				{ 20, 'I' },
				{ 21, 'J' },
				{ 22, 'K' },
				{ 23, 'L' },
				{ 24, 'M' },
				{ 25, 'N' },
				{ 26, 'O' },
				{ 27, 'P' },
				{ 28, 'Q' },
				{ 29, 'R' },
				{ 30, 'S' },
				{ 31, 'T' },
				{ 32, 'U' },
				{ 33, 'V' },
				{ 34, 'W' },
				{ 35, 'X' },
				{ 36, 'Y' },
				{ 37, 'Z' },
				{ 38, 'a' },
				{ 39, 'b' },
				{ 40, 'c' },
				{ 41, 'd' },
				{ 42, 'e' },
				{ 43, 'f' },
				{ 44, 'g' },
				{ 45, 'h' },
				{ 46, 'i' },
				{ 47, 'j' },
				{ 48, 'k' },
				{ 49, 'l' },
				{ 50, 'm' },
				{ 51, 'n' },
				{ 52, 'o' },
				{ 53, 'p' },
				{ 54, 'q' },
				{ 55, 'r' },
				{ 56, 's' },
				{ 57, 't' },
				{ 58, 'u' },
				{ 59, 'v' },
				{ 60, 'w' },
				{ 61, 'x' },
				{ 62, 'y' },
				{ 63, 'z' }
			};

			// Value char encode
			// Key int decode
			Decoding = Encoding.ToDictionary(i => i.Value, i => i.Key);
		}

		/// <summary>Converts a blob string back into the file it was made from.</summary>
		/// <param name="blobData">The blob string.</param>
		/// <param name="fileName">The path of the file to create.</param>
		internal static void ConvertBlobToFile(string blobData, string fileName)
		{
			// Remove legacy replacements for supporting file paths with spaces
			blobData = blobData.Replace("_", string.Empty);
			blobData = blobData.Replace("<unreadable>", string.Empty);
			char[] dec = blobData.ToCharArray();
			bool[] buffer = new bool[8];
			int bitIndex = 7;
			// CreateNew throws if the target file already exists, so an existing file is never
			// overwritten.
			using (FileStream writer = new FileStream(fileName, FileMode.CreateNew))
			{
				foreach (char ch in dec)
				{
					// Decoding stops at the first character outside the table. The bytes written
					// up to that point stay in the file.
					if (!Decoding.ContainsKey(ch))
						return;

					byte value = (byte)Decoding[ch];
					// Only the low six bits of each decoded value carry data. Four characters give
					// 24 bits, which refill exactly three bytes.
					for (int j = 2; j < 8; j++)
					{
						buffer[bitIndex] = ByteExtensions.GetBit(value, j);
						bitIndex--;
						if (bitIndex == -1)
						{
							// BitArray takes index 0 as the lowest bit of the byte, so buffer[7]
							// becomes the highest bit.
							BitArray bits = new BitArray(buffer);
							byte[] @byte = new byte[1];
							bits.CopyTo(@byte, 0);
							writer.WriteByte(@byte[0]);
							bitIndex = 7;
						}
					}
				}
			}
		}

		/// <summary>
		/// Converts a file of any type (image, video, document etc) into a plaintext string, so that it can be stored
		/// in the MyFamilyTree tree database.
		/// </summary>
		/// <param name="pathToFile">The path to the file to convert to blob.</param>
		/// <returns>The blob string, or an empty string if the file does not exist.</returns>
		internal static string ConvertFileToBlob(string pathToFile)
		{
			if (!File.Exists(pathToFile))
				return string.Empty;

			string tempFileName = FoldersManager.GetTempFileName("blob");
			using (FileStream writer = new FileStream(tempFileName, FileMode.Create))
			{
				// Open file for reading
				using (FileStream reader = new FileStream(pathToFile, FileMode.Open, FileAccess.Read))
				{
					long maxID = reader.Length;
					byte[] bufferLoad = new byte[3];
					bool[] bufferBits = new bool[24];
					bool[] charBits = new bool[8];
					int loadIndex = 0;
					// An empty file runs no loop, so the result is an empty string.
					for (int j = 0; j < maxID; j++)
					{
						bufferLoad[loadIndex] = (byte)reader.ReadByte();

						// Pad the last group of three bytes
						if (j == maxID - 1 && loadIndex < 2)
						{
							do
							{
								loadIndex++;
								bufferLoad[loadIndex] = 255;
							} while (loadIndex < 2);
						}

						loadIndex++;
						if (loadIndex == 3)
						{
							int bitIndex = 0;
							foreach (byte bite in bufferLoad)
							{
								for (int k = 0; k < 8; k++)
								{
									bufferBits[bitIndex] = ByteExtensions.GetBit(bite, k);
									bitIndex++;
								}
							}

							// charBits[6] and charBits[7] are never set and stay false, so each
							// value is between 0 and 63 and always found in Encoding.
							int charIndex = 5;
							for (int q = 0; q < 24; q++)
							{
								charBits[charIndex] = bufferBits[q];
								charIndex--;
								if (charIndex == -1)
								{
									BitArray bits = new BitArray(charBits);
									byte[] value = new byte[1];
									bits.CopyTo(value, 0);
									char ch = Encoding[value[0]];
									writer.WriteByte((byte)ch);
									charIndex = 5;
								}
							}

							loadIndex = 0;
						}
					}
				}
			}

			if (!File.Exists(tempFileName))
				return string.Empty;

			return File.ReadAllText(tempFileName);
		}
	}
}
