/*
 * Holds one name record (given names, surname and their affixes, nickname, note and citations) and
 * builds display strings from it for data binding and XML storage. Each stored field has a
 * property whose setter raises change notifications only when the value differs, and also
 * announces the computed properties derived from that field, so bound views refresh them too. The
 * computed strings (FullName, FirstLast, SingleFirstLast, ExtendedFullName and the Soundex codes)
 * are rebuilt on every read from the current fields and from the application settings for surname
 * capitalization and name order, and they are excluded from XML. Two instances count as equal when
 * their Id strings match.
 */
namespace Telvozo.MyFamilyTree
{
    using System;

    [Serializable]
    public sealed class Name : NotifyPropertyChangedBase, IEquatable<Name>
    {
        /// <summary>
        /// Identity key: a new GUID string for each instance, compared by Equals and written as an
        /// XML attribute. Deserializing replaces it through the Id setter.
        /// </summary>
        private string _id;
        private string _prefix;
        private string _names;
        private string _surnamePrefix;
        private string _surname;
        private string _suffix;
        private string _nickname;
        private string _givenName;
        private Citation _citation;
        private CitationCollection _citations;
        private string _note;
        private bool _isPrimiary;

        /// <summary>
        /// XmlSerializer needs this parameterless constructor to create instances. Every instance
        /// starts with a fresh GUID Id and a new CitationCollection, so Citations is non-null until
        /// a caller assigns another value.
        /// </summary>
        public Name()
        {
            _id = Guid.NewGuid().ToString();
            _citations = new CitationCollection();
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the Id and the citation collection
        /// exist before the names and primary flag are stored. Fields are written directly here, so
        /// construction raises no change notifications.
        /// </summary>
        public Name(string names, string surname, bool isPrimary) : this()
        {
            _names = names;
            _surname = surname;
            _isPrimiary = isPrimary;
        }

        /// <summary>
        /// Compares identity only: two instances with different name text but the same Id are
        /// equal, and identical text under different Ids is not.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool Equals(Name other) => Id == other.Id;

        [System.Xml.Serialization.XmlAttribute]
        public string Id
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get => _id;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
			    if (_id != value)
			    {
				    _id = value;
				    OnPropertyChanged("IndexNumber");
			    }
            }
        }

