/*
 * Holds a person's biological traits as an XML-serializable model that raises change notifications
 * for bound views. Each stored setter does nothing when the value is unchanged; otherwise it
 * notifies its own name and then the computed property that reads it. CategoryText follows Gender,
 * EyeColorSummary follows both eye colors, and HasBiology follows hair, blood group, both
 * haplogroups and the note. The computed members are marked XmlIgnore, so only the stored traits
 * are written to XML, and Equals compares those traits field by field.
 */
using Telvozo.MyFamilyTreeLocalization.Properties;
using System;
using System.Globalization;
using System.Xml.Serialization;

namespace Telvozo.MyFamilyTree
{
	[Serializable]
	public sealed class Biology : NotifyPropertyChangedBase, IEquatable<Biology>
	{
		private Gender _gender;
		private EyeColor _leftEyeColor;
		private EyeColor _rightEyeColor;
		private BloodGroup _bloodGroup;
		private HairColor _hairColor;
		private HaplogroupY _haplogroupY;
		private HaplogroupM _haplogroupM;
		private string _note;

		public Gender Gender
		{
			get => _gender;
			set
			{ if (_gender != value) { _gender = value; OnPropertyChanged(nameof(Gender)); OnPropertyChanged(nameof(CategoryText)); } }
		}

		public EyeColor LeftEyeColor
		{
			get => _leftEyeColor;
			set
			{ if (_leftEyeColor != value) { _leftEyeColor = value; OnPropertyChanged(nameof(LeftEyeColor)); OnPropertyChanged(nameof(EyeColorSummary)); } }
		}

		public EyeColor RightEyeColor
		{
			get => _rightEyeColor;
			set
			{ if (_rightEyeColor != value) { _rightEyeColor = value; OnPropertyChanged(nameof(RightEyeColor)); OnPropertyChanged(nameof(EyeColorSummary)); } }
		}

		/// <summary>
		/// Recomputed on every read, so it stays current only because both eye color setters raise
		/// its notification.
		/// </summary>
		[XmlIgnore]
		public string EyeColorSummary => string.Format("{0}: {1}; {2}: {3}", Resources.PersonDetails_Left, _leftEyeColor.LocalizedValue(), Resources.PersonDetails_Right, _rightEyeColor.LocalizedValue());

		public HairColor HairColor
		{
			get => _hairColor;
			set
			{ if (_hairColor != value) { _hairColor = value; OnPropertyChanged(nameof(HairColor)); OnPropertyChanged(nameof(HasBiology)); } }
		}

		public BloodGroup BloodGroup
		{
			get => _bloodGroup;
			set
			{ if (_bloodGroup != value) { _bloodGroup = value; OnPropertyChanged(nameof(BloodGroup)); OnPropertyChanged(nameof(HasBiology)); } }
		}

		public HaplogroupY HaplogroupY
		{
			get => _haplogroupY;
			set
			{ if (_haplogroupY != value) { _haplogroupY = value; OnPropertyChanged(nameof(HaplogroupY)); OnPropertyChanged(nameof(HasBiology)); } }
		}

		public HaplogroupM HaplogroupM
		{
			get => _haplogroupM;
			set
			{ if (_haplogroupM != value) { _haplogroupM = value; OnPropertyChanged(nameof(HaplogroupM)); OnPropertyChanged(nameof(HasBiology)); } }
		}

		public string Note
		{
			get => _note;
			set
			{ if (_note != value) { _note = value; OnPropertyChanged(nameof(Note)); OnPropertyChanged(nameof(HasBiology)); } }
		}

		/// <summary>
		/// The gender as localized text, the category the person is listed under
		/// </summary>
		[XmlIgnore]
		public string CategoryText => _gender.LocalizedValue();

		/// <summary>
		/// Whether editors offer the gender for change; a view that must keep it fixed clears it.
		/// </summary>
		[XmlIgnore]
		public bool CanChangeGender
		{
			get => _canChangeGender;
			set
			{ if (_canChangeGender != value) { _canChangeGender = value; OnPropertyChanged(nameof(CanChangeGender)); } }
		}
		/// <summary>
		/// Starts true, so gender is editable unless a view clears it; being XmlIgnore, the flag is
		/// never read back from XML.
		/// </summary>
		private bool _canChangeGender = true;

		/// <summary>
		/// True once any trait other than gender leaves Unknown or the note holds non-whitespace
		/// text; a note of only spaces still counts as no biology.
		/// </summary>
		[XmlIgnore]
		public bool HasBiology => HaplogroupM != HaplogroupM.Unknown || LeftEyeColor != EyeColor.Unknown || RightEyeColor != EyeColor.Unknown || HairColor != HairColor.Unknown || HaplogroupY != HaplogroupY.Unknown || BloodGroup != BloodGroup.Unknown || !string.IsNullOrWhiteSpace(Note);

		/// <summary>
		/// Six label and value pairs fill placeholders 0 to 11 in order, with EyeColorSummary
		/// nested as the eye value; a null Note formats as empty text.
		/// </summary>
		[XmlIgnore]
		public string TextSummary => string.Format(CultureInfo.CurrentCulture, "{0}: {1}; {2}: {3}; {4}: {5}; {6}: {7}; {8}: {9}; {10}: {11}",

			Resources.PersonDetails_EyeColor, EyeColorSummary,
			Resources.PersonDetails_HairColor, HairColor.LocalizedValue(),
			Resources.PersonDetails_BloodGroup, BloodGroup.LocalizedValue(),
			Resources.PersonDetails_HaplogroupY, HaplogroupY.LocalizedValue(),
			Resources.PersonDetails_HaplogroupM, HaplogroupM.LocalizedValue(),
			Resources.PersonDetails_Note, Note);

		/// <summary>
		/// Compares the eye colors, gender, hair, blood group and both haplogroups as enum values,
		/// then the note with ordinal string equality, stopping at the first difference;
		/// CanChangeGender is not compared, so two records that differ only in that flag are equal.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool Equals(Biology other)
		{
			if (_leftEyeColor != other.LeftEyeColor) return false;
			if (_rightEyeColor != other.RightEyeColor) return false;
			if (_gender != other.Gender) return false;
			if (_hairColor != other.HairColor) return false;
			if (_bloodGroup != other.BloodGroup) return false;
			if (_haplogroupY != other.HaplogroupY) return false;
			if (_haplogroupM != other.HaplogroupM) return false;
			return _note == other.Note;
		}
	}
}
