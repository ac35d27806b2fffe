using System.Xml.Serialization;
using System.Collections.ObjectModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Text;
using Telvozo.MyFamilyTreeLocalization;
using Telvozo.MyFamilyTreeLocalization.Properties;
using System.Runtime.CompilerServices;

namespace Telvozo.MyFamilyTree
{
	[Serializable] 
	public sealed partial class Person : NotifyPropertyChangedBase, IEquatable<Person>
	{
		[XmlAttribute] 
		public string Id { get { return _id; } set { if (this._id != value) { this._id = value; OnPropertyChanged("Id"); } } } string _id;

		/// <summary>
		/// Not serialized, so the value must be set again after loading.
		/// </summary>
		[XmlIgnore] public int Tree { get { return _tree; } 
			set { if (this._tree == value) return; this._tree = value; OnPropertyChanged("Tree"); } } int _tree;

		/// <summary>
		/// Always to be used in serialization to determine which was the last person updated in a 
		/// single save to disk.
		/// </summary>
		[XmlAttribute] public DateTime LastUpdatedDate
		{ get { return _lastUpdatedDateDate; } 
			set { if (_lastUpdatedDateDate == value) return; _lastUpdatedDateDate = value; OnPropertyChanged("LastUpdatedDate"); } } DateTime _lastUpdatedDateDate;

		/// <summary>
		/// Backing field for the old Name field.
		/// **************** DO NOT USE ****************
		/// This is present to maintain data integrity for deserializing Name from
		/// pre-3.0 files. It will auomatically be migrated to a grouped PersonNameCollection.
		/// **************** DO NOT USE ****************
		/// </summary>
		[XmlIgnore]
		public Name DepreciatedName
		{ get { return _name; } } Name _name;
		
		/// <summary>
		/// To ensure backwards compatibility, do not use.
		/// Use DepreciatedName if absolutely required.
		/// </summary>
		public Name Name { get { return null; }
			set { if (Object.ReferenceEquals(_name, value) == false) { _name = value; } } }

		[XmlIgnore]
		public Name PrimaryName { get { return _names.PrimaryName; } }

		[XmlElement("PersonNameCollection")]
		public NameCollection Names
		{ get { return _names; } 
			set { if (_names == value) return; _names = value; OnPropertyChanged("Names"); } } NameCollection _names;

		/// <summary>
		/// Backing field for the old Alternative Name field.
		/// ******** DO NOT USE ********
		/// This is present to maintain data integrity for deserializing Name from
		/// pre-3.0 files. Alternative names are stored in the Name collection. You can
		/// iterate over the collection to find alternative names using IsPrimaryName==false.
		/// ******** DO NOT USE ********
		/// </summary>
		[XmlIgnore]
		public Name DepreciatedAlternativeName
		{ get { return _alternativeName; } } Name _alternativeName;
		
		/// <summary>
		/// This item is depreciated, but must be kept to maintain backwards compatibility.
		/// Do not use.
		/// </summary>
		public Name AlternativeName { get { return null; }
			set { if (Object.ReferenceEquals(_alternativeName, value) == false) { _alternativeName = value; } } }
		
		public Biology Biology { get { return _biology; } 
			set { if (this._biology == value) return; _biology = value; OnPropertyChanged("Biology"); } }  Biology _biology;
		
		public int MultipleBirth { get { return _multipleBirthOrder; } 
			set { if (this._multipleBirthOrder == value) return; _multipleBirthOrder = value; OnPropertyChanged("MultipleBirth"); } }  int _multipleBirthOrder;

		[XmlIgnore] public bool IsMultipleBirth { get { return MultipleBirths > 0; }
			// Setting only raises the change event. The flag is always derived from
			// MultipleBirths.
			set { OnPropertyChanged("IsMultipleBirth"); } }

		[XmlIgnore]
		public int MultipleBirths
		{ get {
				if (!HasSiblings) return 0;
				if (!(Birth.FactDate.StartDate > DateTime.MinValue)) return 0;
				// This person is not in the Siblings list, so twins each count 1 and triplets each
				// count 2. A person with no sibling sharing the exact start date counts 0.
				var s = Siblings.Where(p => p.Birth.FactDate.StartDate > DateTime.MinValue
					&& p.Birth.FactDate.StartDate == Birth.FactDate.StartDate);
				return s.Count();
			}
			// Setting raises change notifications only. The count is always recomputed from the
			// siblings.
			set { OnPropertyChanged("MultipleBirths"); 
				OnPropertyChanged("MultipleBirth"); OnPropertyChanged("IsMultipleBirth"); } }

		public Privacy Privacy { get { return _privacy; } 
			// A new Privacy object changes every flag derived from it, so all of them are
			// announced.
			set { if (this._privacy == value) return; _privacy = value; OnPropertyChanged("Privacy");
				OnPropertyChanged("IsPrivate"); OnPropertyChanged("IsReadOnly");
				OnPropertyChanged("IsReadOnlyAndDeceased"); OnPropertyChanged("IsDeletable"); } } Privacy _privacy;

