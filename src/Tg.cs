namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// GEDCOM tags and tag values that the importer matches lines against. The Pedi and Adop values
	/// are compared with upper-cased data, so they are written in upper case.
	/// </summary>
	internal static class Tg
	{
		internal const string ADDR = "ADDR";
		internal const string ADOP = "ADOP";
		internal const string AGNC = "AGNC";
		internal const string CAUS = "CAUS";
		internal const string DATE = "DATE";
		internal const string EMAIL = "EMAIL";
		internal const string EVEN = "EVEN";
		internal const string FAX = "FAX";
		internal const string NOTE = "NOTE";
		internal const string OBJE = "OBJE";
		internal const string PEDI = "PEDI";
		internal const string PHON = "PHON";
		internal const string PLAC = "PLAC";
		internal const string SOUR = "SOUR";
		internal const string STAT = "STAT";
		internal const string TEMP = "TEMP";
		internal const string TIME = "TIME";
		internal const string VALU = "VALU";
		internal const string WWW = "WWW";

		// Who adopted the child (ADOP line under FAMC of an adoption event).
		internal const string AdopBoth = "BOTH";
		internal const string AdopHusband = "HUSB";
		internal const string AdopWife = "WIFE";

		// Pedigree values of a child's family link (PEDI), as GedcomFamily writes them.
		internal const string PediAdopted = "ADOPTED";
		internal const string PediFoster = "FOSTER";
		internal const string PediNatural = "BIRTH";
		internal const string PediWitness = "WITNESS";
	}
}
