/*
 * Scrapes dated "on this day" events from Wikipedia day pages and saves them as compact XML. For
 * each day of a leap year, GetWikiDownloadHelper picks the URL and the patterns for the language
 * key. DownloadOnThisDayEvents fetches each page, strips markup from each match, reads a leading
 * year and adds events to one list, then serializes the list and rewrites the file through a
 * temporary file.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.IO;

namespace Telvozo.MyFamilyTree
{
	public class OnThisDayUpdater
	{
		/// <summary>
		/// Settings for one day's page: the URL, a pattern deleted from each entry, and the regex
		/// that finds entries; the URL stays null for an unknown language key.
		/// </summary>
		private class WikiDownloadHelper
		{
			public Uri DownloadString { get; set; }
			public string RegexRemoval { get; set; }
			public Regex Match { get; set; }
		}

		/// <summary>
		/// Deletes sup elements, except those right after a small tag or after "Anno" or "Año"
		/// earlier on the same line.
		/// </summary>
		private static string nonspaceRegexRemoval = "(?<!<small>)(?<!Anno.*)(?<!Año.*)<sup>.*?</sup>";
		/// <summary>
		/// Matches two separators (space, comma or period) that follow the start or another
		/// separator; "a   b" becomes "a b".
		/// </summary>
		private static string spaceRegexRemoval = "(?<=^|[\\s,\\.]{1})([\\s,\\.]{1})(?=[\\s,\\.]{1}|$)[\\s,\\.]{1}";
		private static char[] leadingChars = new char[] { ' ', '(', '[', '§', '†' };
		private static string header = "Cache-control: no-cache, no-store, must-revalidate";

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static WikiDownloadHelper GetWikiDownloadHelper(string language, DateTime date)
		{
			WikiDownloadHelper download = new WikiDownloadHelper();

			// Default cleanup removes a leading block ending in "_persons_show", ref elements not
			// after the listed markers, and references blocks.
			download.RegexRemoval = "^.*?author1(.|\\n)*?_persons_show(\\||\\r\\n|&#10;)?|(?<!<small>)(?<!dateNote)(?<!dateNote2)(?<!timeNote2)<ref>.*?</ref>|(?<!<small>)<references[^>]*[^/]>.*?</references>";
			// Default extraction puts the text after "Portal" and "Persönlichkeiten", up to a
			// section sign, "..." or an ellipsis entity, in a group named Match.
			download.Match = new Regex("Portal[\\s\\S]*?Persönlichkeiten(?<Match>[^§]+)(§|\\.\\.\\.|&hellip;)");

			// Each case builds its URL from the date argument, so "Январь" with January 5 gives
			// en.wikipedia.org/wiki/January_5 and "Май" gives wiki/01_05.
			switch (language)
			{
				case "Январь":
				case "Февраль":
				case "Март":
					download.DownloadString = new Uri("http://en.wikipedia.org/wiki/"
						+ date.ToString("MMMM", new System.Globalization.CultureInfo("en-US")) + "_" + date.Day);
					// This pattern has no Match group, so each whole bullet line is an entry.
					download.Match = new Regex("\\*[^\\n]+");
					break;
				case "Апрель":
					download.DownloadString = new Uri("http://es.wikipedia.org/wiki/"
						+ date.Day + "_de_" + date.ToString("MMMM", new System.Globalization.CultureInfo("es-ES")));
					break;
				case "Май":
					download.DownloadString = new Uri("http://wikipedia.org/wiki/"
						+ date.ToString("MM") + "_" + date.ToString("dd"));
					break;
				case "Июнь":
					download.DownloadString = new Uri("http://it.wikipedia.org/w/index.php?title="
						+ date.ToString("MMMM", new System.Globalization.CultureInfo("it-IT")) + "_" + date.Day);
					break;
				case "Июль":
					download.DownloadString = new Uri("http://fr.wikipedia.org/w/index.php?title="
						+ date.Day + "_" + date.ToString("MMMM", new System.Globalization.CultureInfo("fr-FR")));
					break;
				case "Август":
					download.DownloadString = new Uri("http://pl.wikipedia.org/w/index.php?title="
						+ date.Day + "_" + date.ToString("MMMM", new System.Globalization.CultureInfo("pl-PL")));
					download.Match = new Regex("{List(-section)?}(?<Match>[\\s\\S]*?)(\\||<br[\\s]?/>)[\\s]*Kategoria:");
					break;
				case "Сентябрь":
					download.DownloadString = new Uri("http://wikipedia.org/wiki/"
						+ date.ToString("MM") + "_" + date.Day);
					break;
				case "Октябрь":
					download.DownloadString = new Uri("http://ru.wikipedia.org/w/index.php?title="
						+ date.Month + "_" + date.Day + "&action=edit");
					break;
				case "Ноябрь":
					download.DownloadString = new Uri("http://wikipedia.org/w/index.php?title="
						+ date.Month + "_" + date.Day + "&action=edit");
					download.Match = new Regex("\\*[^\\n]+");
					break;
				case "Декабрь":
					download.DownloadString = new Uri("http://de.wikipedia.org/w/index.php?title="
						+ date.Day + ". " + date.ToString("MMMM", new System.Globalization.CultureInfo("de-DE")) + "&action=edit&section=1");
					break;
			}

			return download;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void DownloadOnThisDayEvents(string language, string path)
		{
			// Setup downloader
			WebClient wc = new WebClient();
			wc.Encoding = System.Text.Encoding.UTF8;

			List<OnThisDayEvent> list = new List<OnThisDayEvent>();

			// 2012 is a leap year, so the loop visits all 366 days including February 29.
			DateTime date = new DateTime(2012, 1, 1);
			DateTime end = new DateTime(2012, 12, 31);

			while (date <= end)
			{
				wc.Headers.Add(OnThisDayUpdater.header);

				// Get html
				WikiDownloadHelper download = OnThisDayUpdater.GetWikiDownloadHelper(language, date);

				// An unknown language key ends the method before any file is written.
				if (download.DownloadString == null)
					return;

				if (language == "EN" || language == "DE")
					return;

				string html = wc.DownloadString(download.DownloadString);

				MatchCollection mc = download.Match.Matches(html);

				foreach (object o in mc)
				{
					// Without a Match group the group reports no success and the whole match text
					// is used.
					var group = ((Match)o).Groups["Match"];
					string last = Regex.Replace(group.Success ? group.Value : o.ToString(), download.RegexRemoval, "");

					// Eliminate multiple non space characters
					last = Regex.Replace(last, nonspaceRegexRemoval, string.Empty);

					last = Regex.Replace(last, spaceRegexRemoval, string.Empty);
					last = Regex.Replace(last, "<..?ref.*?</.ref.?>", string.Empty);
					last = Regex.Replace(last, "{{", string.Empty);
					// Applied again because removing ref tags and braces can leave new separator
					// runs.
					last = Regex.Replace(last, spaceRegexRemoval, string.Empty);
					last = Regex.Replace(last, spaceRegexRemoval, string.Empty);
					last = last.Replace("[[", string.Empty);

					// Leading symbols such as a bullet are skipped; the year is read from up to four
					// characters after them.
					int offset = 0;
					while (offset < last.Length && !char.IsLetterOrDigit(last[offset]))
						offset++;
					string year = last.Substring(offset, Math.Min(4, last.Length - offset));
					string digits = string.Empty;
					string yearText = year;

					for (int index = 0; index < yearText.Length; index++)
					{
						char c = yearText[index];
						if (char.IsDigit(c))
							digits = digits + c;
					}

					// The skipped symbols plus the digit count give the offset where the description starts. For
					// "1066 Battle", the digits are "1066", start is 4, and the description
					// becomes "Battle".
					int start = offset + digits.Length;

					// Entries with no digit in their first characters carry no year and are
					// skipped.
					if (digits.Length <= 0)
						continue;

					// Short years are zero-padded, so "476" becomes "0476" and parses to 476.
					while (digits.Length < 4)
						digits = "0" + digits;

					int eventYear = int.Parse(digits);
					// February 29 is kept only for leap event years, since DateTime rejects that
					// date otherwise.
					if (date.Month == 2 && date.Day == 29 && !DateTime.IsLeapYear(eventYear))
						continue;

					list.Add(new OnThisDayEvent() { Date = new DateTime(eventYear, date.Month, date.Day), Description = last.Substring(start).Trim().TrimStart(leadingChars).Trim() });
				}

				date = date.AddDays(1);
			}

			XmlSerializer ser = new XmlSerializer(typeof(List<OnThisDayEvent>));
			// The lowercased language key names the file, which replaces any older one in path.
			string file = Path.Combine(path, "OnThisDay-" + language.ToLowerInvariant() + ".xml");

			using (StreamWriter writer = new StreamWriter(file, false, System.Text.Encoding.UTF8))
			{
				ser.Serialize(writer, list);
			}

			// Compact the written file
			string tempFile = FoldersManager.GetTempFileName(string.Empty);

			using (FileStream stream = new FileStream(file, FileMode.Open))
			{
				TextReader reader = new StreamReader(stream);
				TextWriter compactWriter = new StreamWriter(tempFile, false, System.Text.Encoding.UTF8);

				while (reader.Peek() > 0)
				{
					string line = reader.ReadLine();

					// An empty description serializes as a self-closing Description line, which is
					// dropped.
					if (line.TrimEnd().EndsWith("<Description />", StringComparison.Ordinal))
						continue;

					// Write adds no line break, so the compacted XML ends up on one line.
					compactWriter.Write(line.TrimStart().Replace(" />", "/>"));
				}

				compactWriter.Close();
			}

			File.Copy(tempFile, file, true);
		}
	}
}