		[XmlIgnore]
		public int? Age
		{ get {
				// business rule: all dates must be precise
				if (!Birth.FactDate.IsSingleDay || !Birth.FactDate.StartDateHasValue)
					return null;
				if (!_isLiving && (!Death.FactDate.IsSingleDay || !Death.FactDate.StartDateHasValue))
					return null;

				if (!_isLiving)
				{
					// business rule: BC dates run backwards, so a BC birth may not be the earlier date value
					if (Birth.FactDate.IsStartBC && Death.FactDate.IsStartBC)
					{
						// Both dates are BC here, so the birth must carry the larger year value. A
						// birth in 5 BC with a death in 20 BC has the smaller birth value and is
						// rejected as a death before birth.
						if (Birth.FactDate.StartDate < Death.FactDate.StartDate)
							return null;
					}
					// business rule: no death before birth
					else if (!Birth.FactDate.IsStartBC && !Death.FactDate.IsStartBC
						&& Birth.FactDate.StartDate > Death.FactDate.StartDate)
						return null;
				}

				var b = Birth.FactDate.StartDate.Value; 
				// A living person is aged up to the current moment. The death sign below is still
				// read from the Death fact.
				var d = _isLiving ? DateTime.Now : Death.FactDate.StartDate.Value;

				// BC years count downwards, hence the sign per date
				var bBC = Birth.FactDate.IsStartBC ? -1 : 1;
				var dBC = Death.FactDate.IsStartBC ? -1 : 1;
				var adj = (bBC != dBC) ? -1 : 0; // correction to span BC years
				// Worked example with no year zero: born 10 BC and died AD 5 gives 5 - (-10) - 1 =
				// 14. Born 20 BC and died 5 BC gives -5 - (-20) + 0 = 15.
				int age = (dBC * d.Year) - (bBC * b.Year) + adj; 	// first pass at age

				// remove a year if the day hasn't yet come round this year
				if (d.Month < b.Month || ((d.Month == b.Month) && d.Day < b.Day))
					age--;

				// minimum age zero	
				return Math.Max(0, age);
			} }

		[XmlIgnore]
		public AgeGroup AgeGroup
		{ get {
				var ageGroup = AgeGroup.Unknown; 

				// A null Age makes every comparison false, so the result is Unknown. The upper
				// bounds are exclusive: 20 is Adult, 40 MiddleAge, 70 Senior.
				if (Age >= 0 && Age < 20)
					ageGroup = AgeGroup.Youth;
				
				else if (Age >= 20 && Age < 40)
					ageGroup = AgeGroup.Adult;
			    
				else if (Age >= 40 && Age < 70)
					ageGroup = AgeGroup.MiddleAge;
				
				else if (Age != null)
					ageGroup = AgeGroup.Senior;

				return ageGroup;
		} }

		[XmlIgnore]
		public string StarSign
		{ get {
				DateTime dt;
				if (this.Birth.FactDate.StartDate != null)
					dt = (DateTime)Birth.FactDate.StartDate;
				else
					return string.Empty;

				int month = dt.Month;
				int day = dt.Day;
				// Each month is split at the sign's cusp day. A valid date always hits a branch,
				// so the empty string at the end is reached only when there is no birth date.
				switch (month)
				{
					case 1:
						if (day <= 19)
							return Resources.Capricorn;
						else if (day >= 20 && day <= 31)
							return Resources.Aquarius;
						break;

					case 2:
						if (day <= 18)
							return Resources.Aquarius;
						else if (day >= 19 && day <= 29)
							return Resources.Pisces;
						break;

					case 3:
						if (day <= 20)
							return Resources.Pisces;
						else if (day >= 21 && day <= 31)
							return Resources.Aries;
						break;
					case 4:
						if (day <= 19)
							return Resources.Aries;
						else if (day >= 20 && day <= 30)
							return Resources.Taurus;
						break;
					case 5:
						if (day <= 20)
							return Resources.Taurus;
						else if (day >= 21 && day <= 31)
							return Resources.Gemini;
						break;
					case 6:
						if (day <= 20)
							return Resources.Gemini;
						else if (day >= 21 && day <= 30)
							return Resources.Cancer;
						break;
					case 7:
						if (day <= 22)
							return Resources.Cancer;
						else if (day >= 23 && day <= 31)
							return Resources.Leo;
						break;
					case 8:
						if (day <= 22)
							return Resources.Leo;
						else if (day >= 23 && day <= 31)
							return Resources.Virgo;
						break;
					case 9:
						if (day <= 22)
							return Resources.Virgo;
						else if (day >= 23 && day <= 30)
							return Resources.Libra;
						break;
					case 10:
						if (day <= 22)
							return Resources.Libra;
						else if (day >= 23 && day <= 31)
							return Resources.Scorpio;
						break;
					case 11:
						if (day <= 21)
							return Resources.Scorpio;
						else if (day >= 22 && day <= 30)
							return Resources.Sagittarius;
						break;
					case 12:
						if (day <= 21)
							return Resources.Sagittarius;
						else if (day >= 22 && day <= 31)
							return Resources.Capricorn;
						break;
				}
				return string.Empty;
		} }

		[XmlIgnore]
		public string YearOfBirth
		{ get {
				var sd = Birth.FactDate.StartDate;
				// The BC suffix is appended because the stored year is positive.
				return (sd == null) ? Resources.Unknown
					: Birth.FactDate.StartDate.Value.Year.ToString(CultureInfo.CurrentCulture) +
					((Birth.FactDate.IsStartBC) ? (" " + Telvozo.MyFamilyTreeLocalization.Properties.Resources.BC) : string.Empty);
		} }

		[XmlIgnore]
		public string BirthDateAndPlace
		{ get { 
			// Null rather than empty, so views can hide the line when there is no birth date.
			return (Birth.FactDate.StartDate == null) ? null 
				: Resources.Born + " " + Birth.FactDateAndPlace; } }

		[XmlIgnore]
		public string YearOfDeath
		{ get {
				// A living person has no death year, so this shows Unknown even if a death fact
				// has a date.
				if (_isLiving)
				{ return Resources.Unknown; }

				if (Death.FactDate.StartDate != null)
				{
					return Death.FactDate.StartDate.Value.Year.ToString(CultureInfo.CurrentCulture) +
						((Death.FactDate.IsStartBC) ? (" " + Telvozo.MyFamilyTreeLocalization.Properties.Resources.BC) : string.Empty);
				}

				return Resources.Unknown;
		} }

		public bool IsLiving
		{ get { return _isLiving; } 
			set { if (this._isLiving == value) return; _isLiving = value; 
				// Age and IsReadOnlyAndDeceased depend on this flag, so they are announced along
				// with it.
				OnPropertyChanged("IsLiving"); OnPropertyChanged("Age"); OnPropertyChanged("IsReadOnlyAndDeceased"); } } bool _isLiving;

