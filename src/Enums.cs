namespace Telvozo.MyFamilyTree
{
	/// <summary>Gender of a person.</summary>
	public enum Gender { Male, Female }

	/// <summary>Kind of link a relationship stands for, seen from the person who holds it.</summary>
	public enum RelationshipType { Child, Parent, Sibling, Spouse }

	/// <summary>How a child is related to a parent.</summary>
	public enum ParentChildModifier { Natural, Adopted, Foster, Witness }

	/// <summary>Whether a spouse relationship still stands.</summary>
	public enum SpouseModifier { Current, Former }

	/// <summary>Qualifier of a single date.</summary>
	public enum SingleDateDescriptor { None, About, After, Before, Calculated, Estimated, Interpreted }

	/// <summary>First word of a date range; Between pairs with And, From with To.</summary>
	public enum StartDateDescriptor { Between, From }

	/// <summary>Second word of a date range.</summary>
	public enum EndDateDescriptor { And, To }

	/// <summary>Calendar a date was given in.</summary>
	public enum CalendarDescriptor { GregorianCalendar, JulianCalendar, HebrewCalendar, FrenchRepublicanCalendar }

	/// <summary>Quality of a citation.</summary>
	public enum Quality { Blank, Weak, Satisfactory, Good, Excellent }

	/// <summary>Medium of a source.</summary>
	public enum SourceMediaType { Blank, photo, audio, video }

	public enum EyeColor { Unknown, Amber, Blue, Brown, Gray, Green, Hazel }

	public enum HairColor { Unknown, Black, Brown, Auburn, Red, Blond, Gray, White }

	public enum BloodGroup { Unknown, APositive, ANegative, BPositive, BNegative, ABPositive, ABNegative, OPositive, ONegative }

	public enum HaplogroupY { Unknown, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T }

	public enum HaplogroupM { Unknown, L0, L1, L2, L3, M, N, R, A, B, C, D, E, F, G, H, I, J, K, T, U, V, W, X, Y, Z }

	/// <summary>Whether a person's details may be shown; see Privacy.GetVisibilityStatus.</summary>
	public enum VisibilityType { Visible, Confidential }

	/// <summary>Age bands used by the statistics; see Person.AgeGroup.</summary>
	public enum AgeGroup { Youth, Adult, MiddleAge, Senior, Unknown }

	/// <summary>Order in which the parts of a name are shown.</summary>
	public enum NameDisplayOption { FirstLast, LastFirst, LastCommaFirst }

	public enum LDSTempleCode { UNKNOWN }

	public enum LDSBaptismDateStatus { UNKNOWN }

	public enum LDSEndowmentDateStatus { UNKNOWN }

	public enum LDSChildSealingDateStatus { UNKNOWN }

	public enum LDSSpouseSealingDateStatus { UNKNOWN }

	/// <summary>Relatives offered when adding a family member.</summary>
	public enum FamilyMemberComboBoxValue { Father, Mother, Brother, Sister, Spouse, Son, Daughter, Existing, Separator, Unrelated }

	/// <summary>Relatives offered when linking an existing person.</summary>
	public enum ExistingFamilyMemberComboBoxValue { Father, Mother, Brother, Sister, Spouse, Son, Daughter }

	/// <summary>What the program does once it has started.</summary>
	public enum ApplicationLoadingMode { Normal, CreateNewFamily, ShowOpenDialog, ShowImportDialog, LoadFile }

	/// <summary>What a family file holds; ImportXml is the version FamilyShowImport reads as XML in a package.</summary>
	public enum ServicesFlags { ImportXml = 3 }
}
