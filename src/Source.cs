/*
 * A serializable genealogy source record in which every setter stores a value and raises a
 * property-change notification, through the base class, only when the new value differs from the
 * old one. The parameterless constructor gives each instance a GUID-string identifier, an empty
 * date and an empty event list. The convenience constructor chains to it before filling the
 * bibliographic fields. ShortTitle and SourceEventsSummary are computed views over stored fields,
 * and equality matches on identifier or title.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Telvozo.MyFamilyTree
{
    [Serializable]
    public sealed class Source : NotifyPropertyChangedBase, IEquatable<Source>
    {
        string _id;

        string _author;
        string _title;
        string _abbreviation;
        string _publisher;

        string _text;
        MultimediaLink _link;
        string _note;
        string _repository;

        CustomDate _customDate;
        string _place;
        List<string> _events;

        string _dataNote;
        string _responsibleAgency;
        string _sourceCallNumber;
        string _repositoryNote;
        SourceMediaType _sourceMediaType;

        public Source()
        {
            // XmlSerializer builds objects through this constructor, so a loaded Id attribute
            // replaces the generated one through the Id setter.
            _id = Guid.NewGuid().ToString();
            _customDate = new CustomDate();
            _events = new List<string>();
        }

        public Source(string author, string title, string abbreviation, string publisher, string text) : this()
        {
            _author = author;
            _title = title;
            _abbreviation = abbreviation;
            _publisher = publisher;
            _text = text;
        }

        [XmlAttribute]
        public string Id { get => _id; set { if (_id != value) { _id = value; OnPropertyChanged(nameof(Id)); } } }
        /// <summary>
        /// ShortTitle is derived from the title, so it is notified here too; otherwise bound views
        /// would keep showing the old short title.
        /// </summary>
        public string Title { get => _title; set { if (_title != value) { _title = value; OnPropertyChanged(nameof(Title)); OnPropertyChanged(nameof(ShortTitle)); } } }
        public string Abbreviation { get => _abbreviation; set { if (_abbreviation != value) { _abbreviation = value; OnPropertyChanged(nameof(Abbreviation)); } } }
        public string Author { get => _author; set { if (_author != value) { _author = value; OnPropertyChanged(nameof(Author)); } } }
        public string Publisher { get => _publisher; set { if (_publisher != value) { _publisher = value; OnPropertyChanged(nameof(Publisher)); } } }

        public string Text { get => _text; set { if (_text != value) { _text = value; OnPropertyChanged(nameof(Text)); } } }
        public MultimediaLink Link { get => _link; set { if (_link != value) { _link = value; OnPropertyChanged(nameof(Link)); } } }
        public string Note { get => _note; set { if (_note != value) { _note = value; OnPropertyChanged(nameof(Note)); } } }
        public string Repository { get => _repository; set { if (_repository != value) { _repository = value; OnPropertyChanged(nameof(Repository)); } } }

        [XmlIgnore]
        public string ShortTitle
        {
            get
            {
                if (string.IsNullOrEmpty(_title))
                    return Telvozo.MyFamilyTreeLocalization.Properties.Resources.Sources_NoTitle;
                // Only the text before the first carriage return is kept: "Parish
                // register\r\nBaptisms" yields "Parish register". A null or empty title falls back
                // to the localized no-title resource instead.
                return _title.Split(new[] { '\r' })[0];
            }
        }

        public CustomDate Date { get => _customDate; set { if (_customDate != value) { _customDate = value; OnPropertyChanged(nameof(Date)); } } }
        public string Place { get => _place; set { if (_place != value) { _place = value; OnPropertyChanged(nameof(Place)); } } }

        /// <summary>
        /// Replacing the list raises a notification, but adding to or removing from the existing
        /// list does not, and SourceEventsSummary never raises one of its own.
        /// </summary>
        public List<string> SourceEvents { get => _events; set { if (_events != value) { _events = value; OnPropertyChanged(nameof(SourceEvents)); } } }

        public string SourceEventsSummary
        {
            get
            {
                string txt = string.Empty;
                if (this.SourceEvents != null)
                    foreach (var item in this.SourceEvents)
                        txt += item + ", ";
                // ["Birth", "Marriage"] builds "Birth, Marriage, ", and trimming leaves "Birth,
                // Marriage". A null or empty list gives an empty string. Any commas or spaces at
                // the end of the last event are stripped as well.
                return txt.TrimEnd(',', ' ');
            }
        }

        public string DataNote { get => _dataNote; set { if (_dataNote != value) { _dataNote = value; OnPropertyChanged(nameof(DataNote)); } } }
        public string ResponsibleAgency { get => _responsibleAgency; set { if (_responsibleAgency != value) { _responsibleAgency = value; OnPropertyChanged(nameof(ResponsibleAgency)); } } }

        public string RepositoryNote { get => _repositoryNote; set { if (_repositoryNote != value) { _repositoryNote = value; OnPropertyChanged(nameof(RepositoryNote)); } } }

        public string CallNumber { get => _sourceCallNumber; set { if (_sourceCallNumber != value) { _sourceCallNumber = value; OnPropertyChanged(nameof(CallNumber)); } } }
        public SourceMediaType MediaType { get => _sourceMediaType; set { if (_sourceMediaType != value) { _sourceMediaType = value; OnPropertyChanged(nameof(MediaType)); } } }

        public bool Equals(Source other)
        {
            // Either a matching Id or a matching Title is enough, so two sources with different
            // ids but the same title, or with both titles null, compare equal.
            return (this.Id == other.Id || this.Title == other.Title);
        }
    }
}