		/// <summary>
		/// This is the age at which this parent first had a child (of any kind). 
		/// </summary>
		[XmlIgnore]
		public int? AgeAtFirstChild
		{ get {
				if (NaturalChildren.Count == 0 || !Birth.FactDate.CanUseInStatistics)
					return null;
			
				// the person's own birth date
				var pBD = Birth.FactDate.StartDate.Value;

				// bucket the children
				var byChild = from person in NaturalChildren
								   where person.Birth.FactDate.CanUseInStatistics
								   group person by person.Birth.FactDate.StartDate.Value into g
								   orderby g.Key
								   select g.Key;
				var firstChildDates = byChild.ToList();
				if (firstChildDates.Count == 0)
					return null;

				var firstChildDate = firstChildDates[0];
				
				// Worked example: a parent born 15 June 1950 whose first child is born 1 March
				// 1975 gives 25, less 1 because June has not come round yet, so 24.
				var year = firstChildDate.Year - pBD.Year;
				if (firstChildDate.Month < pBD.Month || ((firstChildDate.Month == pBD.Month) && firstChildDate.Day < pBD.Day))
					year -= 1;
				// A child dated before the parent's own birth gives a negative age, which is
				// reported as null rather than as a number.
				if (year < 0)
					return null;
				return year;
		} }
		
		/// <summary>
		/// This is the age at which this parent got married for the first time.
		/// </summary>
		[XmlIgnore]
		public int? AgeAtFirstMarriage
		{ get {
				if (Spouses.Count == 0 || !Birth.FactDate.CanUseInStatistics)
					return null;
			
				// the person's own birth date
				var pBD = Birth.FactDate.StartDate.Value;

				// bucket the marriages
				var byMarriage = from fr in SpouseRelationships
								   where fr.Marriage.FactDate.CanUseInStatistics
								   group fr by fr.Marriage.FactDate.StartDate.Value into g
								   orderby g.Key
								   select g.Key;
				var firstMarriageDates = byMarriage.ToList();
				if (firstMarriageDates.Count == 0)
					return null;

				var firstMarriageDate = firstMarriageDates[0];
				var year = firstMarriageDate.Year - pBD.Year;
				if (firstMarriageDate.Month < pBD.Month || ((firstMarriageDate.Month == pBD.Month) && firstMarriageDate.Day < pBD.Day))
					year -= 1;
				if (year < 0)
					return null;
				return year;
		} }

		/// <summary>
		/// This is the age at which this parent got married for the last time.
		/// </summary>
		[XmlIgnore]
		public int? AgeAtLastMarriage
		{ get {
				if (Spouses.Count == 0 || !Birth.FactDate.CanUseInStatistics)
					return null;
			
				// the person's own birth date
				var pBD = Birth.FactDate.StartDate.Value; 

				// bucket the marriages
				var byMarriage = from fr in SpouseRelationships
								   where fr.Marriage.FactDate.CanUseInStatistics
								   group fr by fr.Marriage.FactDate.StartDate.Value into g
								   orderby g.Key descending
								   select g.Key;
				var lastMarriageDates = byMarriage.ToList();
				if (lastMarriageDates.Count == 0)
					return null;
				
				var lastMarriageDate = lastMarriageDates[0];
				var year = lastMarriageDate.Year - pBD.Year;
				if (lastMarriageDate.Month < pBD.Month || ((lastMarriageDate.Month == pBD.Month) && lastMarriageDate.Day < pBD.Day))
					year -= 1;
				if (year < 0)
					return null;
				return year;
		} }

		#region Constructors

		/// <summary>
		/// A living person with a new id, no names and no facts yet; Birth and Death add the
		/// default facts on first read.
		/// </summary>
		public Person()
		{
			_id = Guid.NewGuid().ToString();
			_names = new NameCollection();
			_biology = new Biology();
			_privacy = new Privacy();
			_facts = new FactCollection();
			_ldsFacts = new FactCollection();
			_photos = new PhotoCollection();
			_attachments = new AttachmentCollection();
			_audioVideo = new AudioVideoCollection();
			_relationships = new RelationshipCollection();
			_isLiving = true;
		}

		/// <summary>
		/// A living person whose primary name has the given first names and surname.
		/// </summary>
		public Person(string firstName, string lastName) : this()
		{
			_names.Names.Add(new Name(firstName, lastName, true));
		}

		public Person(string firstName, string lastName, Gender gender) : this(firstName, lastName)
		{
			_biology.Gender = gender;
		}

		#endregion

		#region Standard Data

		public FactCollection Facts { get { return _facts; } set { _facts = value; } } 
			FactCollection _facts;

		public FactCollection LDSFacts { get { return _ldsFacts; } set { _ldsFacts = value; } } 
			FactCollection _ldsFacts;

		/// <summary>
		/// Not persisted in the collection, this is a derived field
		/// obtained from querying the collection.
		/// </summary>
		[XmlIgnore]
		public IndividualFact Birth
		{ get {
			// Reading Birth can change Facts: when no primary BIRT fact exists, AddDefaultFacts is
			// called and the search is repeated. First() throws if the second search still finds
			// nothing. The cast gives null if the fact is not an IndividualFact.
			var defaults = new ObservableCollection<Fact>();
			
			foreach (var fact in Facts)
				if (fact != null && fact.Tag == "BIRT" && fact.IsPrimary)
				{ defaults.Add(fact); break; }

			// if there are no defaults, create one, because 
			// Person.Birth must always have an existing item.
			if (defaults.Count == 0)
			{ Facts.AddDefaultFacts(); }

			// look again now that the default facts exist
			if (defaults.Count == 0)
			{ foreach (var fact in Facts) { if (fact != null) if (fact.Tag == "BIRT" && fact.IsPrimary) { defaults.Add(fact); break; } } }

			return defaults.First() as IndividualFact;
		} set {
			OnPropertyChanged("Birth");
			OnPropertyChanged("Age");
			OnPropertyChanged("YearOfBirth");
			OnPropertyChanged("BirthDateAndPlace");
			OnPropertyChanged("AgeGroup");
			OnPropertyChanged("MultipleBirths");
			OnPropertyChanged("MultipleBirth");
			OnPropertyChanged("IsMultipleBirth");
			} }

