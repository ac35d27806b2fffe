/*
 * Lets the user pick a GEDCOM file, inspects its first bytes and header record to show its
 * character encoding, source and version, then passes the file to FileManager.ImportGedcom with
 * either the autodetected or a user-chosen encoding. Browse stores the path in the static
 * _filenameImport, which every scanning helper reads, so the path must be set before CheckFile
 * runs. CheckFile detects the encoding, preselects a matching combo box entry and fills the
 * summary fields; a file without a plain header line resets the dialog. The combo box and the
 * lookup helpers each build the same sorted list of names, so an index found in one fits the
 * other.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using Telvozo.MyFamilyTreeLocalization;
using Res = Telvozo.MyFamilyTreeLocalization.Properties.Resources;

namespace Telvozo.MyFamilyTree
{
    public sealed partial class ImportGedcomDialog : UserControl
    {
        /// <summary>
        /// Static, so it is shared by every instance and is the only way the static FindTag,
        /// FindVersion and DetectEncoding learn which file to read; Reset sets it back to empty.
        /// </summary>
        private static string _filenameImport;

        public ImportGedcomDialog()
        {
            InitializeComponent();
            LoadEncodings();
        }

        private void Browse_Click(object sender, RoutedEventArgs e)
        {
            // The dialog helper returns null when nothing is chosen; otherwise only the first
            // selected name is used.
            string[] filenames = FileDialog.ShowDialog(FileDialog.FileDialogMode.Open, FileDialog.FileType.Gedcom, Res.Dialogs_Import, string.Empty);

            string filename = String.Empty;
            if (filenames != null) filename = filenames[0];

            if (String.IsNullOrEmpty(filename)) return;

            FileName.Text = filename;
            // The field must be set before CheckFile, because every helper it calls reads the path
            // from here rather than from a parameter.
            _filenameImport = filename;

            CheckFile();
        }

        private void ImportButton_Click(object sender, RoutedEventArgs e)
        {
            // Two pairs of settings are copied and saved before the import starts: MaxGedcomAge
            // takes MaxLivingAge, and FixCONTTagSpacing takes FixCONCTagSpacing.
            Properties.Settings.Default.MaxGedcomAge = Properties.Settings.Default.MaxLivingAge;
            Properties.Settings.Default.FixCONTTagSpacing = Properties.Settings.Default.FixCONCTagSpacing;
            Properties.Settings.Default.Save();

            // Import the chosen file.
            if (!string.IsNullOrEmpty(_filenameImport))
            {
                // IsChecked is a nullable bool, so a null state counts as unchecked and the
                // autodetected encoding is used.
                bool? radioResult = Override.IsChecked;
                if (radioResult == null ? false : (bool)radioResult)
                {
                    // Use the encoding that the user selected.
                    FileManager.ImportGedcom(_filenameImport, GetUserSelectedEncoding());
                }
                else
                {
                    // No encoding specified. Use the autodetected one.
                    FileManager.ImportGedcom(_filenameImport, null);
                }

                // Reset the dialog.
                Reset();
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Return back to the chart view.
            if (Data.Instance.People.Count > 0)
            {
                // With people loaded the user returns to the chart; otherwise there is nothing to
                // show and the welcome view opens.
                ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.Chart;
                ApplicationViewManager.Instance.CurrentAction = ApplicationViewManager.ApplicationAction.None;
            }
            else
            {
                ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.Welcome;
                ApplicationViewManager.Instance.CurrentAction = ApplicationViewManager.ApplicationAction.None;
            }

            Reset();
        }

        private void Reset()
        {
            _filenameImport = String.Empty;

            FileName.Text = String.Empty;
            CharTag.Text = String.Empty;
            CharTagMessage.Text = String.Empty;
            VersionTag.Text = String.Empty;

            Override.IsChecked = false;
            SourceTag.Text = String.Empty;

            // -1 clears the selection, so a later import with the override on must pick or detect
            // an encoding again.
            EncodingOptions.SelectedIndex = -1;
        }

        private void CheckFile()
        {
            if (String.IsNullOrEmpty(_filenameImport)) return;

            CharTagMessage.Text = String.Empty;

            // Runs first because both the combo box preselection and the summary text depend on
            // its result.
            EncodingInformation encoding = DetectEncoding();

            // Populate the encoding box.
            AssumedEncoding(encoding.DetectedEncoding);

            // This may call Reset when the header check fails, which also undoes the combo box
            // selection made just above.
            LoadFileSummary(encoding);
        }

        private void LoadFileSummary(EncodingInformation encoding)
        {
            if (!File.Exists(_filenameImport)) return;

            // FindTag returns the text after the tag, or "*" when the tag is missing, so only an
            // exact "0 HEAD" line yields an empty string; "*" or trailing text on that line both
            // mark the file invalid.
            string headerTag = FindTag("0 HEAD");
            if (headerTag.Trim() != String.Empty)
            {
                Reset();
                MessageBox.WPFMessageBox.Show(Res.GedcomDialog_NotAValidGedcomFile);
                return;
            }

            // CHARTag is already upper case, so only the detected name is upper-cased here. A
            // blank CHARTag or agreeing names show just the detected encoding; for example "UTF-8"
            // against CHAR "UTF-8" shows "UTF-8".
            if (encoding.DetectedEncoding.ToUpperInvariant() == encoding.CHARTag || String.IsNullOrWhiteSpace(encoding.CHARTag))
            {
                CharTag.Text = encoding.DetectedEncoding;

                if (!String.IsNullOrEmpty(encoding.Comment))
                {
                    CharTag.Text += " : " + encoding.Comment;
                }
            }
            else
            {
                // When the names differ, both are shown through the localized message, with the
                // comment prefixed by " : " only when there is one.
                string comment = String.IsNullOrEmpty(encoding.Comment) ? String.Empty : " : " + encoding.Comment;
                CharTag.Text = String.Format(Res.GedcomDialog_DetectedEncodingMessage, encoding.DetectedEncoding, encoding.CHARTag, comment);
            }

            // Display information about the file.
            SourceTag.Text = FindTag("1 SOUR");
            VersionTag.Text = FindVersion("2 VERS");
        }

        private void LoadEncodings()
        {
            // Every encoding the platform reports, by display name, plus two labels for encodings
            // it does not list; the exact label strings are matched again in
            // GetUserSelectedEncoding.
            List<string> encodingOptions = Encoding.GetEncodings().Select(x => x.DisplayName).ToList();
            encodingOptions.Insert(0, "ISO-10646-UCS-2");
            encodingOptions.Insert(0, "ANSEL (Not in the official GEDCOM specification)");
            // Sorting fixes the order that AssumedEncoding relies on, since it rebuilds and sorts
            // the same list to compute a SelectedIndex.
            encodingOptions.Sort();

            List<ComboBoxItem> items = encodingOptions.Select(x => new ComboBoxItem { Content = x }).ToList();
            foreach (ComboBoxItem item in items)
            {
                EncodingOptions.Items.Add(item);
            }
        }

        private Encoding GetUserSelectedEncoding()
        {
            // ComboBoxItem derives from ListBoxItem, so the cast works on the items added in
            // LoadEncodings.
            string encodingDescription = ((ListBoxItem)EncodingOptions.SelectedItem).Content.ToString();

            // The two added labels map to their own encodings, ANSEL to AnselEncoding and UCS-2 to
            // Encoding.Unicode, because the display-name search below cannot find them.
            if (encodingDescription == "ANSEL (Not in the official GEDCOM specification)") return new AnselEncoding();
            if (encodingDescription == "ISO-10646-UCS-2") return Encoding.Unicode;

            // Returns the first encoding whose display name equals the label; Encoding.Default is
            // used only when none matches.
            foreach (EncodingInfo encodingInfo in Encoding.GetEncodings().Where(x => x.DisplayName == encodingDescription))
            {
                return encodingInfo.GetEncoding();
            }

            return Encoding.Default;
        }

        /// <summary>
        /// Scans only the header record for a line starting with tag. For example, with tag "1
        /// CHAR" the line "1 CHAR UTF-8" yields "UTF-8"; "*" means not found.
        /// </summary>
        public static string FindTag(string tag, Encoding encoding = null)
        {
            string foundText = string.Empty;

            // With no encoding given, the reader picks the encoding from a byte order mark, so
            // UTF-8 and UTF-16 files with a mark read correctly without one being passed.
            StreamReader streamReader = encoding == null ? new StreamReader(_filenameImport, true) : new StreamReader(_filenameImport, encoding);
            using (streamReader)
            {
                string headerLine = string.Empty;
                int foundCounter = 1;

                while (streamReader.Peek() >= 0)
                {
                    headerLine = streamReader.ReadLine();
                    if (headerLine.StartsWith(tag, StringComparison.Ordinal)) break;
                    // foundCounter keeps the first line, normally "0 HEAD", from ending the scan;
                    // any later level-0 line ends the header record.
                    if (headerLine.StartsWith("0", StringComparison.Ordinal) && foundCounter > 1) break;
                    foundCounter++;
                }

                streamReader.DiscardBufferedData();

                // After an early stop the last line read is the one tested, so a level-0 line that
                // does not contain the tag gives "*".
                if (!string.IsNullOrEmpty(headerLine) && headerLine.Contains(tag))
                {
                    foundText = headerLine.Replace(tag, String.Empty).Trim();
                }
                else
                {
                    foundText = "*";
                }
            }

            return foundText;
        }

        /// <summary>
        /// Finds the version under the "1 GEDC" block. For example, "1 GEDC" followed by "2 VERS
        /// 5.5.1" yields "5.5.1". Unlike FindTag it returns an empty string when nothing is found.
        /// </summary>
        private static string FindVersion(string tag, Encoding encoding = null)
        {
            string foundText = string.Empty;

            StreamReader streamReader = encoding == null ? new StreamReader(_filenameImport, true) : new StreamReader(_filenameImport, encoding);
            using (streamReader)
            {
                string headerLine = string.Empty;
                int foundCounter = 1;

                while (streamReader.Peek() >= 0)
                {
                    headerLine = streamReader.ReadLine();
                    // A second level-0 line means the header has ended without a GEDC block.
                    if (headerLine.StartsWith("0", StringComparison.Ordinal) && foundCounter > 1) return foundText;

                    if (!headerLine.StartsWith("1 GEDC"))
                    {
                        foundCounter++;
                        continue;
                    }

                    while (streamReader.Peek() >= 0)
                    {
                        headerLine = streamReader.ReadLine();
                        // The match is on the literal "2 VERS"; the tag argument is used only to
                        // strip the prefix from the returned text.
                        if (headerLine.StartsWith("2 VERS", StringComparison.Ordinal))
                        {
                            return headerLine.Replace(tag, String.Empty).Trim();
                        }
                        // Reaching the next level-1 line ends the GEDC block, and that line is
                        // returned trimmed.
                        if (headerLine.StartsWith("1", StringComparison.Ordinal) && foundCounter > 1)
                        {
                            return headerLine.Replace(tag, String.Empty).Trim();
                        }
                        foundCounter++;
                        if (headerLine.StartsWith("0", StringComparison.Ordinal) && foundCounter > 1) return foundText;
                    }

                    return foundText;
                }
            }

            return foundText;
        }

        /// <summary>
        /// Combines the first six bytes with the header's CHAR value. A byte order mark decides
        /// first, then the byte pattern of the opening "0 H", and otherwise CHAR is trusted with a
        /// warning comment.
        /// </summary>
        public static EncodingInformation DetectEncoding()
        {
            EncodingInformation returnValue = null;

            string detectedEncoding = String.Empty;
            string comment = String.Empty;

            // Scan file for encoding.
            byte[] buffer = new byte[6];
            FileStream fileStream = new FileStream(_filenameImport, FileMode.Open, FileAccess.Read);
            using (fileStream)
            {
                // Read may return fewer bytes than asked, so the loop keeps reading until six
                // bytes arrive or the stream ends; in a shorter file the unread bytes stay zero.
                int amount = 6;
                int offset = 0;
                int read;
                do
                {
                    read = fileStream.Read(buffer, offset, amount - offset);
                    offset += read;
                }
                while (read > 0 && offset < amount);
            }

            // Read with byte-order-mark detection; the UTF-16 branches below replace it.
            string charTag = FindTag("1 CHAR").ToUpperInvariant();

            if (buffer[0] == 0xEF && buffer[1] == 0xBB && buffer[2] == 0xBF)
            {
                detectedEncoding = "UTF-8";
            }
            else if (buffer[0] == 0xFF && buffer[1] == 0xFE)
            {
                detectedEncoding = "UTF-16LE";
            }
            else if (buffer[0] == 0xFE && buffer[1] == 0xFF)
            {
                detectedEncoding = "UTF-16BE";
            }
            else if (buffer[0] == 0x00 && buffer[1] == 0x30 && buffer[2] == 0x00 && buffer[3] == 0x20 && buffer[4] == 0x00 && buffer[5] == 0x48)
            {
                // "0 H" in UTF-16 big-endian without a mark. The default reader would misread it,
                // so the header is scanned again with that byte order, here for the "1 GEDC" line.
                charTag = FindTag("1 GEDC", Encoding.BigEndianUnicode).ToUpperInvariant();
                detectedEncoding = "UTF-16BE";
            }
            else if (buffer[0] == 0x30 && buffer[1] == 0x00 && buffer[2] == 0x20 && buffer[3] == 0x00 && buffer[4] == 0x48 && buffer[5] == 0x00)
            {
                charTag = FindTag("1 GEDC", Encoding.Unicode).ToUpperInvariant();
                detectedEncoding = "UTF-16";
            }
            else if (buffer[0] == 0x30 && buffer[1] == 0x20 && buffer[2] == 0x48)
            {
                // The file starts with single-byte "0 H", so only the header's CHAR value can say
                // which single-byte encoding it uses.
                switch (charTag)
                {
                    case "ANSEL":
                    case "ASCII":
                    case "UTF-8":
                        detectedEncoding = charTag;
                        break;
                    // ANSI gets a comment naming the system default encoding.
                    case "ANSI":
                        detectedEncoding = charTag;
                        comment = String.Format(LocalizationManager.CurrentUICulture, Res.GedcomDialog_IllegalEncoding, Encoding.Default.EncodingName);
                        break;
                    // Any other value, including "*" when CHAR is missing, is kept as the detected
                    // name, with a comment naming its closest listed encoding.
                    default:
                        detectedEncoding = charTag;
                        comment = String.Format(LocalizationManager.CurrentUICulture, Res.GedcomDialog_IllegalEncoding, BestMatchEncoding(charTag));
                        break;
                }
            }

            // Reached when no byte pattern matched; the CHAR value is used with a comment that
            // detection failed.
            if (String.IsNullOrWhiteSpace(detectedEncoding))
            {
                detectedEncoding = charTag;
                comment = String.Format(LocalizationManager.CurrentUICulture, Res.GedcomDialog_UnableToDetectEncoding, BestMatchEncoding(charTag));
            }

            returnValue = new EncodingInformation();
            returnValue.DetectedEncoding = detectedEncoding;
            returnValue.Comment = comment;
            returnValue.CHARTag = charTag;

            return returnValue;
        }

        /// <summary>
        /// Case-insensitive exact match first, then the first sorted name containing name. For
        /// example, "utf-8" matches any display name containing "UTF-8". With an empty name the
        /// containment test passes at once, so the first sorted entry is returned.
        /// </summary>
        private static string BestMatchEncoding(string name)
        {
            var encodingOptions = Encoding.GetEncodings().Select(x => x.DisplayName).ToList();
            encodingOptions.Insert(0, "ISO-10646-UCS-2");
            encodingOptions.Insert(0, "ANSEL (Not in the official GEDCOM specification)");
            encodingOptions.Sort();

            for (int counter = 0; counter < encodingOptions.Count; counter++)
            {
                if (encodingOptions[counter].ToUpperInvariant() == name.ToUpperInvariant()) return encodingOptions[counter];
            }

            for (int counter = 0; counter < encodingOptions.Count; counter++)
            {
                if (encodingOptions[counter].ToUpperInvariant().Contains(name.ToUpperInvariant()))
                {
                    return encodingOptions[counter];
                }
            }

            // Returned when neither pass finds a match.
            return "IBM437";
        }

        /// <summary>
        /// Same two-pass matching as BestMatchEncoding, but it sets the combo box index instead.
        /// The index is valid only because this list is built and sorted exactly like the one in
        /// LoadEncodings.
        /// </summary>
        private void AssumedEncoding(string name)
        {
            var encodingOptions = Encoding.GetEncodings().Select(x => x.DisplayName).ToList();
            encodingOptions.Insert(0, "ISO-10646-UCS-2");
            encodingOptions.Insert(0, "ANSEL (Not in the official GEDCOM specification)");
            encodingOptions.Sort();

            int counter;
            int counter2;
            int counter3;
            for (counter = 0; counter < encodingOptions.Count; counter++)
            {
                if (encodingOptions[counter].ToLowerInvariant() == name.ToLowerInvariant())
                {
                    EncodingOptions.SelectedIndex = counter;
                    return;
                }
            }

            for (counter2 = 0; counter2 < encodingOptions.Count; counter2++)
            {
                if (encodingOptions[counter2].ToLowerInvariant().Contains(name.ToLowerInvariant()))
                {
                    EncodingOptions.SelectedIndex = counter2;
                    return;
                }
            }

            // With no exact or partial match, the ANSEL entry is preselected; if even that is
            // missing, the selection is left unchanged.
            string nameToFind = "ANSEL";
            for (counter3 = 0; counter3 < encodingOptions.Count; counter3++)
            {
                if (encodingOptions[counter3].ToLowerInvariant().Contains(nameToFind.ToLowerInvariant()))
                {
                    EncodingOptions.SelectedIndex = counter3;
                    return;
                }
            }
        }
    }
}
