/*
 * Keeps an observable list of citations together with a selected position, Index. AddCitation
 * appends and selects the new entry, and DeleteCitation removes one and moves the selection to the
 * entry before it. Counts and summaries are recomputed on each read and excluded from XML; only
 * Citations and Index are serialized. The combined summary looks up each valid citation's source
 * in the shared Data.Instance.Sources store.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;

namespace Telvozo.MyFamilyTree
{
    [Serializable]
    public sealed class CitationCollection : NotifyPropertyChangedBase
    {
        private ObservableCollection<Citation> _citations;
        /// <summary>
        /// Position of the selected citation within Citations.
        /// </summary>
        private int _index;

        public CitationCollection()
        {
            _citations = new ObservableCollection<Citation>();
        }

        public ObservableCollection<Citation> Citations
        {
            get { return _citations; }
            set
            {
                if (_citations != value)
                {
                    _citations = value;
                    OnPropertyChanged("Citations");
                }
            }
        }

        [XmlIgnore]
        public bool HasItems { get { return _citations.Count > 0; } }

        public int Index
        {
            get { return _index; }
            set
            {
                // Stores and notifies on every assignment, even when the value is unchanged.
                _index = value;
                OnPropertyChanged("Index");
            }
        }

        [XmlIgnore]
        public bool HasValidCitations { get { return ValidCitationCount > 0; } }

        [XmlIgnore]
        public int ValidCitationCount
        {
            get
            {
                int count = 0;
                foreach (var citation in Citations)
                {
                    // Null entries and citations lacking Source or Page are skipped.
                    if (citation != null && citation.Valid) count++;
                }
                return count;
            }
        }

        [XmlIgnore]
        public string TextSummary
        {
            get
            {
                string textSummary = string.Empty;
                int i = 1;
                foreach (var _citation in Citations)
                {
                    if (_citation == null || !_citation.Valid) continue;

                    // Source is the key for the shared source store, whose Author, Title and
                    // Publisher fill the first three fields.
                    var source = Data.Instance.Sources.Find(_citation.Source);
                    // Valid guarantees a non-empty Source, which Replace needs; "[S1] p. 12" with
                    // Source "S1" becomes "[] p. 12".
                    string textSummarySingle = string.Format(CultureInfo.CurrentCulture, "{0}, {1}, {2}, {3}",
                        source.Author, source.Title, source.Publisher,
                        _citation.TextSummary.Replace(_citation.Source, string.Empty));

                    // The test uses the full list size, so two entries with one valid still
                    // produce the numbered form "1: ...\n".
                    if (Citations.Count == 1) return textSummarySingle;

                    // i advances only for valid citations, so numbering has no gaps.
                    textSummary += string.Format("{0}: {1}\n", i++, textSummarySingle);
                }
                return textSummary;
            }
        }

        [XmlIgnore]
        public string Current { get { return Citations.Count > 0 ? Citations[Index].TextSummary : string.Empty; } }

        public void DeleteCitation(Citation citation)
        {
            // The position is taken before removal so the selection can move to the preceding
            // entry. Citations are found by reference, as equal Ids may stand for different ones.
            int index = _citations.ToList().FindIndex(item => ReferenceEquals(item, citation));
            Citations.RemoveAt(index);

            // Deleting position 3 selects 2; deleting position 0 keeps 0, the new first entry.
            if (index == 0)
                Index = 0;
            else
                Index = index - 1;

            // The list object itself is unchanged, so the property setter would not notify.
            OnPropertyChanged("Citations");
        }

        public void AddCitation(Citation citation)
        {
            Citations.Add(citation);
            // IndexOf matches by Id through Citation.Equals, so an earlier entry with the same Id
            // is selected instead.
            Index = Citations.IndexOf(citation);

            OnPropertyChanged("Citations");
        }
    }
}