		/// <summary>
		/// Not persisted in the collection, this is a derived field
		/// obtained from querying the collection.
		/// </summary>
		[XmlIgnore]
		public IndividualFact Death
		{ get {
			// Same pattern as Birth: a missing primary DEAT fact makes this getter add default
			// facts, so even a read can change Facts.
			var defaults = new ObservableCollection<Fact>();
			
			foreach (var fact in Facts)
				if (fact != null) if (fact.Tag == "DEAT" && fact.IsPrimary)
				{ defaults.Add(fact); break; }

			// if there are no defaults, create one, because 
			// Person.Death must always have an existing item.
			if (defaults.Count == 0)
			{ Facts.AddDefaultFacts(); }

			// look again now that the default facts exist
			if (defaults.Count == 0)
			{ foreach (var fact in Facts) { if (fact != null) if (fact.Tag == "DEAT" && fact.IsPrimary) { defaults.Add(fact); break; } } }

			return defaults.First() as IndividualFact;
		} set {
			OnPropertyChanged("Death");
			OnPropertyChanged("IsLiving");
			OnPropertyChanged("YearOfDeath");
			OnPropertyChanged("Age");
			OnPropertyChanged("AgeGroup");
			} }

		[XmlIgnore] public IEnumerable<Fact> AllFacts
			{ get { return SpouseRelationships.SelectMany(srel => srel.AllFacts, (srel, fact) => fact).Union(Facts).Union(LDSFacts); } }
		
		/// <summary>
		/// Returns the story about this individual.
		/// </summary>
		public Story Story { get { return _story; } 
			set { if (_story == value) return; _story = value; OnPropertyChanged("Story"); OnPropertyChanged("HasStory");
		} } Story _story; 

		/// <summary>
		/// Each read of Photos raises HasPrimaryImage, because the caller may go on to change the
		/// collection.
		/// </summary>
		public PhotoCollection Photos { get { OnPropertyChanged("HasPrimaryImage"); return _photos; } } readonly PhotoCollection _photos;
		/// <summary>
		/// Each read raises HasAttachments for the same reason.
		/// </summary>
		public AttachmentCollection Attachments { get { OnPropertyChanged("HasAttachments"); return _attachments; } } readonly AttachmentCollection _attachments;
		/// <summary>
		/// Each read raises HasAudioVideo for the same reason.
		/// </summary>
		public AudioVideoCollection AudioVideo { get { OnPropertyChanged("HasAudioVideo"); return _audioVideo; } } readonly AudioVideoCollection _audioVideo;

		[XmlIgnore]
		public string PrimaryImage
		{ get {
				if (_photos == null) return string.Empty;
				if (_photos.Count > 0)
				{
					// The first photo marked as avatar wins. With no avatar, this is an empty
					// string and HasPrimaryImage is false.
					var photoEnum = from Photo pp in _photos where pp.IsAvatar == true select pp;

					var enumerator = photoEnum.GetEnumerator();
					while (enumerator.MoveNext())
					{
						// the first avatar photo is the primary image
						return enumerator.Current.FullyQualifiedPath;
					}
				}
				return string.Empty;
		} 
			// Assigning only raises change events. The image always comes from the photo
			// collection.
			set {
			// respond to request for PropertyChanged events
			OnPropertyChanged("PrimaryImage");
			OnPropertyChanged("HasPrimaryImage");
		} }

		#endregion

		#region Relationships

		public RelationshipCollection Relationships { get { return _relationships; } 
			set { if (_relationships == value) return; _relationships = value; } } 
		RelationshipCollection _relationships;

		/// <summary>
		/// Spouse relationships, sorted by marriage date
		/// </summary>
		[XmlIgnore]
		public IEnumerable<SpouseRelationship> SpouseRelationships { get {
			var list = new List<SpouseRelationship>();
			foreach (var relationship in Relationships)
				if (relationship.RelationshipType == RelationshipType.Spouse)
					list.Add((SpouseRelationship)relationship);
			// Relationships with no marriage date sort last, through DateTime.MaxValue.
			return list.OrderBy(item => item.Marriage.FactDate.StartDate ?? DateTime.MaxValue); } }

		/// <summary>
		/// Parent relationships, sorted by birth date of the related person
		/// </summary>
		[XmlIgnore]
		public IEnumerable<ParentRelationship> ParentRelationships
		{ get {
			var list = new List<ParentRelationship>();
			foreach (var relationship in Relationships)
				if (relationship.RelationshipType == RelationshipType.Parent)
					list.Add((ParentRelationship)relationship);
			return list.OrderBy(item => item.RelationTo.Birth.FactDate.StartDate ?? DateTime.MaxValue); 
		} }

		/// <summary>
		/// Child relationships, sorted by birth date of the related person
		/// </summary>
		[XmlIgnore]
		public IEnumerable<ChildRelationship> ChildRelationships
		{ get {
			var list = new List<ChildRelationship>();
			foreach (var relationship in Relationships)
				if (relationship.RelationshipType == RelationshipType.Child)
					list.Add((ChildRelationship)relationship);
			return list.OrderBy(item => item.RelationTo.Birth.FactDate.StartDate ?? DateTime.MaxValue);
		} }

		/// <summary>
		/// Sibling relationships, sorted by birth date of the related person
		/// </summary>
		[XmlIgnore]
		public IEnumerable<SiblingRelationship> SiblingRelationships
		{ get {
			var list = new List<SiblingRelationship>();
			foreach (var relationship in Relationships)
				if (relationship.RelationshipType == RelationshipType.Sibling)
					list.Add((SiblingRelationship)relationship);
			return list.OrderBy(item => item.RelationTo.Birth.FactDate.StartDate ?? DateTime.MaxValue);
		} }

