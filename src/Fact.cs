using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Xml.Serialization;
using Telvozo.MyFamilyTreeLocalization;
using Telvozo.MyFamilyTreeLocalization.Properties;

namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// The fact type for a fact.  Specifies whether the fact is an event
	/// (something that happened to the individual) or an attribute 
	/// (a description of the individual).
	/// </summary>
	public enum FactType { Event, Attribute, LDS }

	/// <summary>
	/// The base class that represents all types of discrete events of an
	/// individual, such as birth, residence and death.  Each fact has a
	/// <see cref="CustomDate"/> and a <see cref="Place"/>.
	/// </summary>
	[Serializable]
	public abstract class Fact : NotifyPropertyChangedBase, IEquatable<Fact>
	{
		#region Fields

		private string _id, _tag;
		private FactType _factType;
		private bool _isPrimary, _isLivingFact;
		private string _details;
		private CustomDate _date;
		private string _place;
		private Place _placeDetails;
		private string _address;
		private Address _fullAddress;
		private AddressCollection _addressCollection;
		private string _responsibleAgency;
		private string _cause;
		private Citation _citation;
		private CitationCollection _citations;
		private MultimediaLink _multimediaLink;
		private string _note;

		#endregion

		/// <summary>
		/// Separates the parts of a note that is added to.
		/// </summary>
		public static readonly string NewLine = Environment.NewLine;

		#region Constructors

		/// <summary>
		/// A new living fact with its own id and an empty date, place, address list and citation list.
		/// </summary>
		protected Fact()
		{
			_id = Guid.NewGuid().ToString();
			_isLivingFact = true;
			_date = new CustomDate();
			_placeDetails = new Place();
			_addressCollection = new AddressCollection();
			_citations = new CitationCollection();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Stored as an XML attribute; Equals relies on this value to identify a fact.
		/// </summary>
		[XmlAttribute]
		public string Id
		{
			get { return _id; }
			set
			{
				if (_id != value)
				{
					_id = value;
					OnPropertyChanged("Id");
				}
			}
		}

		/// <summary>
		/// Contains the GEDCOM tag.
		/// </summary>
		public string Tag
		{
			get { return _tag; }
			set
			{
				if (_tag != value)
				{
					_tag = value;
					OnPropertyChanged("Tag");
				}
			}
		}

		/// <summary>
		/// Gets or sets the fact type for this instance (ie., event or attribute).
		/// </summary>
		public FactType FactType
		{
			get { return _factType; }
			set
			{
				if (_factType != value)
				{
					_factType = value;
					OnPropertyChanged("FactType");
				}
			}
		}

		/// <summary>
		/// Gets or sets additional details for the fact.
		/// </summary>
		public string Details
		{
			get
			{
				// Attribute and LDS facts always read as having no details, whatever was stored
				// before FactType changed.
				if (_factType != FactType.Event)
					return string.Empty;

				return _details;
			}
			set
			{
				if (_details != value &&
					this.FactType == FactType.Event)
				{
					// Details is only stored for Event facts, and a DESC-tagged fact keeps an
					// empty string in place of the value. A change is still raised whenever the
					// incoming value differs, even if what is stored ends up unchanged.
					_details = Tag != GedcomGrammar.DESC.Tag ? value : string.Empty;
					OnPropertyChanged("Details");
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is primary.
		/// </summary>
		public bool IsPrimary
		{
			get { return _isPrimary; }
			set
			{
				if (_isPrimary != value)
				{
					_isPrimary = value;
					OnPropertyChanged("IsPrimary");
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is a living fact.
		/// </summary>
		public bool IsLivingFact
		{
			get { return _isLivingFact; }
			set
			{
				if (_isLivingFact != value)
				{
					_isLivingFact = value;
					OnPropertyChanged("IsLivingFact");
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether this fact can be deleted.  Deleting
		/// the primary birth or death facts is not allowed.
		/// </summary>
		[XmlIgnore]
		public bool IsDeletable
		{
			// Only a primary BIRT or DEAT fact is blocked; a non-primary birth or death, or any
			// other tag, can always be deleted.
			get { return (Tag != GedcomGrammar.BIRT.Tag && Tag != GedcomGrammar.DEAT.Tag) || !IsPrimary; }
		}

		[XmlIgnore]
		public bool IsAttribute
		{
			get { return _factType == FactType.Attribute; }
		}

		[XmlIgnore]
		public bool IsLDS
		{
			get { return _factType == FactType.LDS; }
		}

		/// <summary>
		/// Gets or sets the date of the fact.
		/// </summary>
		public CustomDate FactDate
		{
			get { return _date; }
			set
			{
				if (_date != value)
				{
					_date = value;
					OnPropertyChanged("FactDate");
				}
			}
		}

		/// <summary>
		/// Gets or sets the name of the place where the fact occurred.
		/// </summary>
		public string Place
		{
			get { return _place; }
			set
			{
				if (_place != value)
				{
					_place = value;
					OnPropertyChanged("Place");
				}
			}
		}

		/// <summary>
		/// Gets or sets details about the place where the fact occurred.
		/// </summary>
		public Place PlaceDetails
		{
			get { return _placeDetails; }
			set
			{
				if (_placeDetails != value)
				{
					_placeDetails = value;
					OnPropertyChanged("PlaceDetails");
				}
			}
		}

		/// <summary>
		/// Gets or sets an unstructured address of where the fact occurred.
		/// </summary>
		public string Address
		{
			get { return _address; }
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
		/// Sets an address of where the fact occurred; the getter always returns null.
		/// </summary>
		public Address FullAddress
		{
			// The getter returns null so that serialization never writes this value back out,
			// while the setter still accepts it on load. The stored value is read through
			// DepreciatedFullAddress.
			get { return null; }
			set
			{
				// No change notification is raised here, so bindings are not told when this value
				// changes.
				if (_fullAddress != value)
				{
					_fullAddress = value;
				}
			}
		}

		/// <summary>
		/// Gets an address of where the fact occurred.
		/// </summary>
		[XmlIgnore]
		public Address DepreciatedFullAddress
		{
			get { return _fullAddress; }
		}

		/// <summary>
		/// Gets or sets the addresses of where the fact occurred.
		/// </summary>
		public AddressCollection Addresses
		{
			get { return _addressCollection; }
			set
			{
				if (_addressCollection != value)
				{
					_addressCollection = value;
					OnPropertyChanged("Addresses");
				}
			}
		}

		/// <summary>
		/// Gets or sets the name of the agency responsible for the event.
		/// </summary>
		public string ResponsibleAgency
		{
			get { return _responsibleAgency; }
			set
			{
				if (_responsibleAgency != value)
				{
					_responsibleAgency = value;
					OnPropertyChanged("ResponsibleAgency");
				}
			}
		}

		/// <summary>
		/// Gets or sets the reason that an event occurred (such as a
		/// cause of death).
		/// </summary>
		public string Cause
		{
			get { return _cause; }
			set
			{
				if (_cause != value)
				{
					_cause = value;
					OnPropertyChanged("Cause");
				}
			}
		}

		/// <summary>
		/// Sets the citation for the fact; the getter always returns null.
		/// </summary>
		public Citation Citation
		{
			// The getter returns null so that serialization never writes this value back out,
			// while the setter still accepts it on load. The stored value is read through
			// DepreciatedCitation.
			get { return null; }
			set
			{
				if (_citation != value)
				{
					_citation = value;
				}
			}
		}

		/// <summary>
		/// Gets the citation for the fact.
		/// </summary>
		[XmlIgnore]
		public Citation DepreciatedCitation
		{
			get { return _citation; }
		}

		/// <summary>
		/// Gets or sets the citations for the fact.
		/// </summary>
		[XmlElement("FactCitationCollection")]
		public CitationCollection Citations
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

		/// <summary>
		/// Gets or sets the note for an event.
		/// </summary>
		public string Note
		{
			get { return _note; }
			set
			{
				if (_note != value)
				{
					_note = value;
					OnPropertyChanged("Note");
				}
			}
		}

		/// <summary>
		/// Gets or sets the multimedia link for the event.
		/// </summary>
		/// <value>The multimedia link.</value>
		public virtual MultimediaLink MultimediaLink
		{
			get { return _multimediaLink; }
			set
			{
				if (_multimediaLink != value)
				{
					_multimediaLink = value;
					OnPropertyChanged("MultimediaLink");
				}
			}
		}

		/// <summary>
		/// Gets the pretty version of the fact tag (based on the WPF application's current
		/// language).
		/// </summary>
		[XmlIgnore]
		public string LocalizedTag
		{
			get
			{
				try
				{
					if (string.IsNullOrWhiteSpace(this.Tag))
						return string.Empty;
					else
						return LocalizationManager.ResourceManager.GetString(Tag);
				}
				catch
				{
					// If the resource lookup fails, the raw tag is logged and shown instead of
					// breaking the display.
					Logger.LogInformation(Tag);
					return Tag;
				}
			}
		}

		[XmlIgnore]
		public bool HasData
		{
			get
			{
				// A DESC fact always counts as having data. The checks stop at the first one that
				// succeeds, so later checks run only when earlier ones fail.
				if (Tag == GedcomGrammar.DESC.Tag)
					return true;
				// Any GedcomDate other than "0" ends the check here, and a null date also passes.
				// The next line is reached only when the value is "0".
				if (FactDate.GedcomDate != "0")
					return true;
				if (!string.IsNullOrEmpty(FactDate.GedcomDate))
					return true;
				if (!string.IsNullOrEmpty(PlaceDetails.Description))
					return true;
				if (!string.IsNullOrEmpty(ResponsibleAgency))
					return true;
				if (!string.IsNullOrEmpty(Addresses.TextSummary))
					return true;
				if (!string.IsNullOrEmpty(Cause))
					return true;
				if (!string.IsNullOrEmpty(Note))
					return true;
				if (Citations.HasValidCitations)
					return true;

				return false;
			}
		}

		[XmlIgnore]
		public string FactMonthAndDay
		{
			get
			{
				DateTime? startDate = FactDate.StartDate;

				if (startDate.HasValue)
				{
					DateTime date = FactDate.StartDate.Value;

					// The "M" format gives the culture's month-day pattern, for example "June 15"
					// under en-US, with no year.
					return date.ToString("M", CultureInfo.CurrentCulture);
				}
				else
					return null;

			}
		}

		[XmlIgnore]
		public string FactDateAndPlace
		{
			get
			{
				StringBuilder details;
				DateTime? startDate = FactDate.StartDate;

				if (!startDate.HasValue)
					return null;

				// Start with date
				details = new StringBuilder();
				// ToShortDateString uses the current culture's short date pattern, so the output
				// order differs between cultures.
				details.Append(FactDate.StartDate.Value.ToShortDateString());

				if (FactDate.IsStartBC)
					details.Append(string.Format(CultureInfo.CurrentCulture, "{0} ", Resources.BC));

				if (PlaceDetails != null && !string.IsNullOrEmpty(PlaceDetails.Description))
					details.Append(": " + PlaceDetails.Description);

				return details.ToString();
			}
		}

		[XmlIgnore]
		public string FactTypeDateAndPlace
		{
			get
			{
				StringBuilder details;
				DateTime? startDate = FactDate.StartDate;

				if (!startDate.HasValue)
					return null;

				details = new StringBuilder();
				// The localized tag leads the text, so a tag with no resource produces a leading
				// space.
				details.Append(LocalizedTag + " ");
				details.Append(FactDate.StartDate.Value.ToShortDateString());

				if (FactDate.IsStartBC)
					details.Append(string.Format(CultureInfo.CurrentCulture, "{0} ", Resources.BC));

				if (PlaceDetails != null && !string.IsNullOrEmpty(PlaceDetails.Description))
					details.Append(": " + PlaceDetails.Description);

				return details.ToString();

			}
		}

		/// <summary>
		/// Gets a text summary of this instance.
		/// </summary>
		public string TextSummary
		{
			get
			{
				return string.Format(CultureInfo.CurrentCulture, "Tag: {0}" + System.Environment.NewLine + "Details: {1}" + System.Environment.NewLine
										+ "Fact Date String: {2}" + System.Environment.NewLine + "Place: {3}" + System.Environment.NewLine
										+ "Agency: {4}" + System.Environment.NewLine + "Cause: {5}"
										+ System.Environment.NewLine + "Note: {6}",
										LocalizedTag, Details, FactDate.StartDate.HasValue ? FactDate.StartDate.Value.ToShortDateString() : string.Empty,
										PlaceDetails.Description, ResponsibleAgency, Cause, Note);
			}
		}

		#endregion

		#region Methods

		public bool Equals(Fact other)
		{
			// Equality compares Id alone, so two facts with different contents but the same Id are
			// treated as equal, and two facts with null Ids are also equal. A null argument
			// throws. GetHashCode is not overridden to match.
			return this.Id == other.Id;
		}

		#endregion
	}
}
