/*
 * Holds one repository record with a generated GUID Id, a title, a free-text address, an address
 * list and a note, and raises a change notification only when a setter changes a value. Equality
 * is by Id alone, the same key RepositoryCollection uses for its lookup.
 */
using System;
using Telvozo.MyFamilyTreeLocalization.Properties;
using System.Xml.Serialization;

namespace Telvozo.MyFamilyTree
{
    [Serializable]
    public sealed class Repository : NotifyPropertyChangedBase, IEquatable<Repository>
    {
        string _id;
        string _title;
        string _address;
        Address _fullAddress;
        AddressCollection _addressCollection;
        string _note;

        public Repository()
        {
            // Each new instance gets a fresh GUID string, so two repositories built with the same
            // title and note are still unequal; the Id setter can overwrite it later.
            _id = Guid.NewGuid().ToString();
            _addressCollection = new AddressCollection();
        }

        /// <summary>
        /// Chains to the parameterless constructor so the Id and empty address collection exist
        /// first; no change notification fires during construction.
        /// </summary>
        public Repository(string title, string note) : this()
        {
            _title = title;
            _note = note;
        }

        [XmlAttribute]
        public string Id
        {
            get
            {
                return _id;
            }
            set
            {
                if (_id != value)
                {
                    // If this repository is already in a RepositoryCollection, its lookup stays
                    // keyed by the old Id until RebuildLookup runs.
                    _id = value;
                    OnPropertyChanged("Id");
                }
            }
        }

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    OnPropertyChanged("Title");
                    // ShortTitle is computed from the title, so it is announced here too.
                    OnPropertyChanged("ShortTitle");
                }
            }
        }

        public string Address
        {
            get
            {
                return _address;
            }
            set
            {
                if (_address != value)
                {
                    _address = value;
                    OnPropertyChanged("Address");
                }
            }
        }

        public Address FullAddress
        {
            get
            {
                // The getter always yields null, so a value set here is readable only through
                // DepreciatedFullAddress, and setting it raises no notification.
                return null;
            }
            set
            {
                if (_fullAddress != value)
                {
                    _fullAddress = value;
                }
            }
        }

        [XmlIgnore]
        public Address DepreciatedFullAddress
        {
            get
            {
                return _fullAddress;
            }
        }


        public AddressCollection Addresses
        {
            get
            {
                return _addressCollection;
            }
            set
            {
                if (_addressCollection != value)
                {
                    _addressCollection = value;
                    OnPropertyChanged("Addresses");
                }
            }
        }

        public string Note
        {
            get
            {
                return _note;
            }
            set
            {
                if (_note != value)
                {
                    _note = value;
                    OnPropertyChanged("Note");
                }
            }
        }

        // returns the first line of the title
        [XmlIgnore]
        public string ShortTitle 
        {
            get 
            {
                // A null or empty title shows the localized no-title text; otherwise the text
                // before the first carriage return is kept, e.g. 'Parish Records' followed by CR
                // LF and 'Vol 2' gives 'Parish Records'. A title with only line feeds comes back
                // whole.
                return string.IsNullOrEmpty(_title) ? Resources.Repositories_NoTitle : _title.Split('\r')[0];
            }
        }
        
        public bool Equals(Repository other)
        {
            // Two repositories are equal when their Id strings match, whatever their title, note
            // or addresses.
            return this.Id == other.Id;
        }
    }
}