		[XmlIgnore]
		public List<Person> ImmediateRelatives
		{ get {
			var list = new List<Person>();
			foreach (var relationship in Relationships)
				list.Add(relationship.RelationTo);
			return list;
		} }

		[XmlIgnore]
		public List<Person> Spouses
		{ get {
			var list = new List<Person>();
			foreach (var spouseRelationship in SpouseRelationships)
				list.Add(spouseRelationship.RelationTo);
			return list;
		} }
		
		[XmlIgnore]
		public List<Person> CurrentSpouses { get { return GetSpouses(SpouseModifier.Current); } }
		
		[XmlIgnore]
		public List<Person> PreviousSpouses { get { return GetSpouses(SpouseModifier.Former); } }

		private List<Person> GetSpouses(SpouseModifier modifier)
		{
			var list = new List<Person>();
			foreach (var spouseRelationship in SpouseRelationships)
				if (spouseRelationship.SpouseModifier == modifier)
					list.Add(spouseRelationship.RelationTo);
			// Unlike Spouses, this list is ordered by the spouses' own birth dates. Unknown births
			// go last.
			return list.OrderBy(item => item.Birth.FactDate.StartDate ?? DateTime.MaxValue).ToList();
		}

		[XmlIgnore]
		public List<Person> Children
		{ get {
			var list = new List<Person>();
			foreach (var childRelationship in ChildRelationships)
				list.Add(childRelationship.RelationTo);
			return list;
		} }
		
		[XmlIgnore]
		public List<Person> NaturalChildren { get { return GetChildren(ParentChildModifier.Natural); } }
		
		public List<Person> NaturalChildrenWithSpouse(Person spouse)
		{ return NaturalChildren.Where(child => child.NaturalParents.Contains(spouse)).ToList(); }
		
		[XmlIgnore]
		public List<Person> AdoptedChildren { get { return GetChildren(ParentChildModifier.Adopted); } }
		
		[XmlIgnore]
		public List<Person> FosteredChildren { get { return GetChildren(ParentChildModifier.Foster); } }

		[XmlIgnore]
		public List<Person> WitnessChildren { get { return GetChildren(ParentChildModifier.Witness); } }
		
		private List<Person> GetChildren(ParentChildModifier modifier)
		{
			var list = new List<Person>();
			foreach (var childRelationship in ChildRelationships)
				if (childRelationship.ParentChildModifier == modifier)
					list.Add(childRelationship.RelationTo);
			return list;
		}

		[XmlIgnore]
		public List<Person> Parents
		{ get {
			var list = new List<Person>();
			foreach (var parentRelationship in ParentRelationships)
				list.Add(parentRelationship.RelationTo);
			return list;
		} }
		
		[XmlIgnore]
		public List<Person> NaturalParents { get { return GetParents(ParentChildModifier.Natural); } }
		
		[XmlIgnore]
		public List<Person> AdoptiveParents { get { return GetParents(ParentChildModifier.Adopted); } }
		
		[XmlIgnore]
		public List<Person> FosterParents { get { return GetParents(ParentChildModifier.Foster); } }

		[XmlIgnore]
		public List<Person> WitnessParents { get { return GetParents(ParentChildModifier.Witness); } }
		
		private List<Person> GetParents(ParentChildModifier modifier)
		{
			var list = new List<Person>();
			foreach (var parentRelationship in ParentRelationships)
				if (parentRelationship.ParentChildModifier == modifier)
					list.Add(parentRelationship.RelationTo);
			return list.OrderBy(item => item.Birth.FactDate.StartDate ?? DateTime.MaxValue).ToList();
		}

		[XmlIgnore]
		public ParentSet ParentSet
		{ get { if (Parents.Count == 2) { var ps = new ParentSet(Parents[0], Parents[1]);
				return ps; }
				return null;
		} }

		/// <summary>
		/// A parent without a known spouse is paired with a special "dummy spouse".
		/// For number crunching code, use the SpouseRelationships collection / Spouses property
		/// </summary>
		[XmlIgnore]
		public ParentSetCollection PossibleParentSets
		{ get {
			var allPossibleParentSets = new ParentSetCollection();

			// create a dummy spouse 
			var dummyPerson = new Person(Resources.QuestionMark, string.Empty);
			dummyPerson.Id = "DUMMY";

			// pair each parent without spouses with the dummy spouse
			var dummyPairs = Parents.Where(parent => parent.Spouses.Count == 0)
				.Select(parent => new ParentSet(parent, dummyPerson));
			
			foreach (var parentSet in dummyPairs)
			{
				// if the person is already a parent set, don't duplicate
				if (allPossibleParentSets.Contains(parentSet))
					continue;
				
				allPossibleParentSets.Add(parentSet);
			}

			// pair each parent with each of their spouses
			var all = Parents.SelectMany(parent => parent.Spouses.Select(spouse => new ParentSet(parent, spouse)));

			foreach (var parentSet in all)
			{
				if (allPossibleParentSets.Contains(parentSet))
					continue;
				allPossibleParentSets.Add(parentSet);
			}
			
			return allPossibleParentSets; 
		} }

		[XmlIgnore]
		public List<Person> AuntsUncles
		{ get {
			var list = new List<Person>();
			foreach (var parent in NaturalParents)
			{
				list.AddRange(parent.NaturalSiblings);
			}
			return list;
		} }


		[XmlIgnore]
		public List<Person> Siblings
		{ get {
			var list = new List<Person>();
			foreach (var siblingRelationship in SiblingRelationships)
				list.Add(siblingRelationship.RelationTo);
			return list;
		} }
		
		[XmlIgnore]
		public List<Person> NaturalSiblings
		{ get {
			// With no parents recorded, every sibling is treated as natural.
			if (Parents.Count == 0)
				return Siblings;

			var list = new List<Person>();
			foreach (var parent in NaturalParents)
			{ 
				list.AddRange(parent.Children.Where(child => (child != this && Siblings.Contains(child))).Distinct());
			}
			return list.Distinct().ToList();
		} }
		
