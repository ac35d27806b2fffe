/*
 * Author holds an author's name, contact details and address collection, and raises
 * PropertyChanged through the base class whenever a setter actually changes a value. It also has a
 * ContentChanged event, raised only when a caller invokes one of the OnContentChanged methods,
 * which wraps an optional replacement Author in AuthorContentChangedEventArgs. FullAddress and
 * DepreciatedFullAddress both work on one stored Address, and the XmlIgnore attribute keeps
 * DepreciatedFullAddress out of XML serialization.
 */
namespace Telvozo.MyFamilyTree
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    public class Author : NotifyPropertyChangedBase
    {
        // Fields
        private string _name;
        private string _address;
        private Address _fullAddress;
        /// <summary>
        /// Created up front, so Addresses returns a usable collection until a caller assigns
        /// something else through the setter.
        /// </summary>
        private AddressCollection _addressCollection = new AddressCollection();
        private string _email;
        private string _phone;

        // Properties
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                // String inequality compares contents, so assigning an equal string raises no
                // notification, and neither does assigning null when the name is already null.
                if (_name != value)
                {
                    _name = value;
                    // The name passed must match the property name exactly, or listeners bound to
                    // Name will not refresh.
                    OnPropertyChanged("Name");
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

        /// <summary>
        /// Deprecated Property
        /// </summary>
        public Address FullAddress { get { return null; } set { if (_fullAddress != value) { _fullAddress = value; } } }

        /// <summary>
        /// Deprecated Property
        /// </summary>
        [XmlIgnore]
        public Address DepreciatedFullAddress { get { return _fullAddress; } }

        /// <summary>
        /// Get or Set Addresses for the Author
        /// </summary>
        public AddressCollection Addresses
        {
            get
            {
                return _addressCollection;
            }
            set
            {
                // Only replacing the whole collection reaches this check and the "Addresses"
                // notification; adding or removing items inside the collection does not pass
                // through this setter.
                if (_addressCollection != value)
                {
                    _addressCollection = value;
                    OnPropertyChanged("Addresses");
                }
            }
        }

        public string Email
        {
            get
            {
                return _email;
            }
            set
            {
                if (_email != value)
                {
                    _email = value;
                    OnPropertyChanged("Email");
                }
            }
        }

        public string Phone
        {
            get
            {
                return _phone;
            }
            set
            {
                if (_phone != value)
                {
                    _phone = value;
                    OnPropertyChanged("Phone");
                }
            }
        }

        #region public event EventHandler<AuthorContentChangedEventArgs> ContentChanged;

        /// <summary>
        /// Occurs when the Content of this Author is changed.
        /// </summary>
        public event EventHandler<AuthorContentChangedEventArgs> ContentChanged;

        #endregion

        #region public void OnContentChanged()

        /// <summary>
        /// Raises the ContentChanged event without a new author.
        /// </summary>
        public void OnContentChanged()
        {
            // With no subscribers the event field is null, so this check keeps the call from
            // throwing.
            if (ContentChanged != null)
            {
                // Passing null tells handlers that the content changed but no replacement author
                // is supplied.
                ContentChanged(this, new AuthorContentChangedEventArgs(null));
            }
        }

        #endregion

        #region public void OnContentChanged( Author newAuthor )

        /// <summary>
        /// Raises the ContentChanged event with the new author.
        /// </summary>
        public void OnContentChanged(Author newAuthor)
        {
            if (ContentChanged != null)
            {
                // Handlers read the replacement from NewAuthor, which may still be null if the
                // caller passes null.
                ContentChanged(this, new AuthorContentChangedEventArgs(newAuthor));
            }
        }

        #endregion
    }

    /// <summary>
    /// Provides a subclass of System.EventArgs used for Author.ContentChanged.
    /// </summary>
    public class AuthorContentChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The private setter means only the constructor assigns NewAuthor, so the value stays
        /// fixed for the life of the event arguments.
        /// </summary>
        public Author NewAuthor { get; private set; }

        #region public AuthorContentChangedEventArgs( Author newAuthor )

        /// <summary>
        /// Initializes a new instance of the AuthorContentChangedEventArgs class.
        /// </summary>
        public AuthorContentChangedEventArgs(Author newAuthor)
            : base()
        {
            this.NewAuthor = newAuthor;
        }

        #endregion
    }
}
