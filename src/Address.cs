using System;
using System.Linq;
using System.Xml.Serialization;

namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// A postal address with its phone, fax, e-mail and web details.
	/// </summary>
	[Serializable]
	public sealed class Address : NotifyPropertyChangedBase
	{
		private string _id, _line1, _line2, _line3, _city, _state, _postalCode, _country, _phone, _fax, _email, _www;

		public Address()
		{
			_id = Guid.NewGuid().ToString();
		}

		[XmlAttribute]
		public string Id { get => _id; set { if (_id != value) { _id = value; OnPropertyChanged(nameof(Id)); } } }

		public string Line1 { get => _line1; set { if (_line1 != value) { _line1 = value; OnSummaryChanged(nameof(Line1)); } } }

		public string Line2 { get => _line2; set { if (_line2 != value) { _line2 = value; OnSummaryChanged(nameof(Line2)); } } }

		public string Line3 { get => _line3; set { if (_line3 != value) { _line3 = value; OnSummaryChanged(nameof(Line3)); } } }

		public string City { get => _city; set { if (_city != value) { _city = value; OnSummaryChanged(nameof(City)); } } }

		public string State { get => _state; set { if (_state != value) { _state = value; OnSummaryChanged(nameof(State)); } } }

		public string PostalCode { get => _postalCode; set { if (_postalCode != value) { _postalCode = value; OnSummaryChanged(nameof(PostalCode)); } } }

		public string Country { get => _country; set { if (_country != value) { _country = value; OnSummaryChanged(nameof(Country)); } } }

		public string Phone { get => _phone; set { if (_phone != value) { _phone = value; OnPropertyChanged(nameof(Phone)); } } }

		public string Fax { get => _fax; set { if (_fax != value) { _fax = value; OnPropertyChanged(nameof(Fax)); } } }

		public string Email { get => _email; set { if (_email != value) { _email = value; OnPropertyChanged(nameof(Email)); } } }

		public string WWW { get => _www; set { if (_www != value) { _www = value; OnPropertyChanged(nameof(WWW)); } } }

		/// <summary>
		/// The filled address parts, joined by commas: lines, city, state, postal code, country.
		/// </summary>
		[XmlIgnore]
		public string TextSummary => Join(Line1, Line2, Line3, City, State, PostalCode, Country);

		/// <summary>
		/// The place part of the address only: city, state and country.
		/// </summary>
		[XmlIgnore]
		public string ShortSummary => Join(City, State, Country);

		private static string Join(params string[] parts)
		{
			return string.Join(", ", parts.Where(part => !string.IsNullOrWhiteSpace(part)).Select(part => part.Trim()));
		}

		private void OnSummaryChanged(string propertyName)
		{
			OnPropertyChanged(propertyName);
			OnPropertyChanged(nameof(TextSummary));
			OnPropertyChanged(nameof(ShortSummary));
		}
	}
}