		[XmlIgnore]
		public List<Person> HalfSiblings
		{ get {
			var list = new List<Person>();
			foreach (var parent in Parents)
			{
				// Witness parents and their witness children are excluded. Anyone already listed
				// as this person's sibling, child or parent is also not counted as a half-sibling.
				if (!WitnessParents.Contains(parent))
					list.AddRange(parent.Children.Where(child => (
						child != this
						&& !parent.WitnessChildren.Contains(child)
						&& !this.Siblings.Contains(child)
						&& !this.Children.Contains(child)
						&& !this.Parents.Contains(child))).Distinct());
			}
			return list;
		} }

		[XmlIgnore]
		public bool IsDeletable { get { return !_privacy.IsReadOnly; } }

		[XmlIgnore] 
		public bool HasChildren { get { return Children.Count >= 1; }
			// Like the other Has setters, the value is ignored. Assigning only refreshes the flag
			// and the list it reads.
			set { OnPropertyChanged("HasChildren"); OnPropertyChanged("Children"); } }
		[XmlIgnore] 
		public bool HasParents { get { return Parents.Count >= 1; }
			set { OnPropertyChanged("HasParents"); 
				// AreParentsMarried is announced only when two or more parents exist.
				if (Parents.Count >= 2) OnPropertyChanged("AreParentsMarried"); OnPropertyChanged("Parents"); } }
		
		[XmlIgnore] 
		public bool IsReadOnlyAndDeceased { get { return (_privacy.IsReadOnly && !_isLiving); }
			set { OnPropertyChanged("IsReadOnlyAndDeceased"); } }

		[XmlIgnore] 
		public bool IsReadOnly { get { return _privacy.IsReadOnly; }
			// Privacy is changed in place, so the Privacy setter never fires. Its dependent
			// notifications are raised here by hand.
			set { _privacy.IsReadOnly = value; OnPropertyChanged("IsReadOnly");
				OnPropertyChanged("IsReadOnlyAndDeceased"); OnPropertyChanged("IsDeletable"); } }

		[XmlIgnore] 
		public bool IsPrivate { get { return _privacy.IsPrivate; }
			// Changes the existing Privacy object in place, like IsReadOnly.
			set { _privacy.IsPrivate = value; OnPropertyChanged("IsPrivate"); OnPropertyChanged("IsReadOnlyAndDeceased"); } }

		[XmlIgnore] 
		public bool HasSiblings { get { return Siblings.Count >= 1; }
			set { OnPropertyChanged("HasSiblings"); OnPropertyChanged("Siblings"); } }
		
		[XmlIgnore] 
		public bool HasSpouse { get { return Spouses.Count >= 1; }
			set { OnPropertyChanged("HasSpouse"); OnPropertyChanged("Spouses"); } }

		[XmlIgnore]
		public bool HasPrimaryImage { get { return string.IsNullOrEmpty(PrimaryImage) ? false : true; } }
		
		[XmlIgnore]
		public bool HasPhoto { get { return _photos.Count > 0; } }

		[XmlIgnore]
		public bool HasAudioVideo { get { return _audioVideo.Count > 0; } }

		[XmlIgnore]
		public bool HasCitations { get { return Facts.HasCitations; } }

		[XmlIgnore]
		public bool HasStory {
			get {
				if (this.Story == null)
					return false;
				
				// a story imported from GEDCOM counts even without a file
				if (!string.IsNullOrWhiteSpace(this.Story.GedcomImportStoryText))
					return true;

				return string.IsNullOrEmpty(this.Story.RelativePath) ? false : true;
		} }

		/// <summary>
		/// Folder of the person's story file, or null when the person has no story file
		/// </summary>
		[XmlIgnore]
		public string FolderPath { get { return this.Story == null || string.IsNullOrEmpty(this.Story.RelativePath) ? null : System.IO.Path.GetDirectoryName(this.Story.AbsolutePath); } }

		/// <summary>
		/// Whether the person's story file is gone from its folder
		/// </summary>
		[XmlIgnore]
		public bool FolderHasBeenDeleted { get { return !System.IO.File.Exists(this.Story.AbsolutePath); } }

		/// <summary>
		/// Full path of the person's story file, as the stories folder lists it
		/// </summary>
		[XmlIgnore]
		public string RelativeStoryLocation { get { return this.Story.AbsolutePath; } }

		/// <summary>
		/// Age as text for the family data grid, empty when no age can be worked out
		/// </summary>
		[XmlIgnore]
		public string AgeDisplayString { get { return Age.HasValue ? Age.Value.ToString(CultureInfo.CurrentCulture) : string.Empty; } }

		/// <summary>
		/// Key of the brush the person is drawn with: MaleBrush or FemaleBrush by gender
		/// </summary>
		[XmlIgnore]
		public string DisplayColor { get { return _biology.Gender == Gender.Female ? "FemaleBrush" : "MaleBrush"; } }

		/// <summary>
		/// Number of ancestor generations above the person; 0 for the head of a family line
		/// </summary>
		[XmlIgnore]
		public int FamilyHeadLevel
		{ get {
				int level = 0;
				var seen = new HashSet<Person> { this };
				// Each person is counted once, so a loop in the ancestry ends the climb.
				var generation = Parents.Where(seen.Add).ToList();
				while (generation.Count > 0)
				{
					level++;
					generation = generation.SelectMany(parent => parent.Parents).Where(seen.Add).ToList();
				}
				return level;
		} }

		/// <summary>
		/// The id in lower case, so grid sorting and filtering ignore its case
		/// </summary>
		[XmlIgnore]
		public string IdentificationLowercase { get { return _id == null ? string.Empty : _id.ToLowerInvariant(); } }