        public string Prefix
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get => _prefix;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                if (_prefix != value)
                {
                    _prefix = value;
                    OnPropertyChanged(nameof(Prefix));
                    OnPropertyChanged(nameof(FullName));
                }
            }
        }

        public string Names
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get => _names;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // FirstName, FullName, SingleFirstName and the other properties listed here are
                // derived from Names, so each is announced after the field is updated. Listeners
                // therefore read the new value.
                if (_names != value)
                {
                    _names = value;
                    OnPropertyChanged(nameof(Names));
                    OnPropertyChanged(nameof(FirstName));
                    OnPropertyChanged(nameof(FullName));
                    OnPropertyChanged(nameof(FirstNameSoundexCode));
                    OnPropertyChanged(nameof(SingleFirstName));
                    OnPropertyChanged(nameof(SingleFirstLast));
                }
            }
        }

        public string SurnamePrefix
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get => _surnamePrefix;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                if (_surnamePrefix != value)
                {
                    _surnamePrefix = value;
                    OnPropertyChanged(nameof(SurnamePrefix));
                    OnPropertyChanged(nameof(FullName));
                }
            }
        }

        public string Surname
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get => _surname;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // Surname drives the surname Soundex code and the display strings listed here, so
                // those are announced along with Surname itself.
                if (_surname != value)
                {
                    _surname = value;
                    OnPropertyChanged(nameof(Surname));
                    OnPropertyChanged(nameof(SoundexCode));
                    OnPropertyChanged(nameof(FullName));
                    OnPropertyChanged(nameof(ExtendedFullName));
                    OnPropertyChanged(nameof(FirstLast));
                }
            }
        }

        /// <summary>
        /// Both codes are computed by Soundex.GenerateSoundex on each read and are never stored.
        /// FirstNameSoundexCode works from FirstName, which may be the leading three words of
        /// Names, not from the whole Names string.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string SoundexCode => Soundex.GenerateSoundex(_surname);
        [System.Xml.Serialization.XmlIgnore]
        public string FirstNameSoundexCode => Soundex.GenerateSoundex(FirstName);

        public string Suffix
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get => _suffix;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                if (_suffix != value)
                {
                    _suffix = value;
                    OnPropertyChanged(nameof(Suffix));
                    OnPropertyChanged(nameof(FullName));
                }
            }
        }

        public string Nickname
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get => _nickname;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                if (_nickname != value)
                {
                    _nickname = value;
                    OnPropertyChanged(nameof(Nickname));
                }
            }
        }

        public string GivenName
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get => _givenName;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                if (_givenName != value)
                {
                    _givenName = value;
                    OnPropertyChanged(nameof(GivenName));
                }
            }
        }

        public string Note
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get => _note;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                if (_note != value)
                {
                    _note = value;
                    OnPropertyChanged(nameof(Note));
                }
            }
        }

        public Citation Citation
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get => null;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                if ((object)_citation != (object)value)
                {
                    _citation = value;
                }
            }
        }

        /// <summary>
        /// Returns whatever was last assigned through the Citation setter. It is excluded from XML
        /// output.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Citation DepreciatedCitation => _citation;

        /// <summary>
        /// Serialized under the element name NameCitationCollection rather than the property name.
        /// </summary>
        [System.Xml.Serialization.XmlElement("NameCitationCollection")]
        public CitationCollection Citations
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get => _citations;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // Compares references, so assigning a different collection instance raises the
                // notification even if it holds the same citations. Changes made inside the
                // collection raise nothing here.
                if ((object)_citations != (object)value)
                {
                    _citations = value;
                    OnPropertyChanged(nameof(Citations));
                }
            }
        }

        public bool IsPrimary
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get => _isPrimiary;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                if (_isPrimiary != value)
                {
                    _isPrimiary = value;
                    OnPropertyChanged(nameof(IsPrimary));
                }
            }
        }

		/// <summary>
		/// Splits Names on white space and returns either the first word, or the first three words
		/// when there are at least three and the second is at most two characters long. For
		/// example, "Anna M Louise Rose" gives "Anna M Louise", while "John Paul Jones" gives
		/// "John".
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
        public string FirstName
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Null or empty Names returns early, so Split is never called on null.
                if (string.IsNullOrEmpty(_names))
                {
                    return string.Empty;
                }
                // An empty separator array makes Split break on white-space characters.
                // Consecutive spaces produce empty entries, and those count toward the three-word
                // test.
                var result = _names.Split(new char[0]);
                return result.Length >= 3 && result[1].Length <= 2 ? string.Format("{0} {1} {2}", result[0], result[1], result[2]) : result[0];
            }
        }

		/// <summary>
		/// The first white-space separated word of Names, without FirstName's three-word rule. Null
		/// or empty Names gives an empty string.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public string SingleFirstName => string.IsNullOrEmpty(_names) ? string.Empty : _names.Split(new char[0])[0].Trim();

		/// <summary>
		/// Like FullName, but it also includes the prefix, surname prefix and suffix. Each
		/// non-empty part is built with its own trailing separator (a space, or ", " for the
		/// suffix), so an empty part contributes nothing, and the NameDisplayOption setting chooses
		/// the layout.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
        public string ExtendedFullName
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                var result = string.Empty;

                var lastName = string.IsNullOrEmpty(Surname) ? string.Empty : string.Concat(Surname, " ");
                var suffix = string.IsNullOrEmpty(Suffix) ? string.Empty : string.Concat(Suffix, ", ");

                // With CapitalizeSurnames on, the suffix is upper-cased as well as the surname,
                // following the current culture's casing rules.
                if (Properties.Settings.Default.CapitalizeSurnames)
				{
                    suffix = suffix.ToUpper(System.Globalization.CultureInfo.CurrentCulture);
                }


                var firstName = string.IsNullOrEmpty(Names) ? string.Empty : string.Concat(Names, " ");
                var preFix = string.IsNullOrEmpty(Prefix) ? string.Empty : string.Concat(Prefix, " ");
                var surNamePre = string.IsNullOrEmpty(SurnamePrefix) ? string.Empty : string.Concat(SurnamePrefix, " ");
                if (Properties.Settings.Default.CapitalizeSurnames)
                {
                    lastName = lastName.ToUpper(System.Globalization.CultureInfo.CurrentCulture);
                }

                switch (Properties.Settings.Default.NameDisplayOption)
                {
                    // The order here is prefix, given names, surname prefix, surname, suffix.
                    case NameDisplayOption.FirstLast:
                        result = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}{1}{2} {3} {4}", preFix, firstName, surNamePre, lastName, suffix);
                        break;
                    // Example: Prefix "Dr", Names "John", Surname "Smith", Suffix "Jr",
                    // capitalization off. The surname part "Smith Jr, " is cut back to "Smith Jr",
                    // then the comma resource, a space and "Dr John " follow, and the final Trim
                    // drops the last space. The comma is added only when both the surname side and
                    // the given-name side have text.
                    case NameDisplayOption.LastCommaFirst:
                        // The surname part comes first and the comma follows it, before the
                        // prefix and given names. Every part already ends in its own trailing
                        // space or ", ", so the surname part has those removed before the comma;
                        // only the ends of the result are trimmed.
                        result = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}{1} {2}{3}", string.Concat(surNamePre, lastName, suffix).TrimEnd(' ', ','), !string.IsNullOrEmpty(lastName + surNamePre + suffix) && !string.IsNullOrEmpty(firstName + preFix) ? Localization.Resources.COMMA : string.Empty, preFix, firstName);
                        break;
                    case NameDisplayOption.LastFirst:
                        // The surname part comes first, as in LastCommaFirst but with no comma.
                        result = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} {1}{2}", string.Concat(surNamePre, lastName, suffix).TrimEnd(' ', ','), preFix, firstName);
                        break;
                }

                // Trim removes separators left at either end. A NameDisplayOption value that
                // matches no case here returns an empty string.
                return result.Trim();
            }
        }

        /// <summary>
        /// The name as lists show it: the full name in the chosen display order.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string DisplayName => FullName;

        /// <summary>
        /// Combines the whole Names string with the surname only, ordered by the NameDisplayOption
        /// setting, and upper-cases the surname when CapitalizeSurnames is on. The prefix, surname
        /// prefix and suffix are left out.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string FullName
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
                var result = string.Empty;
                var firstName = string.IsNullOrEmpty(Names) ? string.Empty : Names;
                var lastName = string.IsNullOrEmpty(Surname) ? string.Empty : Surname;
                if (Properties.Settings.Default.CapitalizeSurnames)
                {
                    lastName = lastName.ToUpper(System.Globalization.CultureInfo.CurrentCulture);
                }
                switch (Properties.Settings.Default.NameDisplayOption)
				{
					case NameDisplayOption.FirstLast:
						result = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} {1}", firstName, lastName);
						break;
					case NameDisplayOption.LastFirst:
						result = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} {1}", lastName, firstName);
						break;
					case NameDisplayOption.LastCommaFirst:
						// The comma appears only when both parts are present. With Surname "Smith"
						// and no Names, the format gives "Smith " and Trim leaves "Smith".
						result = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}{1} {2}", lastName, (!string.IsNullOrEmpty(lastName) && !string.IsNullOrEmpty(firstName)) ? Localization.Resources.COMMA : string.Empty, firstName);
						break;
				}

				return result.Trim();
			}
		}

        /// <summary>
        /// Same layout as FullName but built from FirstName. With Names "Anna M Louise Rose",
        /// Surname "Lee" and first-last order, this gives "Anna M Louise Lee", where FullName gives
        /// "Anna M Louise Rose Lee".
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string FirstLast
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                var result = string.Empty;
                var firstName = string.IsNullOrEmpty(FirstName) ? string.Empty : FirstName;
                var lastName = string.IsNullOrEmpty(Surname) ? string.Empty : Surname;
                if (Properties.Settings.Default.CapitalizeSurnames)
				{
                    lastName = lastName.ToUpper(System.Globalization.CultureInfo.CurrentCulture);
                }
                switch (Properties.Settings.Default.NameDisplayOption)
                {
                    case NameDisplayOption.LastFirst:
                        result = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} {1}", lastName, firstName);
                        break;
                    case NameDisplayOption.LastCommaFirst:
                        result = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}{1} {2}", lastName, !string.IsNullOrEmpty(lastName) && !string.IsNullOrEmpty(firstName) ? Localization.Resources.COMMA : string.Empty, firstName);
                        break;
                    case NameDisplayOption.FirstLast:
                        result = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} {1}", firstName, lastName);
                        break;
                }

                return result.Trim();
            }
        }

        /// <summary>
        /// Same layout again but with SingleFirstName, so the example above gives "Anna Lee".
        /// Settings are read on each call, so the result follows the current order and
        /// capitalization options.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string SingleFirstLast
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                var result = String.Empty;
                var firstName = string.IsNullOrEmpty(SingleFirstName) ? string.Empty : SingleFirstName;
                var lastName = string.IsNullOrEmpty(Surname) ? string.Empty : Surname;
                if (Properties.Settings.Default.CapitalizeSurnames)
                {
                    lastName = lastName.ToUpper(System.Globalization.CultureInfo.CurrentCulture);
                }
                // As in the other display properties, an option value with no case leaves result
                // empty.
                switch (Properties.Settings.Default.NameDisplayOption)
                {
                    case NameDisplayOption.LastFirst:
                        result = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} {1}", lastName, firstName);
						break;
					case NameDisplayOption.LastCommaFirst:
						result = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}{1} {2}", lastName, !string.IsNullOrEmpty(lastName) && !string.IsNullOrEmpty(firstName) ? Localization.Resources.COMMA : string.Empty, firstName);
                        break;
					case NameDisplayOption.FirstLast:
						result = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} {1}", firstName, lastName);
						break;
				}
				return result.Trim();
			}
		}
	}
}
