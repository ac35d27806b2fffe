using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace Telvozo.MyFamilyTree
{
    #region GedcomLine

    /// <summary>
    /// Class to parse a single GEDCOM file line into its level, tag and data
    /// </summary>
    public class GedcomLine
    {
        // regular expression splitting a line into level, tag and data
        private readonly Regex _regSplit;

        /// <summary>
        /// Returns gedcom line level
        /// </summary>
        public int Level { get; private set; }

        /// <summary>
        /// Returns gedcom formatted tag
        /// <para>Example: Tag: NAME</para>
        /// </summary>
        public string Tag { get; private set; }

        /// <summary>
        /// Returns gedcom formatted data (excluding tags)
        /// <para>Example: Data: John Doe</para>
        /// </summary>
        public string Data { get; private set; }

        /// <summary>
        /// Returns the text that follows the tag on a line that starts with a record id
        /// <para>Example: for "0 @N1@ NOTE some text", ExcessData is "some text".</para>
        /// </summary>
        public string ExcessData { get; private set; }

        /// <summary>
        /// Parses a gedcom formatted	line (minus the \r\n delimiter)
        /// and returns level, tag and data value of a gedcom line
        /// </summary>
        /// <param name="text">Gedcom formatted line to parse.</param>
        /// <returns>True when the line was parsed, otherwise false.</returns>
        public bool Parse(string text)
        {
            Match m;
            string d;
            int l;
            bool b;

            try
            {
                Clear();

                if (string.IsNullOrWhiteSpace(text))
                {
                    return false;
                }

                // A line made up only of repeats of this marker text is rejected, the same as a
                // blank line.
                if (text.Replace("UNREADABLE", string.Empty).Length == 0)
                {
                    return false;
                }

                // Each character with code 8260 becomes a backslash before the line is matched.
                text = text.Replace(((char) 8260).ToString(CultureInfo.InvariantCulture), "\\");

                // parse gedcom line
                m = _regSplit.Match(text);

                // If the pattern does not match, the Level group is empty and the conversion
                // throws. The catch below turns that into a false return.
                Level = Convert.ToInt32(m.Groups["Level"].Value, CultureInfo.InvariantCulture);
                Tag = m.Groups["Tag"].Value.TrimStart().ToUpperInvariant();

                if (Tag == "CONT" && Properties.Settings.Default.FixCONTTagSpacing)
                {
                    // Data was just cleared, so a CONT line gets exactly one leading space that
                    // the TrimStart below cannot remove. For example, "2 CONT more" gives Data "
                    // more".
                    Data = Data + " ";
                }

                Data = Data + m.Groups["Data"].Value.TrimStart();

                // A tag that starts with '@' is a record id. Tag and Data are swapped, so "0 @I1@
                // INDI" gives Tag "INDI" and Data "@I1@". An empty Tag throws here and the line
                // fails.
                if (Tag[0] == '@')
                {
                    d = Tag;
                    Tag = Data;
                    Data = d;

                    // Only the first word after the id stays as the tag. For "0 @N1@ NOTE some
                    // text", Tag is "NOTE" and ExcessData is "some text".
                    if ((l = Tag.IndexOf(' ')) != -1)
                    {
                        ExcessData = Tag.Substring(l + 1, Tag.Length - l - 1);
                        Tag = Tag.Substring(0, l);
                    }
                }

                b = true;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                // A failed line leaves no partial values behind.
                Clear();
                b = false;
            }

            return b;
        }

        private void Clear()
        {
            Tag = string.Empty;
            Level = 0;
            Data = string.Empty;
            ExcessData = string.Empty;
        }

        /// <summary>
        /// GedcomLine initializing method
        /// </summary>
        public GedcomLine()
        {
            // The tag is either a word without spaces or '@', or a whole @...@ id. The data and the
            // whitespace before it are optional, so a bare "0 HEAD" gives Tag "HEAD" and empty Data.
            _regSplit = new Regex(@"\s*(?<Level>\d+)\s+(?<Tag>[^\s@]+|@[^@]+@)(?:\s+(?<Data>.*))?\s*");
        }
    }

    #endregion

    public partial class GedcomImport
    {
        #region Private class Famc

        /// <summary>
        /// This holds one child link of a family during import.
        /// </summary>
        private class Famc
        {
            public string Child { get; set; }

            public string AdopByWhichParent { get; set; }

            public Famc()
            {
                Child = null;
                AdopByWhichParent = null;
            }
        }

        #endregion

        #region Private class Fam

        /// <summary>
        /// This holds one family record while its lines are read. Children starts empty and is
        /// never null.
        /// </summary>
        private class Fam
        {
            private List<Famc> _children;

            public string Id { get; set; }

            public string Husb { get; set; }

            public string Wife { get; set; }

            public IndividualFact Marriage { get; set; }

            public IndividualFact Divorce { get; set; }

            public FactCollection Facts { get; set; }

            public FactCollection LDSFacts { get; set; }

            public string Note { get; set; }

            public bool IsCurrent { get; set; }

            public List<Famc> Children
            {
                get { return _children; }
            }

            public Fam()
            {
                _children = new List<Famc>();
            }
        }

        #endregion

        #region Private class ObjeIndi

        /// <summary>
        /// This pairs a media object id with an individual id during import.
        /// </summary>
        private class ObjeIndi
        {
            private string _obje;
            private string _indi;

            public string Obje
            {
                get { return _obje; }
                set { _obje = value; }
            }

            public string Indi
            {
                get { return _indi; }
                set { _indi = value; }
            }

            public ObjeIndi()
            {
                _obje = null;
                _indi = null;
            }
        }

        #endregion
    }

    internal class GedcomStoryHelper
    {
        /// <summary>
        /// This is a WPF control created by the static constructor. It belongs to the thread that
        /// first touches this class and must only be used on that thread.
        /// </summary>
        internal static RichTextBox rtb;

        static GedcomStoryHelper()
        {
            rtb = new RichTextBox();
        }
    }
}