		/// <summary>
		/// The titles (name prefixes) of all the person's names, comma separated
		/// </summary>
		[XmlIgnore]
		public string TitlesDisplayString { get { return string.Join(", ", _names.Names.Select(name => name.Prefix).Where(title => !string.IsNullOrEmpty(title)).Distinct()); } }

		/// <summary>
		/// The photos the person is tagged in, comma separated
		/// </summary>
		[XmlIgnore]
		public string TagsDisplayString { get { return string.Join(", ", _photos.Select(photo => photo.FileName).Distinct()); } }

		[XmlIgnore]
		public bool HasAttachments { get { return _attachments.Count > 0; } }

		[XmlIgnore] public string ParentsRelationshipText
		{ get { return GetRelationshipText(NaturalParents, (Biology.Gender == Gender.Male)
			?Resources.Son:Resources.Daughter); } }

		[XmlIgnore] public string SiblingsRelationshipText
		{ get { return GetRelationshipText(Siblings, (Biology.Gender == Gender.Male)
				? Resources.Brother : Resources.Sister); } }

		[XmlIgnore] public string SpousesRelationshipText
		{ get { 
				var relationshipText = GetRelationshipText(CurrentSpouses, (Biology.Gender == Gender.Male)
					? Resources.Husband:Resources.Wife);
				var previousText = GetRelationshipText(PreviousSpouses, 
					((Biology.Gender == Gender.Male) ? Resources.Husband : Resources.Wife).ToLower(LocalizationManager.CurrentUICulture));
				// Current and former spouses are combined in the Child_Marriages format. Only
				// former spouses use Child_Marriage. With neither, this returns null, not an empty
				// string.
				if (string.IsNullOrWhiteSpace(relationshipText) == false)
					if (string.IsNullOrWhiteSpace(previousText) == false)
						return string.Format(LocalizationManager.CurrentUICulture,
							Resources.Child_Marriages, relationshipText, Resources.Former, previousText);
				if (string.IsNullOrWhiteSpace(relationshipText) == false) return relationshipText;
				if (string.IsNullOrWhiteSpace(previousText) == false)
					return string.Format(LocalizationManager.CurrentUICulture,
							Resources.Child_Marriage, Resources.Former, previousText);
				else return null;
		} }

		[XmlIgnore] public string ChildrenRelationshipText
		{ get { return GetRelationshipText(Children, (Biology.Gender == Gender.Male)
			? Resources.Father : Resources.Mother); } }

		/// <summary>
		/// Builds the text naming the given people and their relationship to this person.
		/// </summary>
		/// <param name="people">Persons.</param>
		/// <param name="relationship">Relationship.</param>
		/// <returns>Relationship text.</returns>
		private static string GetRelationshipText(IList<Person> people, string relationship)
		{
			if (people == null) return string.Empty; // defensive coding
			var ab = new StringBuilder();

			if (people.Count > 0)
			{
				// Names are joined as "A", "A, and B" or "A, B, and C". An empty list leaves the
				// builder empty, and an empty string is returned.
				ab.Append(people[0].PrimaryName.FullName);
				if (people.Count == 2)
				{
					ab.Append(", "); ab.Append(Resources.And); ab.Append(" "); ab.Append(people[1].PrimaryName.FullName);
				}
				else
				{
					for (int i = 1; i < people.Count; i++)
					{
						// i is the last index 
						if (i == people.Count - 1)
						{
							ab.Append(", "); ab.Append(Resources.And); ab.Append(" ");
						    ab.Append(people[i].PrimaryName.FullName);
						}
						else
						{
							ab.Append(", ");
						    ab.Append(people[i].PrimaryName.FullName);
						}
					}
				}
			}
			
			if (ab.Length != 0)
			{
				// Spanish puts the names before the relationship word. Other languages read as
				// relationship, "of", then the names.
				if (LocalizationManager.CurrentUICulture.TwoLetterISOLanguageName == "es")
				{
					// NOTE: this format isn't in localization - all cultures must check and fix construction
					return string.Format(CultureInfo.CurrentCulture, "{0} {1}", ab, relationship);
				}
				else
				{
					// NOTE: this format isn't in localization - all cultures must check and fix construction
					return string.Format(CultureInfo.CurrentCulture, "{0} {1} {2}", 
                        relationship, Resources.Of.ToLower(System.Globalization.CultureInfo.CurrentCulture), ab);
				}
			}
			
			// return the blank string
			return ab.ToString();
		}

		#endregion
		
