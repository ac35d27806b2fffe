namespace Telvozo.MyFamilyTreeLocalization
{
	/// <summary>
	/// Fact and gender descriptors: each value is the tag a fact stores (GEDCOM tags; underscore tags
	/// where GEDCOM has none) and the key of its localized label in <see cref="LocalizationManager.ResourceManager"/>.
	/// </summary>
	public static class FamilyTreeResources
	{
		public const string Adoption = "ADOP";
		public const string AncestralFileNumber = "AFN";
		public const string Annulment = "ANUL";
		public const string Baptism = "BAPM";
		public const string BarMitzvah = "BARM";
		public const string BasMitzvah = "BASM";
		public const string BatMitzvah = "_BATM";
		public const string Birth = "BIRT";
		public const string Blessing = "BLES";
		public const string Burial = "BURI";
		public const string Caste = "CAST";
		public const string Census = "CENS";
		public const string Christening = "CHR";
		public const string Circumcision = "_CIRC";
		public const string CommonLawMarriage = "_COML";
		public const string Confirmation = "CONF";
		public const string Cremation = "CREM";
		public const string DNAMarker = "_DNA";
		public const string Death = "DEAT";
		public const string Description = "DSCR";
		public const string Divorce = "DIV";
		public const string DivorceFiled = "DIVF";
		public const string Education = "EDUC";
		public const string Emigration = "EMIG";
		public const string Endowment = "ENDL";
		public const string Engagement = "ENGA";
		public const string Female = "Female";
		public const string FirstCommunion = "FCOM";
		public const string Graduation = "GRAD";
		public const string Immigration = "IMMI";
		public const string InitiatoryProcess = "WAC";
		public const string Male = "Male";
		public const string Marriage = "MARR";
		public const string MarriageBann = "MARB";
		public const string MarriageContract = "MARC";
		public const string MarriageLicence = "MARL";
		public const string MarriageSettlement = "MARS";
		public const string Naturalization = "NATU";
		public const string Number = "IDNO";
		public const string Occupation = "OCCU";
		public const string Ordinance = "ORDI";
		public const string PermanentRecordFileNumber = "RFN";
		public const string PositionInSiblingOrder = "_SIBO";
		public const string PostNominalLetters = "NSFX";
		public const string PreNominalLetters = "NPFX";
		public const string Religion = "RELI";
		public const string ReligiousProfession = "ORDN";
		public const string Residence = "RESI";
		public const string Retirement = "RETI";
		public const string Sealing = "SLGS";
		public const string Separation = "_SEPR";
		public const string Title = "TITL";
		public const string Unknown = "Unknown";
		public const string ValueInformation = "FACT";
		public const string Will = "WILL";
	}
}
