/*
 * Holds one citation: a source reference, page, fact, role, date, text, quality, multimedia link
 * and note, with change notifications for data binding. Each setter assigns and notifies only when
 * the new value differs from the stored one. Setters also notify the derived properties that read
 * the changed field, TextSummary and Valid, so bound views refresh them. Identity rests on Id
 * alone: the constructor seeds it with a new GUID string, it is serialized as an XML attribute,
 * and Equals compares nothing else.
 */
using System;
using System.Globalization;
using System.Xml.Serialization;

namespace Telvozo.MyFamilyTree
{
    [Serializable]
    public sealed class Citation : NotifyPropertyChangedBase, IEquatable<Citation>
    {
        #region Members

        /// <summary>
        /// Identity key compared by Equals; it can be replaced through the setter, for example when
        /// deserializing.
        /// </summary>
        private string _id;

        private string _source;
        private string _page;
        private string _fact;
        private string _role;
        /// <summary>
        /// Starts as an empty CustomDate from the constructor rather than null.
        /// </summary>
        private CustomDate _date;

        private string _text;

        private Quality _quality;

        private MultimediaLink _multimediaLink;

        private string _note;

        #endregion

        public Citation()
        {
            // A fresh GUID string makes every new citation unequal to all others until its Id is
            // overwritten.
            _id = Guid.NewGuid().ToString();
            _date = new CustomDate();
        }

        #region Properties

        [XmlAttribute]
        public string Id
        {
            get { return _id; }
            set
            {
                // String inequality compares contents, so assigning identical text raises no
                // notifications.
                if (_id != value)
                {
                    _id = value;
                    OnPropertyChanged("Id");
                    OnPropertyChanged("TextSummary");
                }
            }
        }

        public string Source
        {
            get { return _source; }
            set
            {
                if (_source != value)
                {
                    _source = value;
                    OnPropertyChanged("Source");
                    OnPropertyChanged("TextSummary");
                    // Valid depends on Source and Page, so only these two setters notify it
                    // alongside TextSummary.
                    OnPropertyChanged("Valid");
                }
            }
        }

        public string Page
        {
            get { return _page; }
            set
            {
                if (_page != value)
                {
                    _page = value;
                    OnPropertyChanged("Page");
                    OnPropertyChanged("TextSummary");
                    OnPropertyChanged("Valid");
                }
            }
        }

        public string Fact
        {
            get { return _fact; }
            set
            {
                if (_fact != value)
                {
                    _fact = value;
                    OnPropertyChanged("Fact");
                    OnPropertyChanged("TextSummary");
                }
            }
        }

        public string Role
        {
            get { return _role; }
            set
            {
                if (_role != value)
                {
                    _role = value;
                    OnPropertyChanged("Role");
                    OnPropertyChanged("TextSummary");
                }
            }
        }

        public CustomDate Date
        {
            get { return _date; }
            set
            {
                if (_date != value)
                {
                    _date = value;
                    OnPropertyChanged("Date");
                    OnPropertyChanged("TextSummary");
                }
            }
        }

        public string Text
        {
            get { return _text; }
            set
            {
                if (_text != value)
                {
                    _text = value;
                    OnPropertyChanged("Text");
                    OnPropertyChanged("TextSummary");
                }
            }
        }

        public Quality Quality
        {
            get { return _quality; }
            set
            {
                if (_quality != value)
                {
                    _quality = value;
                    OnPropertyChanged("Quality");
                    // Quality changes notify QualityDescription rather than TextSummary.
                    OnPropertyChanged("QualityDescription");
                }
            }
        }

        public MultimediaLink MultimediaLink
        {
            get { return _multimediaLink; }
            set
            {
                if (_multimediaLink != value)
                {
                    _multimediaLink = value;
                    OnPropertyChanged("MultimediaLink");
                    OnPropertyChanged("TextSummary");
                }
            }
        }

        public string Note
        {
            get { return _note; }
            set
            {
                if (_note != value)
                {
                    _note = value;
                    OnPropertyChanged("Note");
                    OnPropertyChanged("Valid");
                }
            }
        }

        /// <summary>
        /// Computed on every read and not stored. For example, Source "S1" and Page "p. 12" give
        /// "[S1] p. 12", and a null field becomes empty, so both null give "[] ".
        /// </summary>
        [XmlIgnore]
        public string TextSummary
        {
            get { return string.Format(CultureInfo.CurrentCulture, "[{0}] {1}", _source ?? string.Empty, _page ?? string.Empty); }
        }

        /// <summary>
        /// Only Source and Page count here, and a whitespace-only value still passes the check.
        /// </summary>
        public bool Valid
        {
            get { return !string.IsNullOrEmpty(Source) && !string.IsNullOrEmpty(Page); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Two distinct objects with the same Id are equal, and a null argument gives false;
        /// ObservableCollection.IndexOf relies on this comparison.
        /// </summary>
        public bool Equals(Citation other)
        {
            return other != null && Id == other.Id;
        }

        #endregion
    }
}