		#region Standard Method Overrides
	
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Equals(Person other)
		{
			if (Object.ReferenceEquals(other, null))
				return false;
			if (Object.ReferenceEquals(this, other))
				return true;
			// Identity is the Id alone. Two objects with the same Id are equal even if every other
			// field differs.
			return this.Id == other.Id;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHashCode()
		{
			// Id must be set before a Person is hashed. A null Id throws here, and changing Id
			// while the person sits in a hash set loses it.
			int hashId = Id.GetHashCode();
			return hashId;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool CheckFullNamesRelationships(Person x, Person y)
		{
			// same name and sex, with matching siblings and parents
			if (x.PrimaryName.FullName == y.PrimaryName.FullName
				&& y.Biology.Gender == x.Biology.Gender
				&& x.Siblings.Count > 0 && y.Siblings.Count > 0
				&& x.Siblings.Count == y.Siblings.Count
				&& ComparisonHelper.CompareStrings(y.SiblingsRelationshipText, x.SiblingsRelationshipText)
				&& ComparisonHelper.CompareStrings(y.ParentsRelationshipText, x.ParentsRelationshipText))
				return true;

			// same name and sex, no siblings on either side, with matching parents
			if (x.PrimaryName.FullName == y.PrimaryName.FullName
				&& y.Biology.Gender == x.Biology.Gender
				&& x.Siblings.Count == 0 && y.Siblings.Count == 0
				&& ComparisonHelper.CompareStrings(y.ParentsRelationshipText, x.ParentsRelationshipText))
				return true;

			// same name and sex, with matching spouses
			if (x.PrimaryName.FullName == y.PrimaryName.FullName
				&& y.Biology.Gender == x.Biology.Gender
				&& x.Spouses.Count > 0 && y.Spouses.Count > 0
				&& x.Spouses.Count == y.Spouses.Count
				&& ComparisonHelper.CompareStrings(y.SpousesRelationshipText, x.SpousesRelationshipText))
				return true;

			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool CheckRelationshipsSurnamesBirths(Person x, Person y)
		{
			// same surname and sex, and both birth dates known
			var sameSurnameSexAndBirths = x.PrimaryName.Surname == y.PrimaryName.Surname
				&& x.Birth.FactDate.StartDate > DateTime.MinValue
				&& y.Birth.FactDate.StartDate > DateTime.MinValue
				&& y.Biology.Gender == x.Biology.Gender;

			if (!sameSurnameSexAndBirths)
				return false;

			// Siblings and Parents
			if (x.Siblings.Count > 0 && y.Siblings.Count > 0
				&& x.Siblings.Count == y.Siblings.Count
				&& ComparisonHelper.CompareStrings(y.SiblingsRelationshipText, x.SiblingsRelationshipText)
				&& ComparisonHelper.CompareStrings(y.ParentsRelationshipText, x.ParentsRelationshipText))
				return true;

			// no Siblings, Parents
			if (x.Siblings.Count == 0 && y.Siblings.Count == 0
				&& ComparisonHelper.CompareStrings(y.ParentsRelationshipText, x.ParentsRelationshipText))
				return true;

			// Spouses
			if (x.Spouses.Count > 0 && y.Spouses.Count > 0
				&& x.Spouses.Count == y.Spouses.Count
				&& ComparisonHelper.CompareStrings(y.SpousesRelationshipText, x.SpousesRelationshipText))
				return true;

			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool CheckRelationshipsSurnamesDeaths(Person x, Person y)
		{
			// same surname and sex, and both death dates known
			var sameSurnameSexAndDeaths = x.PrimaryName.Surname == y.PrimaryName.Surname
				&& x.Death.FactDate.StartDate > DateTime.MinValue
				&& y.Death.FactDate.StartDate > DateTime.MinValue
				&& y.Biology.Gender == x.Biology.Gender;

			if (!sameSurnameSexAndDeaths)
				return false;

			// Siblings and Parents
			if (x.Siblings.Count > 0 && y.Siblings.Count > 0
				&& x.Siblings.Count == y.Siblings.Count
				&& ComparisonHelper.CompareStrings(y.SiblingsRelationshipText, x.SiblingsRelationshipText)
				&& ComparisonHelper.CompareStrings(y.ParentsRelationshipText, x.ParentsRelationshipText))
				return true;

			// no Siblings, Parents
			if (x.Siblings.Count == 0 && y.Siblings.Count == 0
				&& ComparisonHelper.CompareStrings(y.ParentsRelationshipText, x.ParentsRelationshipText))
				return true;

			// Spouses
			if (x.Spouses.Count > 0 && y.Spouses.Count > 0
				&& x.Spouses.Count == y.Spouses.Count
				&& ComparisonHelper.CompareStrings(y.SpousesRelationshipText, x.SpousesRelationshipText))
				return true;

			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool CheckIdNameEquality(Person x, Person y)
		{
			// same name, and nothing else is known about either person
			if (x.PrimaryName.FullName == y.PrimaryName.FullName
				&& x.Relationships.Count == 0 && y.Relationships.Count == 0
				&& x.Birth.FactDate.StartDate == null && y.Birth.FactDate.StartDate == null
				&& x.Death.FactDate.StartDate == null && y.Death.FactDate.StartDate == null)
				return true;

			// otherwise do a strong check on the extended names, 
			// including properties like "circa" etc., and the dates
			if (x.PrimaryName.ExtendedFullName == y.PrimaryName.ExtendedFullName)
			{ if (ComparisonHelper.CompareBirthDeathDates(x, y)) return true; }
			
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool CheckNameBirthDeath(Person x, Person y)
		{
			if (x.PrimaryName.FullName == y.PrimaryName.FullName)
			{ if (ComparisonHelper.CompareBirthDeathDates(x, y)) return true; }

			// Tried second, so a match is still found when the full names differ only in parts
			// that FirstLast drops.
			if (x.PrimaryName.FirstLast == y.PrimaryName.FirstLast)
			{ if (ComparisonHelper.CompareBirthDeathDates(x, y)) return true; }

			return false;
		}

		#endregion

		#region Utility Methods

		/// <summary>
		/// Get the relationship between this person and the relative given
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SpouseRelationship GetSpouseRelationship(Person spouse)
		{
			return SpouseRelationships.FirstOrDefault(
				spouseRelationship => spouseRelationship.RelationTo.Equals(spouse));
		}

		[MethodImpl(MethodImplOptions.NoInlining)] 
		public ChildRelationship GetParentChildRelationship(Person child)
		{
			return ChildRelationships.FirstOrDefault(
				childRelationship => childRelationship.RelationTo.Equals(child));
		}

		[MethodImpl(MethodImplOptions.NoInlining)] 
		public ParentSetCollection MakeParentSets()
		{ 
			var parentSets = new ParentSetCollection();
			// The Where is evaluated lazily inside the foreach, so Contains sees the sets already
			// added, and a spouse listed twice yields one set.
			foreach (var parentSet in Spouses.Select(spouse => new ParentSet(this, spouse))
				.Where(parentSet => !parentSets.Contains(parentSet))) { parentSets.Add(parentSet); }
			return parentSets; 
		}

		[MethodImpl(MethodImplOptions.NoInlining)] 
		public void DeleteStory() { if (this.Story != null) {
			// Assigning null already raises HasStory. It is raised again so the event also fires
			// when there was no story.
			this.Story.Delete(); this.Story = null; } OnPropertyChanged("HasStory"); }

		#endregion

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string ToString() { return PrimaryName.FullName; }
	}
}
